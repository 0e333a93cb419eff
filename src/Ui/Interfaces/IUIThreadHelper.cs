/*
 * Runs an async action on the UI thread; UIThreadHelper implements it.
 */
namespace Shared.Ui.Interfaces;

public interface IUIThreadHelper
{
    Task RunOnUIThreadAsync(Func<Task> action);
}
