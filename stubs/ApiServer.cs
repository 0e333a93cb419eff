// Stand-in for the product's API server, which does not exist here: a SignalR hub at /hub on
// 127.0.0.1 that answers each hub proxy call of the client library from a small data file.
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.SignalR;
using Shared.Common.Entities;
using Shared.Common.Filters;

namespace Stubs;

public static class ApiServer
{
    /// <summary>
    /// Serves the hub at the port given (0 takes a free one, which app.Urls tells).
    /// </summary>
    public static async Task<WebApplication> StartAsync(int port, string dataFile)
    {
        var options = new JsonSerializerOptions(JsonSerializerOptions.Web) { Converters = { new NumberGuidConverter() } };
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        builder.Services.AddSignalR();
        builder.Services.AddSingleton(JsonSerializer.Deserialize<ApiData>(File.ReadAllText(dataFile), options)!);
        var app = builder.Build();
        app.MapHub<ApiHub>("/hub");
        await app.StartAsync();
        return app;
    }

    // dotnet run --project stubs [port] [data file]
    public static async Task Main(string[] args) =>
        await (await StartAsync(args.Length > 0 ? int.Parse(args[0]) : 5000,
            args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json"))).WaitForShutdownAsync();
}

public record ApiData(
    Company Company, List<DocumentType> DocumentTypes, List<Location> Locations, List<Product> Products,
    List<UOM> Uoms, List<Lot> Lots, List<HandlingUnit> HandlingUnits, List<Document> Documents,
    List<StockRow> StockLevels, List<Terminal> Terminals, List<ReportFile> ReportFiles);

public record StockRow(Guid ProductId, Guid LocationId, Guid? LotId, Guid? HandlingUnitId, Guid UomId, decimal Quantity, decimal Available);

/// <summary>
/// The data file writes ids as numbers: 31 stands for 00000000-0000-0000-0000-000000000031.
/// </summary>
public class NumberGuidConverter : JsonConverter<Guid>
{
    public override Guid Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        Guid.Parse($"00000000-0000-0000-0000-{reader.GetInt32():D12}");

    public override void Write(Utf8JsonWriter writer, Guid value, JsonSerializerOptions options) => writer.WriteStringValue(value);
}

public class ApiHub : Hub
{
    private readonly ApiData _data;

    public ApiHub(ApiData data)
    {
        _data = data;
    }

    public List<Terminal> Terminal_GetByTerminalTypeCode(string terminalTypeCode) =>
        _data.Terminals.Where(t => t.TerminalTypeCode == terminalTypeCode).ToList();

    public Company Company_Get() => _data.Company;

    public List<Product> Product_GetAll(string? search, ProductFilter? filter) =>
        _data.Products.Where(p => InIds(p, filter?.Ids) && Matches(search, p.Reference, p.Name)).ToList();

    /// <summary>
    /// Lines, their products and their handling units are sent only when include names them.
    /// </summary>
    public List<Document> Document_GetAll(string? search, DocumentFilter? filter, string[]? include)
    {
        include ??= [];
        var documents = _data.Documents
            .Where(d => InIds(d, filter?.Ids)
                        && (filter?.DocumentTypeId == null || d.DocumentTypeId == filter.DocumentTypeId)
                        && (filter?.DestinationLocationId == null || d.DestinationLocationId == filter.DestinationLocationId)
                        && (filter?.Date == null || d.Date.Date == filter.Date.Value.Date)
                        && Matches(search, d.Barcode))
            .Select(d => JsonSerializer.Deserialize<Document>(JsonSerializer.Serialize(d))!)
            .ToList();
        foreach (var document in documents)
        {
            if (!include.Contains("DocumentLines"))
                document.DocumentLines = null;
            foreach (var line in document.DocumentLines ?? [])
            {
                line.Product = include.Contains("DocumentLines.Product") ? Find(_data.Products, line.ProductId) : null;
                line.HandlingUnit = include.Contains("DocumentLines.HandlingUnit") ? Find(_data.HandlingUnits, line.HandlingUnitId) : null;
            }
        }
        return documents;
    }

    public List<DocumentType> DocumentType_GetAll() => _data.DocumentTypes;

    public List<StockLevel> Inventory_GetStockLevels(InventoryFilter filter, bool includeLot, bool includeHandlingUnit) =>
        _data.StockLevels.Where(s => filter.LocationId == null || s.LocationId == filter.LocationId).Select(s => new StockLevel
        {
            Product = Find(_data.Products, s.ProductId)!,
            Location = Find(_data.Locations, s.LocationId)!,
            Lot = includeLot ? Find(_data.Lots, s.LotId) : null,
            HandlingUnit = includeHandlingUnit ? Find(_data.HandlingUnits, s.HandlingUnitId) : null,
            UOM = Find(_data.Uoms, s.UomId)!,
            Quantity = s.Quantity,
            Available = s.Available,
        }).ToList();

    public ReportFile? ReportFile_FindById(string id, bool includeContent) =>
        _data.ReportFiles.Where(r => r.Id == id).Select(r => new ReportFile { Id = r.Id, Content = includeContent ? r.Content : null }).FirstOrDefault();

    private static bool InIds(Entity entity, List<Guid>? ids) => ids == null || ids.Contains(entity.Id!.Value);

    private static bool Matches(string? search, params string[] texts) =>
        string.IsNullOrEmpty(search) || texts.Any(t => t.Contains(search, StringComparison.OrdinalIgnoreCase));

    private static T? Find<T>(List<T> items, Guid? id) where T : Entity => items.Find(i => i.Id == id);
}
