/*
 * Tests the reprint and order dialog view models against the fixture's data and spool files. The
 * reprint tests run inside UiThread, a one-thread SynchronizationContext that is current while
 * their view models are built and while the tests await. They wait for list refreshes through
 * Cleared instead of polling. Each test prints to its own printer name, so its spool file holds
 * only its own job.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Text.Json;
using Shared.Client.ViewModels;
using Shared.Common.Entities;
using Shared.Common.Interfaces;
using Shared.DI.Infrastructure;

namespace Shared.Client.Tests;

[Collection(nameof(ClientCollection))]
public class DialogViewModelTests
{
    private static readonly UiThread Ui = new();
    private static readonly DateTime DataDate = new(2026, 1, 15);
    private static readonly List<Location> Warehouses = [new() { Id = Guid.Parse("00000000-0000-0000-0000-000000000021") }];

    private readonly ClientFixture _fixture;

    public DialogViewModelTests(ClientFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public Task ReprintDocument_ListsTheDocumentsOfTheWarehouseAndDate_AndPrintsTheSelectedOne() => Ui.Run(async () =>
    {
        var viewModel = new ReprintDocumentViewModel(await GoodsReceipt(), "documents", "Document", Warehouses, Warehouses[0]);
        // Waits for one list reset before the date changes, so the reset counted next belongs to
        // the date change.
        await Cleared(viewModel.Documents, 1);

        viewModel.SelectedDate = DataDate;
        await Cleared(viewModel.Documents, 1);
        Assert.Equal(["GR-01", "GR-02"], viewModel.Documents.Select(d => d.Barcode));

        viewModel.SelectedDocument = viewModel.Documents[1];
        viewModel.PrintQrCode = true;
        await viewModel.PrintCommand.ExecuteAsync(null);
        var spool = _fixture.SpoolOf("documents");
        // With one job in the file, the lines are: report line, [Company], company, [Document],
        // document, [Options], options row. Index 4 is therefore the document.
        var document = JsonSerializer.Deserialize<Document>(spool[4])!;
        Assert.Equal(("[Document]", "GR-02", "PAL-03"), (spool[3], document.Barcode, document.DocumentLines!.Single().HandlingUnit!.HandlingUnitIdentifier));
        // spool[5..] runs to the end of the file, so this also checks that no other job follows.
        Assert.Equal(["[Options]", """{"PrintQrCode":true}"""], spool[5..]);

        viewModel.SelectedDate = DataDate.AddDays(1);
        await Cleared(viewModel.Documents, 1);
        Assert.Empty(viewModel.Documents);
        viewModel.SelectedWarehouse = null;

        bool? closed = null;
        viewModel.RequestClose += confirmed => closed = confirmed;
        viewModel.CloseCommand.Execute(null);
        Assert.False(closed);
    });

    [Fact]
    public Task ReprintLabels_ListsEachHandlingUnitOnce_AndPrintsEveryUnitOfTheSelectedDocument() => Ui.Run(async () =>
    {
        var viewModel = new ReprintLabelsViewModel(await GoodsReceipt(), "pallets", "PalletLabels", Warehouses, Warehouses[0]);

        // Overlapping refreshes, the date change's among them: only the latest fills the list.
        viewModel.SelectedDate = DataDate;
        // Started but not awaited, so the next refresh overlaps it. If both refreshes filled the
        // list, it would hold six pairs instead of three.
        var overlapped = viewModel.RefreshHandlingUnits();
        await viewModel.RefreshHandlingUnits();
        await overlapped;
        Assert.Equal(["GR-02 PAL-03", "GR-01 PAL-01", "GR-01 PAL-02"],
            viewModel.HandlingUnits.Select(p => $"{p.Key.Barcode} {p.Value.HandlingUnitIdentifier}"));

        // Index 2 is a unit of GR-01, so the print must hold both GR-01 units, PAL-01 and PAL-02,
        // not only the one selected.
        viewModel.SelectedHandlingUnit = viewModel.HandlingUnits[2];
        await viewModel.PrintCommand.ExecuteAsync(null);
        var spool = _fixture.SpoolOf("pallets");
        Assert.Equal(["PalletLabels x1", "[PalletLabels]"], [spool[0], spool[5]]);
        Assert.Equal(["PAL-01", "PAL-02"], spool[6..].Select(l => JsonSerializer.Deserialize<HandlingUnit>(l)!.HandlingUnitIdentifier));

        viewModel.SelectedWarehouse = null;
        // Checked without waiting: clearing the warehouse is expected to empty the list at once.
        Assert.Empty(viewModel.HandlingUnits);
    });

    [Fact]
    public async Task CustomerOrder_OffersTheEcDocumentsWithLines_AndConfirmOrCancelClosesTheDialog()
    {
        var viewModel = new DocumentECFulfillmentViewModel();
        // Runs on the test thread and checks Documents right after construction.
        Assert.Equal(["EC-01"], viewModel.Documents.Select(d => d.Barcode));

        (bool, Document?)? closed = null;
        viewModel.RequestClose += (confirmed, document) => closed = (confirmed, document);
        viewModel.SelectedDocument = viewModel.Documents[0];
        await viewModel.ConfirmCommand.ExecuteAsync(null);
        Assert.Equal((true, viewModel.Documents[0]), closed);

        await viewModel.CancelCommand.ExecuteAsync(null);
        Assert.Equal((false, null), closed);
    }

    private static async Task<DocumentType> GoodsReceipt() =>
        (await ServiceLocator.GetRequiredService<IDocumentTypeService>().GetAllAsync()).Single(t => t.Code == "GR");

    // Completes after the step that clears the collection for the given time has ended: a refresh
    // clears and refills it in one step on the UI thread.
    private static Task Cleared(INotifyCollectionChanged collection, int times)
    {
        // Continuations run asynchronously, so the awaiting test does not resume inside the
        // CollectionChanged handler in the middle of the view model's step.
        var cleared = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        collection.CollectionChanged += (_, e) =>
        {
            // The handler stays attached. After the count reaches zero it only goes negative, so
            // SetResult is never tried again.
            if (e.Action == NotifyCollectionChangedAction.Reset && --times == 0)
                cleared.SetResult();
        };
        // Throws TimeoutException if the expected reset has not come within ten seconds.
        return cleared.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    // One thread that runs posted work in turn, as an app's UI thread; the view model that uses the
    // UIThreadHelper resolves it first, and so builds it, on this thread.
    private sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _work = new();

        public UiThread()
        {
            new Thread(() =>
            {
                // Makes this context current on its thread, so code built or resumed there finds
                // it as SynchronizationContext.Current.
                SetSynchronizationContext(this);
                foreach (var work in _work.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Work runs in the order posted. Send is not overridden, so it still runs on the calling
        /// thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) => _work.Add(() => d(state));

        public Task Run(Func<Task> test)
        {
            var started = new TaskCompletionSource<Task>();
            // Starts the test on the UI thread, so its awaits resume there; Unwrap yields the
            // test's own task.
            Post(_ => started.SetResult(test()), null);
            return started.Task.Unwrap();
        }
    }
}
