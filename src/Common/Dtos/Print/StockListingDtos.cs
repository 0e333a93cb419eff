/*
 * Report payload for a stock listing: the group-by flags chosen and one row for each stock line,
 * with ids, display texts and both quantities. Lot and handling unit fields are nullable, as in
 * StockLevel, where those parts are optional. ProductPackagingId has no counterpart in StockLevel.
 */
namespace Shared.Common.Dtos.Print;

public class StockListingReportDto
{
    public StockListingFilterDto Filters { get; set; } = new();
    public List<StockListingRowDto> Rows { get; set; } = [];
}

public class StockListingFilterDto
{
    public bool GroupByLocation { get; set; }
    public bool GroupByLot { get; set; }
    public bool GroupByHandlingUnit { get; set; }
}

public class StockListingRowDto
{
    public Guid ProductId { get; set; }
    public Guid? ProductPackagingId { get; set; }
    public Guid LocationId { get; set; }
    public Guid? LotId { get; set; }
    public Guid? HandlingUnitId { get; set; }
    public Guid UomId { get; set; }

    public string ProductReference { get; set; } = "";
    public string ProductName { get; set; } = "";
    public string UomName { get; set; } = "";
    public string UomAbbreviation { get; set; } = "";
    public string LocationName { get; set; } = "";
    public string? LotCode { get; set; }
    public string? HandlingUnitIdentifier { get; set; }

    public decimal Quantity { get; set; }
    public decimal Available { get; set; }
}
