// Stand-in for the CommunityToolkit.WinUI package (DispatcherQueueExtensions), which no registry here serves.
// Written from the app's callers: await dispatcher.EnqueueAsync(() => ...) and
// await DispatcherQueueExtensions.EnqueueAsync(dispatcher, async () => ...).
using System;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;

namespace CommunityToolkit.WinUI
{
    public static class DispatcherQueueExtensions
    {
        /// <summary>
        /// Runs the action on the queue's thread; the task ends when it has run, or carries its exception.
        /// On the queue's own thread the action runs at once.
        /// </summary>
        public static Task EnqueueAsync(this DispatcherQueue dispatcher, Action function, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
        {
            if (function == null)
                throw new ArgumentNullException(nameof(function));

            return EnqueueAsync(dispatcher, () =>
            {
                function();
                return Task.CompletedTask;
            }, priority);
        }

        /// <summary>
        /// Runs the asynchronous function on the queue's thread; the task ends when the function's task ends.
        /// </summary>
        public static Task EnqueueAsync(this DispatcherQueue dispatcher, Func<Task> function, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
        {
            if (dispatcher == null)
                throw new ArgumentNullException(nameof(dispatcher));
            if (function == null)
                throw new ArgumentNullException(nameof(function));

            if (dispatcher.HasThreadAccess)
            {
                try
                {
                    return function() ?? Task.CompletedTask;
                }
                catch (Exception ex)
                {
                    return Task.FromException(ex);
                }
            }

            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            bool queued = dispatcher.TryEnqueue(priority, async () =>
            {
                try
                {
                    await (function() ?? Task.CompletedTask);
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });

            if (!queued)
                tcs.SetException(new InvalidOperationException("The DispatcherQueue did not accept the work item (it is shutting down)."));

            return tcs.Task;
        }
    }
}
