/*
 * Backs a dialog for reprinting pallet labels. It loads documents of a fixed type for the selected
 * warehouse and date and flattens them into one row per handling unit, paired with its document
 * model. Construction resolves services through the service locator, sets the warehouse list and
 * default, and starts a first load without awaiting it. Warehouse or date changes reload the list,
 * and a refresh counter lets only the latest load fill HandlingUnits. Printing sends the label job
 * for the document of the selected row; Close raises RequestClose with false.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Interfaces;
using Shared.Common.Models;
using Shared.Common.Util;
using Shared.DI.Infrastructure;

namespace Shared.Client.ViewModels;

public partial class ReprintLabelsViewModel : ObservableObject
{
    public event Action<bool>? RequestClose;

    [ObservableProperty] private List<Location>? warehouses;
    [ObservableProperty] private Location? selectedWarehouse;
    [ObservableProperty] private DateTime selectedDate = DateTime.Today;
    /// <summary>
    /// Each entry pairs a document model with one of its handling units, so a document with three
    /// units appears as three entries.
    /// </summary>
    [ObservableProperty] private ObservableCollection<KeyValuePair<DocumentModel, HandlingUnit>> handlingUnits = [];

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PrintCommand))]
    private KeyValuePair<DocumentModel, HandlingUnit>? selectedHandlingUnit;

    private readonly IDocumentService _documentService;
    private readonly DocumentPrintingService _documentPrintingService;
    private readonly DocumentType _documentType;
    private readonly string _printer;
    private readonly string _reportFile;
    private int _refreshCount;

    public ReprintLabelsViewModel(
        DocumentType documentType,
        string printer,
        string reportFile,
        List<Location> warehouses,
        Location defaultWarehouse)
    {
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _documentPrintingService = ServiceLocator.GetRequiredService<DocumentPrintingService>();
        _documentType = documentType;
        _printer = printer;
        _reportFile = reportFile;
        Warehouses = warehouses;
        // Setting a differing value runs OnSelectedWarehouseChanged, which starts a refresh before
        // the one from InitializeAsync; the later refresh holds the higher count, so the first
        // one's results are discarded.
        SelectedWarehouse = defaultWarehouse;
        
        _ = InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        await Task.WhenAll(RefreshHandlingUnits());
    }

    public async Task RefreshHandlingUnits()
    {
        // Each refresh is counted; only the latest one fills the list, so overlapping refreshes
        // neither append twice nor show an earlier selection.
        var refresh = ++_refreshCount;
        // Cleared before the fetch, so the list stays empty while loading and after a failed
        // fetch; a stale refresh returns after this clear and leaves the filling to the newer one.
        HandlingUnits.Clear();
        List<KeyValuePair<DocumentModel, HandlingUnit>> handlingUnitPairs = [];

        var filter = new DocumentFilter
        {
            DocumentTypeId = _documentType.Id!.Value,
            DestinationLocationId = SelectedWarehouse!.Id!.Value,
            Date = SelectedDate
        };

        // This fetch passes DocumentUtil.DocumentIncludes, and each result is wrapped in a
        // DocumentModel whose HandlingUnits are read below.
        var documents = await _documentService.GetAllAsync(null, filter, DocumentUtil.DocumentIncludes);
        if (refresh != _refreshCount) return;
        foreach (var document in documents)
        {
            var documentModel = new DocumentModel(document);
            foreach (var handlingUnit in documentModel.HandlingUnits)
                handlingUnitPairs.Add(new KeyValuePair<DocumentModel, HandlingUnit>(documentModel, handlingUnit));
        }
        
        // Sorted by document barcode, descending; OrderByDescending is stable, so units of one
        // document keep their order. Example: barcode B with units u1 and u2 and barcode A with
        // unit u3 give B-u1, B-u2, A-u3.
        handlingUnitPairs = [.. handlingUnitPairs.OrderByDescending(x => x.Key.Barcode)];
        foreach (var handlingUnitPair in handlingUnitPairs)
            HandlingUnits.Add(handlingUnitPair);
    }

    [RelayCommand]
    private void Close() => RequestClose?.Invoke(false);

    [RelayCommand(CanExecute = nameof(CanPrint))]
    private async Task Print()
    {
        if (SelectedHandlingUnit == null) return;

            var selectedDocumentModel = SelectedHandlingUnit.Value.Key;
            // Only the selected row's document Id is passed, with one copy and null as the last
            // argument, so every row from the same document leads to the same call.
            await _documentPrintingService.PrintPalletLabels(selectedDocumentModel.Id!.Value, _printer, _reportFile, 1, null);
    }

    private bool CanPrint() => SelectedHandlingUnit != null;

    /// <summary>
    /// Each change starts a refresh that replaces earlier ones. A failed one leaves the list empty:
    /// its exception must not escape these async void handlers.
    /// </summary>
    async partial void OnSelectedWarehouseChanged(Location? oldValue, Location? newValue)
    {
        try { await RefreshHandlingUnits(); } catch (Exception) { }
    }

    async partial void OnSelectedDateChanged(DateTime oldValue, DateTime newValue)
    {
        try { await RefreshHandlingUnits(); } catch (Exception) { }
    }
}
