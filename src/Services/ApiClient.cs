/*
 * Owns the one SignalR connection to the /hub path on the given host and port. InitAsync disposes
 * any earlier connection, then builds a new one and its Hub proxy without starting it.
 * TryConnectAsync does the starting.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Shared.Client.Interfaces;
using Shared.Client.Proxies;

namespace Shared.Client.Services;

public class ApiClient : IApiClient
{
    private HubConnection? _connection;

    public HubClientProxy Hub { get; private set; } = null!;

    public async Task InitAsync(string host, int port)
    {
        if (_connection != null)
            await _connection.DisposeAsync();

        _connection = new HubConnectionBuilder().WithUrl($"http://{host}:{port}/hub").Build();
        Hub = new HubClientProxy(_connection);
    }

    public async Task<bool> TryConnectAsync()
    {
        try
        {
            await _connection!.StartAsync();
            return true;
        }
        catch (Exception)
        {
            // Any failure gives false, whether a refused port or a call made before InitAsync.
            return false;
        }
    }

    public Task DisconnectAsync() => _connection!.StopAsync();
}
