/*
 * Integration tests resolve the printing services from the service locator, print to a named spool
 * and read it back through the shared fixture. The tests expect each spool to open with a
 * "<report> x<copies>" line, a "[Company]" tag, the company as JSON and the report's tag, followed
 * by the report data.
 */
using System.Text.Json;
using Shared.Client.Services;
using Shared.Common.Dtos.Print;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Interfaces;
using Shared.DI.Infrastructure;

namespace Shared.Client.Tests;

[Collection(nameof(ClientCollection))]
public class PrintingServiceTests
{
    private readonly ClientFixture _fixture;

    public PrintingServiceTests(ClientFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task ProductLabels_PrintOneJobWithTheCompanyAndTheChosenProducts()
    {
        var products = await ServiceLocator.GetRequiredService<IProductService>().GetAllAsync();
        // Taking the first and third products assumes at least three seeded products, and the last
        // assertion expects exactly these two ids, in this order.
        List<Guid> chosen = [products[0].Id!.Value, products[2].Id!.Value];

        await ServiceLocator.GetRequiredService<ProductPrintingService>().PrintLabels(chosen, "labels", "ProductLabels", 2);

        var spool = _fixture.SpoolOf("labels");
        // Index 2 holds the company JSON and is checked on the next line.
        Assert.Equal(["ProductLabels x2", "[Company]", "[ProductLabels]"], [spool[0], spool[1], spool[3]]);
        Assert.Equal("Quinta do Ovo, Lda.", JsonSerializer.Deserialize<Company>(spool[2])!.Name);
        Assert.Equal(chosen, spool[4..].Select(line => JsonSerializer.Deserialize<Product>(line)!.Id!.Value));
    }

    [Fact]
    public async Task StockListing_HoldsTheGroupingFlagsAndARowAStockLevel()
    {
        await ServiceLocator.GetRequiredService<StockPrintingService>()
            .PrintStockListing(new InventoryFilter(), true, false, true, "stock", "StockListing", 1);

        var spool = _fixture.SpoolOf("stock");
        Assert.Equal(["StockListing x1", "[Company]", "[StockListing]"], [spool[0], spool[1], spool[3]]);
        // The test expects the three flags to map, in order, to location, lot and handling unit.
        var report = JsonSerializer.Deserialize<StockListingReportDto>(spool.Single(l => l.StartsWith("{\"Filters\"")))!;
        Assert.Equal((true, false, true), (report.Filters.GroupByLocation, report.Filters.GroupByLot, report.Filters.GroupByHandlingUnit));
        // An empty lot or unit code leaves trailing spaces in these strings.
        Assert.Equal(["Ovos M LT-01 PAL-01", "Ovos L LT-02 ", "Ovos XL  "],
            report.Rows.Select(r => $"{r.ProductName} {r.LotCode} {r.HandlingUnitIdentifier}"));
    }

    [Fact]
    public async Task UnknownReportId_ThrowsAndPrintsNothing()
    {
        var error = await Assert.ThrowsAsync<Exception>(() =>
            ServiceLocator.GetRequiredService<ProductPrintingService>().PrintLabels([], "unknown", "Nope", 1));

        Assert.Equal("Relatório Nope não encontrado", error.Message);
        // An unknown report id must not create a spool file for that printer.
        Assert.False(File.Exists(Path.Combine(_fixture.Spool, "unknown.txt")));
    }
}
