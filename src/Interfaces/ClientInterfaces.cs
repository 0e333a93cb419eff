/*
 * Contracts for the hub connection, the app type and the connection settings. ApiClient needs
 * InitAsync before Hub is read or DisconnectAsync is called.
 */
using Shared.Client.Proxies;
using Shared.Common.Enums;

namespace Shared.Client.Interfaces;

public interface IApiClient
{
    HubClientProxy Hub { get; }
    Task InitAsync(string host, int port);
    Task<bool> TryConnectAsync();
    Task DisconnectAsync();
}

public interface IAppHelperService
{
    ApplicationType ApplicationType { get; }
}

public interface IClientSettings
{
    string ApiHost { get; }
    int ApiPort { get; }
    string TerminalId { get; }
}
