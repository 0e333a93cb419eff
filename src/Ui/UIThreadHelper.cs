using Shared.Ui.Interfaces;

namespace Shared.Ui;

public class UIThreadHelper : IUIThreadHelper
{
    private readonly SynchronizationContext? _uiContext;

    /// <summary>
    /// Build it on the UI thread: the context current then is the one the actions are posted to.
    /// </summary>
    public UIThreadHelper()
    {
        _uiContext = SynchronizationContext.Current;
    }

    public Task RunOnUIThreadAsync(Func<Task> action)
    {
        if (_uiContext == null || _uiContext == SynchronizationContext.Current)
            return action();

        var started = new TaskCompletionSource<Task>();
        _uiContext.Post(_ =>
        {
            try { started.SetResult(action()); }
            catch (Exception e) { started.SetException(e); }
        }, null);
        return started.Task.Unwrap();
    }
}
