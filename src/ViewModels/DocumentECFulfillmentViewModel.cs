/*
 * Lists the documents of the document type coded "EC" that have at least one line, and lets the
 * user pick one and close with it. The constructor resolves its services and blocks until
 * LoadDataAsync has found the EC type and loaded the matching documents, with their lines and
 * products, into Documents. Cancel and Confirm both report through RequestClose, with false and no
 * document or true and the selection.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Interfaces;
using Shared.DI.Infrastructure;
using Shared.Events.Interfaces;

namespace Shared.Client.ViewModels;

public partial class DocumentECFulfillmentViewModel : ObservableObject
{
    private readonly IDocumentService _documentService;
    private readonly IDocumentLineService _documentLineService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly ICustomerService _customerService;
    private readonly ISeriesService _seriesService;
    private readonly IEntityEventStore _entityEventStore;
    
    /// <summary>
    /// Assigned in LoadDataAsync before RefreshDocuments reads its Id; null! only silences the
    /// nullable warning until then.
    /// </summary>
    private DocumentType _ecDocumentType = null!;
    
    public event Action<bool, Document?>? RequestClose;
    
    /// <summary>
    /// The same collection instance is kept and refilled, so bindings to it see each refresh.
    /// </summary>
    public ObservableCollection<Document> Documents { get; } = new();

    [ObservableProperty]
    private Document? _selectedDocument;
    
    public DocumentECFulfillmentViewModel()
    {
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _documentLineService = ServiceLocator.GetRequiredService<IDocumentLineService>();
        _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
        _customerService = ServiceLocator.GetRequiredService<ICustomerService>();
        _seriesService = ServiceLocator.GetRequiredService<ISeriesService>();
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();

        // Blocks the constructor until loading completes, so Documents is filled when it returns;
        // an exception thrown while loading surfaces here wrapped in an AggregateException.
        Task.Run(async () =>
        {
            await LoadDataAsync();
        }).Wait();
    }
    
    private async Task LoadDataAsync()
    {
        var documentTypes = await _documentTypeService.GetAllAsync();
        
        // First throws InvalidOperationException if no type has the code "EC".
        _ecDocumentType = documentTypes.First(t => t.Code == "EC");
        
        await RefreshDataAsync();
        await RefreshDocuments();
    }
    
    private async static Task RefreshDataAsync()
    {
        await Task.CompletedTask;
    }
    
    private async Task RefreshDocuments()
    {
        // Lines and their products are loaded with each document so the line check below, and
        // whoever receives the chosen document, can read them.
        string[] include = { "DocumentLines", "DocumentLines.Product" };
        var documents = await _documentService.GetAllAsync(null, new DocumentFilter
        {
            DocumentTypeId = _ecDocumentType.Id.Value
        }, include);
        
        // Clearing first makes a repeated call replace the list rather than append to it.
        Documents.Clear();
        
        foreach (var document in documents)
        {
            // Documents whose line collection is null or empty are left out.
            if (document.DocumentLines != null && document.DocumentLines.Any())
            {
                Documents.Add(document);
            }
        }
    }
    
    [RelayCommand]
    public async Task Cancel()
    {
        RequestClose?.Invoke(false, null);
        await Task.CompletedTask;
    }
    
    [RelayCommand(CanExecute = nameof(CanConfirm))]
    public async Task Confirm()
    {
        // Passes SelectedDocument as is, which is null when nothing is selected, since CanConfirm
        // always allows the command.
        RequestClose?.Invoke(true, SelectedDocument);
        await Task.CompletedTask;
    }
    
    private static bool CanConfirm()
    {
        return true;
    }
}
