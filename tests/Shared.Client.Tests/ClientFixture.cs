using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Reporting.Interfaces;
using Shared.Client.Interfaces;
using Shared.Common.Enums;
using Shared.DI.Infrastructure;
using Stubs;

namespace Shared.Client.Tests;

/// <summary>
/// The API server stand-in on a free port, and the library registered as a caller does, with the
/// stand-in report manager spooling to a temporary folder.
/// </summary>
public class ClientFixture : IAsyncLifetime
{
    private WebApplication _server = null!;

    public string Spool { get; } = Directory.CreateTempSubdirectory().FullName;

    public int Port { get; private set; }

    public async Task InitializeAsync()
    {
        _server = await ApiServer.StartAsync(0, Path.Combine(AppContext.BaseDirectory, "data.json"));
        Port = new Uri(_server.Urls.First()).Port;
        ServiceLocator.Initialize(new ServiceCollection()
            .AddSharedClient(ApplicationType.PrintServer)
            .AddSingleton<IReportManager>(new ReportManager(Spool))
            .BuildServiceProvider());
        await ConnectAsync();
    }

    /// <summary>
    /// Connects the API client to the server, as an app does after its configuration dialog.
    /// </summary>
    public async Task ConnectAsync()
    {
        var apiClient = ServiceLocator.GetRequiredService<IApiClient>();
        await apiClient.InitAsync("127.0.0.1", Port);
        Assert.True(await apiClient.TryConnectAsync());
    }

    public string[] SpoolOf(string printer) => File.ReadAllLines(Path.Combine(Spool, printer + ".txt"));

    public async Task DisposeAsync() => await _server.DisposeAsync();
}

[CollectionDefinition(nameof(ClientCollection))]
public class ClientCollection : ICollectionFixture<ClientFixture>;
