/*
 * Runs an action on a newly created single-threaded-apartment thread and returns a Task that
 * finishes when the action does. This serves code that must run in an STA, such as COM or UI
 * components.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FENROREX.Fiskalizator.Common.Helpers
{
    public class TaskHelper
    {
        public static Task RunSTATask(Action action)
        {
            var tcs = new TaskCompletionSource<object>();
            // The thread is a foreground thread, so the process stays alive until the action
            // returns.
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    // The action's exception faults the returned task instead of crashing the
                    // thread.
                    tcs.SetException(ex);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Continuations may run synchronously on the STA thread when the result is set,
            // because the TaskCompletionSource is created without options.
            return tcs.Task;
        }
    }
}
