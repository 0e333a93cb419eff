/*
 * Data services the client reads through, each implemented in Shared.Client.Proxies by forwarding
 * to the hub method of matching name. Search, filter and include parameters default to null, and
 * the last three interfaces declare no members.
 */
using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Common.Interfaces;

public interface ICompanyService
{
    Task<Company> GetAsync();
}

public interface IProductService
{
    Task<List<Product>> GetAllAsync(string? search = null, ProductFilter? filter = null);
}

public interface IDocumentService
{
    Task<List<Document>> GetAllAsync(string? search = null, DocumentFilter? filter = null, string[]? include = null);
}

public interface IDocumentTypeService
{
    Task<List<DocumentType>> GetAllAsync();
}

public interface IInventoryService
{
    Task<List<StockLevel>> GetStockLevelsAsync(InventoryFilter filter, bool includeLot, bool includeHandlingUnit);
}

public interface IReportFileService
{
    Task<ReportFile?> FindByIdAsync(string id, bool includeContent);
}

public interface IDocumentLineService;

public interface ICustomerService;

public interface ISeriesService;
