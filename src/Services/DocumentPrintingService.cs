/*
 * Prints one document through the caller's IReportManager. Both public methods go through Print,
 * which loads the report template with its content, the company, and the document with its lines,
 * products and handling units. It then passes three data sources to the report manager: Company,
 * Document, and one that the caller's function builds from that document. PrintDocument adds a
 * one-row Options source. PrintPalletLabels adds the document's handling units, either all of them
 * or only those whose ids are listed.
 */
using System.Collections;
using Reporting.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Interfaces;
using Shared.Common.Models;
using Shared.Common.Util;
using Shared.DI.Infrastructure;

namespace Shared.Client.Services;

public class DocumentPrintingService
{
    private readonly ICompanyService _companyService;
    private readonly IDocumentService _documentService;
    private readonly IReportFileService _reportFileService;

    public DocumentPrintingService(
        ICompanyService companyService,
        IDocumentService documentService,
        IReportFileService reportFileService)
    {
        _companyService = companyService;
        _documentService = documentService;
        _reportFileService = reportFileService;
    }

    /// <summary>
    /// A one-item array of an anonymous object, so the report gets a single Options row such as
    /// {"PrintQrCode":true}.
    /// </summary>
    public Task PrintDocument(Guid documentId, string printer, string reportId, int numCopies, bool printQrCode) =>
        Print(documentId, printer, reportId, numCopies, _ => ("Options", new[] { new { PrintQrCode = printQrCode } }));

    /// <summary>
    /// Prints the labels of every handling unit of the document, or of those listed.
    /// </summary>
    public Task PrintPalletLabels(Guid documentId, string printer, string reportId, int numCopies, List<Guid>? handlingUnitIds) =>
        Print(documentId, printer, reportId, numCopies, document => ("PalletLabels", new DocumentModel(document).HandlingUnits
            .Where(h => handlingUnitIds == null || handlingUnitIds.Contains(h.Id!.Value)).ToArray()));

    private async Task Print(Guid documentId, string printer, string reportId, int numCopies, Func<Document, (string, IEnumerable)> source)
    {
        // The template is resolved first, so an unknown report id fails before anything is fetched.
        var reportFile = await _reportFileService.FindByIdAsync(reportId, true) ??
                         throw new Exception($"Relatório {reportId} não encontrado");
        // Resolved through ServiceLocator at each print, so the caller may register IReportManager
        // after AddSharedClient. GetRequiredService throws if none is registered.
        var reportManager = ServiceLocator.GetRequiredService<IReportManager>();
        var company = await _companyService.GetAsync();
        var documents = await _documentService.GetAllAsync(null, new DocumentFilter { Ids = [documentId] }, DocumentUtil.DocumentIncludes);
        // First throws when no document has that id.
        var document = documents.First();
        var (key, items) = source(document);

        // A source keyed Company or Document would make this initializer throw on the duplicate
        // key.
        var data = new Dictionary<string, IEnumerable>()
        {
            { "Company", new [] { company } },
            { "Document", new [] { document } },
            { key, items },
        };

        await reportManager.Print(reportFile, printer, numCopies, data);
    }
}
