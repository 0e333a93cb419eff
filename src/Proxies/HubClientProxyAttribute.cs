namespace Shared.Client.Proxies;

/// <summary>
/// Marks a method as being a source of hub proxy method generation.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
internal class HubClientProxyAttribute : Attribute;
