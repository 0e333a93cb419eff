/*
 * Static access to the app's service provider. Initialize must run before any lookup, and calling
 * it again replaces the provider for all later lookups.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Shared.DI.Infrastructure;

public static class ServiceLocator
{
    private static IServiceProvider _serviceProvider = null!;

    public static void Initialize(IServiceProvider serviceProvider) => _serviceProvider = serviceProvider;

    public static T GetRequiredService<T>() where T : notnull => _serviceProvider.GetRequiredService<T>();
}
