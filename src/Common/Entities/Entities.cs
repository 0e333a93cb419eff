/*
 * Data types shared by the client and the hub. Every type except ReportFile and StockLevel derives
 * from Entity and so carries a nullable Guid Id. A DocumentLine holds both foreign ids and
 * optional Product and HandlingUnit objects, while a StockLevel holds the related objects
 * themselves rather than their ids.
 */
namespace Shared.Common.Entities;

public abstract class Entity
{
    /// <summary>
    /// Nullable, yet PrintPalletLabels reads Id!.Value on handling units when a unit list is given.
    /// DocumentModel's DistinctBy treats all null ids as one unit.
    /// </summary>
    public Guid? Id { get; set; }
}

public class Company : Entity
{
    public string Name { get; set; } = "";
}

public class Product : Entity
{
    public string Reference { get; set; } = "";
    public string Name { get; set; } = "";
}

public class UOM : Entity
{
    public string Name { get; set; } = "";
    public string Abbreviation { get; set; } = "";
}

public class Location : Entity
{
    public string Name { get; set; } = "";
}

public class Lot : Entity
{
    public string Code { get; set; } = "";
}

public class HandlingUnit : Entity
{
    public string HandlingUnitIdentifier { get; set; } = "";
}

public class Terminal : Entity
{
    public string Name { get; set; } = "";
    public string TerminalTypeCode { get; set; } = "";
}

public class DocumentType : Entity
{
    public string Code { get; set; } = "";
}

public class Document : Entity
{
    public Guid DocumentTypeId { get; set; }
    public Guid? DestinationLocationId { get; set; }
    public DateTime Date { get; set; }
    public string Barcode { get; set; } = "";
    /// <summary>
    /// DocumentModel treats null as a document without lines.
    /// </summary>
    public List<DocumentLine>? DocumentLines { get; set; }
}

public class DocumentLine : Entity
{
    public Guid ProductId { get; set; }
    public Product? Product { get; set; }
    public Guid? HandlingUnitId { get; set; }
    public HandlingUnit? HandlingUnit { get; set; }
    public decimal Quantity { get; set; }
}

public class ReportFile
{
    public string Id { get; set; } = "";
    /// <summary>
    /// DocumentPrintingService always asks for the template with its content.
    /// </summary>
    public string? Content { get; set; }
}

public class StockLevel
{
    /// <summary>
    /// null! declares Product, Location and UOM as set; Lot and HandlingUnit may be null.
    /// </summary>
    public Product Product { get; set; } = null!;
    public Location Location { get; set; } = null!;
    public Lot? Lot { get; set; }
    public HandlingUnit? HandlingUnit { get; set; }
    public UOM UOM { get; set; } = null!;
    public decimal Quantity { get; set; }
    public decimal Available { get; set; }
}
