/*
 * Lets a user enter an API host and port, test that connection, pick one of the terminals the
 * server returns for the running application type, and hand the chosen settings back to the owner.
 * The constructor seeds Host, Port and SelectedTerminalId from existing settings. TestConnection
 * opens the client, loads terminals, marks the connection valid and disconnects. Editing Host or
 * Port clears that validity, which re-enables testing and disables confirming. Confirm packs the
 * values into a ConfigurationResult and passes it to RequestClose.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Interfaces;
using Shared.DI.Infrastructure;

namespace Shared.Client.ViewModels;

public partial class ConfigurationViewModel : ObservableObject
{
    private readonly IApiClient _apiClient;

    private readonly IAppHelperService _appHelperService;

    /// <summary>
    /// Invoked by Confirm with true and the new settings; if no owner assigns it, confirming
    /// produces no result.
    /// </summary>
    public Action<bool, IClientSettings>? RequestClose;
    
    /// <summary>
    /// Gates both commands: once true, testing is disabled, and confirming becomes possible as soon
    /// as a terminal is selected.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(TestConnectionCommand))] [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private bool _isConnectionValid;
    
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(TestConnectionCommand))]
    private string _host = "";
    
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(TestConnectionCommand))]
    private int _port;

    [ObservableProperty]
    private string _connectionStatusText = "";
    
    [ObservableProperty]
    private string _connectionStatusColor = "#000000";

    [ObservableProperty]
    private List<Terminal> _terminals = new List<Terminal>();

    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private Guid? _selectedTerminalId;

    public ConfigurationViewModel(IClientSettings settings)
    {
        _apiClient = ServiceLocator.GetRequiredService<IApiClient>();
        _appHelperService = ServiceLocator.GetRequiredService<IAppHelperService>();

        Host = settings.ApiHost;
        Port = settings.ApiPort;
        // A stored id that does not parse as a GUID leaves no terminal selected, so Confirm stays
        // disabled until the user picks one.
        SelectedTerminalId = Guid.TryParse(settings.TerminalId, out var terminalId) ? terminalId : null;
    }

    [RelayCommand(CanExecute = nameof(CanTestConnection))]
    private async Task TestConnection()
    {
        await _apiClient.InitAsync(Host, Port);
        var result = await _apiClient.TryConnectAsync();
        
        if (result)
        {
            // Maps the application type to the code the server uses to filter terminals; any other
            // type throws before IsConnectionValid is set, so the connection stays invalid.
            var terminalTypeCode = _appHelperService.ApplicationType switch
            {
                ApplicationType.Fixed => "fixed",
                ApplicationType.EggHouse => "eggHouse",
                ApplicationType.PrintServer => "printServer",
                _ => throw new ArgumentOutOfRangeException()
            };
            
            Terminals = await _apiClient.Hub.Terminal_GetByTerminalTypeCodeAsync(terminalTypeCode);
            
            IsConnectionValid = true;
            ConnectionStatusText = "Ligação válida";
            ConnectionStatusColor = "#0000FF"; // Blue
            
            // The connection is only needed to fetch the terminal list, so it is closed again
            // right after.
            await _apiClient.DisconnectAsync();
        }
        else
        {
            // IsConnectionValid is left as it was, which lets the user change the address or retry
            // the test.
            ConnectionStatusText = "Ligação inválida";
            ConnectionStatusColor = "#FF0000"; // Red
        }
    }

    private bool CanTestConnection()
    {
        // Example: Host "srv" with Port 0 disables testing, and so does any address that has
        // already tested valid.
        return !string.IsNullOrWhiteSpace(Host) && Port > 0 && !IsConnectionValid;
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task Confirm()
    {
        if (!Validate())
            return;

        var result = new ConfigurationResult
        {
            ApiHost = Host,
            ApiPort = Port,
            TerminalId = SelectedTerminalId!.Value.ToString()
        };

        RequestClose?.Invoke(true, result);
        await Task.CompletedTask;
    }

    private bool CanConfirm() => IsConnectionValid && SelectedTerminalId != null;

    /// <summary>
    /// Re-checks CanConfirm for a direct call that bypasses the command.
    /// </summary>
    private bool Validate() => CanConfirm();

    /// <summary>
    /// Any edit to the address voids an earlier successful test, so it must be tested again before
    /// confirming; the terminal list, selection and status colour are kept.
    /// </summary>
    partial void OnHostChanged(string oldValue, string newValue)
    {
        IsConnectionValid = false;
        ConnectionStatusText = "";
    }

    partial void OnPortChanged(int oldValue, int newValue)
    {
        IsConnectionValid = false;
        ConnectionStatusText = "";
    }
}

/// <summary>
/// Plain IClientSettings carrier handed to RequestClose by Confirm.
/// </summary>
internal class ConfigurationResult : IClientSettings
{
    public string ApiHost { get; set; } = string.Empty;
    public int ApiPort { get; set; }
    public string TerminalId { get; set; } = string.Empty;
}
