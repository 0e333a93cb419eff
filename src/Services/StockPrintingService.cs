/*
 * Prints a stock listing report. It loads the report definition and the company, fetches stock
 * levels for the given inventory filter, and turns each level into a flat row with ids, display
 * names, quantity and available amount. The rows and the three grouping flags form one report
 * object. That object and the company are each passed as a one-element data source to a report
 * manager taken from the service locator, which prints the requested copies.
 */
using Reporting.Interfaces;
using Shared.Common.Dtos.Print;
using Shared.Common.Filters;
using Shared.Common.Interfaces;
using Shared.DI.Infrastructure;

namespace Shared.Client.Services;

public class StockPrintingService
{
    private readonly ICompanyService _companyService;
    private readonly IInventoryService _inventoryService;
    private readonly IReportFileService _reportFileService;

    public StockPrintingService(
        ICompanyService companyService,
        IInventoryService inventoryService,
        IReportFileService reportFileService)
    {
        _companyService = companyService;
        _inventoryService = inventoryService;
        _reportFileService = reportFileService;
    }

    public async Task PrintStockListing(InventoryFilter filter, bool groupByLocation, bool groupByLot, bool groupByHu, string printer, string reportId, int numCopies)
    {
        // A missing report file throws before stock levels are queried.
        var reportFile = await _reportFileService.FindByIdAsync(reportId, true) ??
                         throw new Exception($"Relatório {reportId} não encontrado");
        var reportManager = ServiceLocator.GetRequiredService<IReportManager>();
        var company = await _companyService.GetAsync();

        // The projection below reads Product, Location and UOM ids with `!.Value`, so each
        // returned level is expected to carry all three with ids set. Lot and handling unit may be
        // absent, and their fields then stay null.
        var stockLevels = await _inventoryService.GetStockLevelsAsync(filter, true, true);

        // The grouping flags are only copied into Filters. Rows are not grouped or sorted here, so
        // any grouping happens after the data is handed over.
        var report = new StockListingReportDto
        {
            Filters = new StockListingFilterDto
            {
                GroupByLocation = groupByLocation,
                GroupByLot = groupByLot,
                GroupByHandlingUnit = groupByHu,
            },
            Rows = stockLevels.Select(s => new StockListingRowDto
            {
                ProductId = s.Product.Id!.Value,
                ProductPackagingId = null,
                LocationId = s.Location.Id!.Value,
                LotId = s.Lot?.Id,
                HandlingUnitId = s.HandlingUnit?.Id,
                UomId = s.UOM.Id!.Value,

                ProductReference = s.Product.Reference,
                ProductName = s.Product.Name,
                UomName = s.UOM.Name,
                UomAbbreviation = s.UOM.Abbreviation,
                LocationName = s.Location.Name,
                LotCode = s.Lot?.Code,
                HandlingUnitIdentifier = s.HandlingUnit?.HandlingUnitIdentifier,

                Quantity = s.Quantity,
                Available = s.Available,
            }).ToList(),
        };

        // StockListing holds exactly one element, the whole report, and all stock lines sit inside
        // its Rows list.
        var data = new Dictionary<string, System.Collections.IEnumerable>()
        {
            { "Company", new [] { company } },
            { "StockListing", new [] { report } },
        };

        await reportManager.Print(reportFile, printer, numCopies, data);
    }
}
