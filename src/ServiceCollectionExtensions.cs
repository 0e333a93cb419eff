/*
 * Registers the client library with a service collection: the API client, the application type, a
 * hub-backed proxy for each Common service interface, the event store, the UI thread helper and
 * the three printing services. All are singletons, so every proxy and printing service shares the
 * one ApiClient and its connection.
 */
using Microsoft.Extensions.DependencyInjection;
using Shared.Client.Interfaces;
using Shared.Client.Proxies;
using Shared.Client.Services;
using Shared.Common.Enums;
using Shared.Common.Interfaces;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Ui;
using Shared.Ui.Interfaces;

namespace Shared.Client;

/// <summary>
/// Singletons registered by type are built on first resolve. UIThreadHelper therefore captures the
/// SynchronizationContext current at that moment, so it should first be resolved on the UI thread.
/// </summary>
public static class ServiceCollectionExtensions
{
    // The caller registers its IReportManager and hands the provider to ServiceLocator.Initialize.
    public static IServiceCollection AddSharedClient(this IServiceCollection services, ApplicationType applicationType) =>
        services
            .AddSingleton<IApiClient, ApiClient>()
            .AddSingleton<IAppHelperService>(new AppHelperService(applicationType))
            .AddSingleton<ICompanyService, CompanyServiceProxy>()
            .AddSingleton<IProductService, ProductServiceProxy>()
            .AddSingleton<IDocumentService, DocumentServiceProxy>()
            .AddSingleton<IDocumentTypeService, DocumentTypeServiceProxy>()
            .AddSingleton<IInventoryService, InventoryServiceProxy>()
            .AddSingleton<IReportFileService, ReportFileServiceProxy>()
            .AddSingleton<IDocumentLineService, DocumentLineServiceProxy>()
            .AddSingleton<ICustomerService, CustomerServiceProxy>()
            .AddSingleton<ISeriesService, SeriesServiceProxy>()
            .AddSingleton<IEntityEventStore, EntityEventStore>()
            .AddSingleton<IUIThreadHelper, UIThreadHelper>()
            .AddSingleton<ProductPrintingService>()
            .AddSingleton<StockPrintingService>()
            .AddSingleton<DocumentPrintingService>();
}
