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

    public async Task PrintDocument(Guid documentId, string printer, string reportId, int numCopies, bool printQrCode)
    {
        var (reportFile, document, data) = await LoadAsync(documentId, reportId);
        data.Add("Options", new[] { new { PrintQrCode = printQrCode } });

        await ServiceLocator.GetRequiredService<IReportManager>().Print(reportFile, printer, numCopies, data);
    }

    /// <summary>
    /// Prints a label for each handling unit of the document, or only for those listed when
    /// handlingUnitIds is given.
    /// </summary>
    public async Task PrintPalletLabels(Guid documentId, string printer, string reportId, int numCopies, List<Guid>? handlingUnitIds)
    {
        var (reportFile, document, data) = await LoadAsync(documentId, reportId);
        var handlingUnits = new DocumentModel(document).HandlingUnits
            .Where(h => handlingUnitIds == null || handlingUnitIds.Contains(h.Id!.Value));
        data.Add("PalletLabels", handlingUnits.ToArray());

        await ServiceLocator.GetRequiredService<IReportManager>().Print(reportFile, printer, numCopies, data);
    }

    /// <summary>
    /// Resolves the template first, so an unknown report id fails before anything else is fetched,
    /// then the company and the document with its lines, products and handling units.
    /// </summary>
    private async Task<(ReportFile, Document, Dictionary<string, System.Collections.IEnumerable>)> LoadAsync(Guid documentId, string reportId)
    {
        var reportFile = await _reportFileService.FindByIdAsync(reportId, true) ??
                         throw new Exception($"Relatório {reportId} não encontrado");
        var company = await _companyService.GetAsync();
        var documents = await _documentService.GetAllAsync(null, new DocumentFilter { Ids = [documentId] }, DocumentUtil.DocumentIncludes);
        var document = documents.First();

        var data = new Dictionary<string, System.Collections.IEnumerable>()
        {
            { "Company", new [] { company } },
            { "Document", new [] { document } },
        };
        return (reportFile, document, data);
    }
}
