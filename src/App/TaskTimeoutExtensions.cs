/*
 * Races a task against a timer of timeoutMs milliseconds: if the task finishes first, its result
 * or exception passes through; otherwise a TimeoutException is thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App
{
    static class TaskTimeoutExtensions
    {
        public static async Task<T> WithTimeout<T>(this Task<T> t, int timeoutMs)
        {
            var cts = new CancellationTokenSource();
            var delay = Task.Delay(timeoutMs, cts.Token);

            // WhenAny does not throw for a faulted task; it only returns whichever task finished
            // first.
            var c = await Task.WhenAny(t, delay);
            if (c == t)
            {
                // Cancelling stops the delay timer, which is no longer needed.
                cts.Cancel();
                return await t;
            }

            // This line is reached only when the delay finished first.
            throw new TimeoutException(Resources.General.OperationTimedOut);
        }

        public static async Task WithTimeout(this Task t, int timeoutMs)
        {
            var cts = new CancellationTokenSource();
            var delay = Task.Delay(timeoutMs, cts.Token);

            var c = await Task.WhenAny(t, delay);
            if (c == t)
            {
                cts.Cancel();
                // Awaiting rethrows the task's own exception, if it has one.
                await t;
                return;
            }

            throw new TimeoutException(Resources.General.OperationTimedOut);
        }
    }
}
