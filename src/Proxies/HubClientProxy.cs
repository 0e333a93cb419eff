/*
 * Typed calls to the API hub over one SignalR HubConnection: each method passes a hub method name
 * and its arguments to InvokeAsync and deserializes the reply into the Common entity types.
 * ApiClient builds the connection, and a new proxy for it, on each InitAsync. An invoke made
 * before the connection has started throws.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Shared.Client.Proxies;

/// <summary>
/// Calls the API server's hub: each method invokes the hub method of the same name without "Async".
/// </summary>
public class HubClientProxy
{
    private readonly HubConnection _connection;

    public HubClientProxy(HubConnection connection)
    {
        _connection = connection;
    }

    public Task<List<Terminal>> Terminal_GetByTerminalTypeCodeAsync(string terminalTypeCode) =>
        _connection.InvokeAsync<List<Terminal>>("Terminal_GetByTerminalTypeCode", terminalTypeCode);

    public Task<Company> Company_GetAsync() =>
        _connection.InvokeAsync<Company>("Company_Get");

    public Task<List<Product>> Product_GetAllAsync(string? search, ProductFilter? filter) =>
        _connection.InvokeAsync<List<Product>>("Product_GetAll", search, filter);

    /// <summary>
    /// SignalR binds these arguments to the hub method's parameters by position, so their order
    /// must match there. A null search, filter or include is sent as JSON null.
    /// </summary>
    public Task<List<Document>> Document_GetAllAsync(string? search, DocumentFilter? filter, string[]? include) =>
        _connection.InvokeAsync<List<Document>>("Document_GetAll", search, filter, include);

    public Task<List<DocumentType>> DocumentType_GetAllAsync() =>
        _connection.InvokeAsync<List<DocumentType>>("DocumentType_GetAll");

    public Task<List<StockLevel>> Inventory_GetStockLevelsAsync(InventoryFilter filter, bool includeLot, bool includeHandlingUnit) =>
        _connection.InvokeAsync<List<StockLevel>>("Inventory_GetStockLevels", filter, includeLot, includeHandlingUnit);

    public Task<ReportFile?> ReportFile_FindByIdAsync(string id, bool includeContent) =>
        _connection.InvokeAsync<ReportFile?>("ReportFile_FindById", id, includeContent);
}
