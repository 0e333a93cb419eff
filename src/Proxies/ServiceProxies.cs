/*
 * Client side of the Common service interfaces: every proxy with members forwards each call
 * unchanged to the HubClientProxy of the shared IApiClient. AddSharedClient registers the proxies
 * and ApiClient as singletons, so they all use one connection. The last three classes have no
 * members and only implement their marker interfaces.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Interfaces;

namespace Shared.Client.Proxies;

/// <summary>
/// The services over the API server: each forwards to the hub of the connected API client.
/// </summary>
public abstract class ServiceProxy
{
    private readonly IApiClient _apiClient;

    protected ServiceProxy(IApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// Read from the API client on every access, not stored. InitAsync replaces Hub with a proxy
    /// for a new connection, and a stored proxy would keep calling the disposed one.
    /// </summary>
    protected HubClientProxy Hub => _apiClient.Hub;
}

public class CompanyServiceProxy : ServiceProxy, ICompanyService
{
    public CompanyServiceProxy(IApiClient apiClient) : base(apiClient) { }

    public Task<Company> GetAsync() => Hub.Company_GetAsync();
}

public class ProductServiceProxy : ServiceProxy, IProductService
{
    public ProductServiceProxy(IApiClient apiClient) : base(apiClient) { }

    /// <summary>
    /// These defaults apply only to calls made through the class type. Calls through
    /// IProductService use the interface's own defaults, which are also null.
    /// </summary>
    public Task<List<Product>> GetAllAsync(string? search = null, ProductFilter? filter = null) =>
        Hub.Product_GetAllAsync(search, filter);
}

public class DocumentServiceProxy : ServiceProxy, IDocumentService
{
    public DocumentServiceProxy(IApiClient apiClient) : base(apiClient) { }

    public Task<List<Document>> GetAllAsync(string? search = null, DocumentFilter? filter = null, string[]? include = null) =>
        Hub.Document_GetAllAsync(search, filter, include);
}

public class DocumentTypeServiceProxy : ServiceProxy, IDocumentTypeService
{
    public DocumentTypeServiceProxy(IApiClient apiClient) : base(apiClient) { }

    public Task<List<DocumentType>> GetAllAsync() => Hub.DocumentType_GetAllAsync();
}

public class InventoryServiceProxy : ServiceProxy, IInventoryService
{
    public InventoryServiceProxy(IApiClient apiClient) : base(apiClient) { }

    public Task<List<StockLevel>> GetStockLevelsAsync(InventoryFilter filter, bool includeLot, bool includeHandlingUnit) =>
        Hub.Inventory_GetStockLevelsAsync(filter, includeLot, includeHandlingUnit);
}

public class ReportFileServiceProxy : ServiceProxy, IReportFileService
{
    public ReportFileServiceProxy(IApiClient apiClient) : base(apiClient) { }

    public Task<ReportFile?> FindByIdAsync(string id, bool includeContent) => Hub.ReportFile_FindByIdAsync(id, includeContent);
}

public class DocumentLineServiceProxy : IDocumentLineService;

public class CustomerServiceProxy : ICustomerService;

public class SeriesServiceProxy : ISeriesService;
