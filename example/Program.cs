// The caller's part: register the library and a report manager, run the configuration dialog's
// steps, connect with the confirmed settings and print a stock listing.
using Microsoft.Extensions.DependencyInjection;
using Reporting.Interfaces;
using Shared.Client;
using Shared.Client.Interfaces;
using Shared.Client.Services;
using Shared.Client.ViewModels;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.DI.Infrastructure;
using Stubs;

// Made absolute so that the path printed at the end names the same folder ReportManager writes to;
// it is resolved against the current directory.
var spool = Path.GetFullPath("spool");
// Must run before any ServiceLocator lookup. IReportManager is added here because the printing
// services resolve it through ServiceLocator.
ServiceLocator.Initialize(new ServiceCollection()
    .AddSharedClient(ApplicationType.PrintServer)
    .AddSingleton<IReportManager>(new ReportManager(spool))
    .BuildServiceProvider());

// Host and port come from the first two arguments, or from the defaults shown; int.Parse throws on
// a port that is not a number. The terminal id starts empty.
var configuration = new ConfigurationViewModel(new Settings(args.ElementAtOrDefault(0) ?? "127.0.0.1", int.Parse(args.ElementAtOrDefault(1) ?? "5000"), ""));
IClientSettings settings = null!;
// settings stays null until this handler runs, and the confirmed flag is ignored.
configuration.RequestClose = (_, confirmed) => settings = confirmed;
await configuration.TestConnectionCommand.ExecuteAsync(null);
Console.WriteLine(configuration.ConnectionStatusText);
if (!configuration.IsConnectionValid)
    return;
foreach (var terminal in configuration.Terminals)
    Console.WriteLine($"Terminal: {terminal.Name} ({terminal.Id})");
configuration.SelectedTerminalId = configuration.Terminals[0].Id;
await configuration.ConfirmCommand.ExecuteAsync(null);
Console.WriteLine($"Settings: {settings.ApiHost}:{settings.ApiPort}, terminal {settings.TerminalId}");

// This is the same singleton the service proxies read Hub from, so connecting it here serves the
// printing service.
var apiClient = ServiceLocator.GetRequiredService<IApiClient>();
await apiClient.InitAsync(settings.ApiHost, settings.ApiPort);
await apiClient.TryConnectAsync();
await ServiceLocator.GetRequiredService<StockPrintingService>()
    .PrintStockListing(new InventoryFilter(), true, false, false, "Printer1", "StockListing", 1);
Console.WriteLine($"Stock listing spooled to {Path.Combine(spool, "Printer1.txt")}");

record Settings(string ApiHost, int ApiPort, string TerminalId) : IClientSettings;
