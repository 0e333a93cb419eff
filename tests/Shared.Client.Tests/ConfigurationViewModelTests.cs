using System.Net;
using System.Net.Sockets;
using Shared.Client.Interfaces;
using Shared.Client.ViewModels;

namespace Shared.Client.Tests;

[Collection(nameof(ClientCollection))]
public class ConfigurationViewModelTests
{
    private record Settings(string ApiHost, int ApiPort, string TerminalId) : IClientSettings;

    private readonly ClientFixture _fixture;

    public ConfigurationViewModelTests(ClientFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task ValidConnection_OffersTheTerminalsOfTheAppType_AndConfirmHandsBackTheSettings()
    {
        try
        {
            var viewModel = new ConfigurationViewModel(new Settings("127.0.0.1", _fixture.Port, ""));
            (bool Confirmed, IClientSettings Settings)? closed = null;
            viewModel.RequestClose = (confirmed, settings) => closed = (confirmed, settings);

            await viewModel.TestConnectionCommand.ExecuteAsync(null);

            Assert.Equal("Ligação válida", viewModel.ConnectionStatusText);
            Assert.Equal(["Impressora 1", "Impressora 2"], viewModel.Terminals.Select(t => t.Name));
            Assert.False(viewModel.ConfirmCommand.CanExecute(null));

            viewModel.SelectedTerminalId = viewModel.Terminals[1].Id;
            await viewModel.ConfirmCommand.ExecuteAsync(null);

            Assert.True(closed!.Value.Confirmed);
            var settings = closed.Value.Settings;
            Assert.Equal(("127.0.0.1", _fixture.Port, viewModel.Terminals[1].Id.ToString()),
                (settings.ApiHost, settings.ApiPort, settings.TerminalId));
        }
        finally
        {
            await _fixture.ConnectAsync();
        }
    }

    [Fact]
    public async Task InvalidConnection_SaysSo_AndKeepsConfirmDisabled()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        try
        {
            var viewModel = new ConfigurationViewModel(new Settings("127.0.0.1", closedPort, Guid.NewGuid().ToString()));

            await viewModel.TestConnectionCommand.ExecuteAsync(null);

            Assert.Equal("Ligação inválida", viewModel.ConnectionStatusText);
            Assert.False(viewModel.ConfirmCommand.CanExecute(null));
        }
        finally
        {
            await _fixture.ConnectAsync();
        }
    }
}
