/*
 * Backs a dialog for reprinting a single document of a fixed type. It lists documents of that type
 * bound for the selected warehouse on the selected date, and sends the chosen one to a given
 * printer and report file. Construction resolves services through the service locator, sets the
 * warehouse list and default, and starts a first load without waiting for it. Warehouse or date
 * changes reload the list, and a shared refresh counter lets only the newest load replace
 * Documents. Printing needs a selected document, and IsBusy brackets the print call.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Interfaces;
using Shared.DI.Infrastructure;
using Shared.Ui.Interfaces;

namespace Shared.Client.ViewModels;

public partial class ReprintDocumentViewModel : ObservableObject
{
    /// <summary>
    /// Only the Close command raises this in this class, and always with false.
    /// </summary>
    public event Action<bool>? RequestClose;

    [ObservableProperty] private List<Location>? warehouses;
    [ObservableProperty] private Location?      selectedWarehouse;
    [ObservableProperty] private DateTime       selectedDate = DateTime.Today;
    [ObservableProperty] private ObservableCollection<Document> documents = [];

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PrintCommand))]
    private Document? selectedDocument;

    [ObservableProperty] private bool printQrCode;
    [ObservableProperty] private bool isBusy;

    private readonly IDocumentService _documentService;
    private readonly DocumentPrintingService _documentPrintingService;
    private readonly IUIThreadHelper _uiThreadHelper;
    private readonly DocumentType _documentType;
    private readonly string _printer;
    private readonly string _reportFile;
    /// <summary>
    /// Incremented by each refresh, which keeps its own number to tell later whether a newer
    /// refresh has started since.
    /// </summary>
    private int _refreshCount;

    public ReprintDocumentViewModel(
        DocumentType documentType,
        string printer,
        string reportFile,
        List<Location> warehouses,
        Location defaultWarehouse)
    {
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _documentPrintingService = ServiceLocator.GetRequiredService<DocumentPrintingService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();
        _documentType = documentType;
        _printer = printer;
        _reportFile = reportFile;
        Warehouses = warehouses;
        // The generated setter runs OnSelectedWarehouseChanged when the value differs, so this
        // already starts a refresh; the one started next gets the higher count, so only its
        // results are kept.
        SelectedWarehouse = defaultWarehouse;
        
        _ = InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        await Task.WhenAll(RefreshDocuments());
    }

    public async Task RefreshDocuments()
    {
            // Needs a selected warehouse and non-null ids on it and on the document type;
            // otherwise building the filter throws before any fetch.
            var refresh = ++_refreshCount;
            var filter = new DocumentFilter
            {
                DocumentTypeId = _documentType.Id!.Value,
                DestinationLocationId = SelectedWarehouse!.Id!.Value,
                Date = SelectedDate
            };

            var documents = await _documentService.GetAllAsync(null, filter);

            // The fetch may resume off the UI thread, so the bound collection is only changed
            // through the UI thread helper, and only by the latest refresh.
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
            // Example: a warehouse change starts refresh 3 and a date change starts refresh 4;
            // when refresh 3's results arrive, 3 != 4 and they are dropped, whichever fetch
            // finished first.
            if (refresh != _refreshCount) return;
            Documents.Clear();
            foreach (var d in documents)
                Documents.Add(d);
            });
    }

    [RelayCommand]
    private void Close() => RequestClose?.Invoke(false);

    [RelayCommand(CanExecute = nameof(CanPrint))]
    private async Task Print()
    {
        if (SelectedDocument == null) return;

        IsBusy = true;
        try
        {
            // Prints one copy of the selected document, with the QR code choice taken from
            // PrintQrCode.
            await _documentPrintingService.PrintDocument(SelectedDocument.Id!.Value, _printer, _reportFile, 1, PrintQrCode);
        }
        finally
        {
            // Inside finally, so the busy flag is cleared even when printing throws.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Re-evaluated on each SelectedDocument change through NotifyCanExecuteChangedFor.
    /// </summary>
    private bool CanPrint() => SelectedDocument != null;

    /// <summary>
    /// Each change starts a refresh that replaces earlier ones, whichever finishes last. A failed
    /// one's exception must not escape these async void handlers.
    /// </summary>
    async partial void OnSelectedWarehouseChanged(Location? oldValue, Location? newValue)
    {
        try { await RefreshDocuments(); } catch (Exception) { }
    }

    async partial void OnSelectedDateChanged(DateTime oldValue, DateTime newValue)
    {
        try { await RefreshDocuments(); } catch (Exception) { }
    }
}
