/*
 * Drives the configuration view model against the fixture's server. A failed connection test must
 * keep Confirm disabled, a passing one must list both terminals, and Confirm must hand back the
 * host, the port and the chosen terminal's id as a string. The finally block reconnects the shared
 * API client to the fixture, whatever the test left it pointing at.
 */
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
    public async Task InvalidConnectionBlocksConfirm_ValidOneOffersTheTerminalsAndConfirmHandsBackTheSettings()
    {
        try
        {
            // Nothing listens on port 1; the stored terminal is selected already.
            var viewModel = new ConfigurationViewModel(new Settings("127.0.0.1", 1, Guid.NewGuid().ToString()));
            IClientSettings? confirmed = null;
            // Keeps the settings only on a confirmed close.
            viewModel.RequestClose = (ok, settings) => confirmed = ok ? settings : null;

            await viewModel.TestConnectionCommand.ExecuteAsync(null);
            Assert.Equal("Ligação inválida", viewModel.ConnectionStatusText);
            Assert.False(viewModel.ConfirmCommand.CanExecute(null));

            viewModel.Port = _fixture.Port;
            await viewModel.TestConnectionCommand.ExecuteAsync(null);
            Assert.Equal("Ligação válida", viewModel.ConnectionStatusText);
            Assert.Equal(["Impressora 1", "Impressora 2"], viewModel.Terminals.Select(t => t.Name));

            // The second terminal is chosen so that a result holding the stored id or the first
            // terminal's id would fail.
            viewModel.SelectedTerminalId = viewModel.Terminals[1].Id;
            await viewModel.ConfirmCommand.ExecuteAsync(null);
            Assert.Equal(("127.0.0.1", _fixture.Port, viewModel.Terminals[1].Id.ToString()),
                (confirmed!.ApiHost, confirmed.ApiPort, confirmed.TerminalId));
        }
        finally
        {
            await _fixture.ConnectAsync();
        }
    }
}
