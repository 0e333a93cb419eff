/*
 * Filter objects that the service proxies send as hub arguments; DocumentPrintingService sets only
 * DocumentFilter.Ids.
 */
namespace Shared.Common.Filters;

public class ProductFilter
{
    public List<Guid>? Ids { get; set; }
}

public class DocumentFilter
{
    public List<Guid>? Ids { get; set; }
    public Guid? DocumentTypeId { get; set; }
    public Guid? DestinationLocationId { get; set; }
    public DateTime? Date { get; set; }
}

public class InventoryFilter
{
    public Guid? LocationId { get; set; }
}
