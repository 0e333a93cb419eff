/*
 * Prints labels for a set of products. It loads those products, finds the report definition by id
 * and reads the company record, then passes the products and company as named data sources to a
 * report manager, which sends the requested number of copies to the named printer. The report
 * manager comes from the service locator at call time, not from the constructor.
 */
using Reporting.Interfaces;
using Shared.Common.Dtos.Print;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Interfaces;
using Shared.DI.Infrastructure;

namespace Shared.Client.Services;

public class ProductPrintingService
{
    private readonly ICompanyService _companyService;
    private readonly IProductService _productService;
    private readonly IReportFileService _reportFileService;

    public ProductPrintingService(
        ICompanyService companyService,
        IProductService productService,
        IReportFileService reportFileService)
    {
        _companyService = companyService;
        _productService = productService;
        _reportFileService = reportFileService;
    }

    public async Task PrintLabels(List<Guid> productIds, string printer, string reportId, int numCopies)
    {
        // The labels cover only what GetAllAsync returns for these ids, so an id that matches no
        // product is dropped without an error.
        var filter = new ProductFilter { Ids = productIds };
        var productsToPrint = await _productService.GetAllAsync(filter: filter);

        // A missing report file throws before the company is loaded or anything is printed.
        var reportFile = await _reportFileService.FindByIdAsync(reportId, true) ??
                         throw new Exception($"Relatório {reportId} não encontrado");
        var reportManager = ServiceLocator.GetRequiredService<IReportManager>();

        var company = await _companyService.GetAsync();

        // Each data source must be an IEnumerable, so the single company is wrapped in a
        // one-element array.
        var data = new Dictionary<string, System.Collections.IEnumerable>()
        {
            { "Company", new [] { company } },
            { "ProductLabels", productsToPrint.ToArray() },
        };

        await reportManager.Print(reportFile, printer, numCopies, data);
    }
}
