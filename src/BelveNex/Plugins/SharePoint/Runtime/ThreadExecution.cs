/*
 * Runs a blocking delegate on a separate thread while the calling thread keeps servicing the
 * activity runtime. On each pass the caller pumps messages, nudges progress forward and checks for
 * an abort request. An exception thrown by the delegate is caught on the worker and rethrown on
 * the caller once the worker finishes.
 */
using System;
using BelveNex.Plugins.Runtime;
using System.Threading;

namespace BelveNex.Plugins.SharePoint.Runtime
{
    public class ThreadExecution
    {
        public delegate void Function();

        public static void Execute(Function function, ActivityRuntime activityRuntime)
        {
            // Both locals are captured by the worker lambda; the worker writes them and the
            // polling loop below reads them.
            Exception threadException = null;
            var threadEnded = false;
            
            var newThread = new Thread(() =>
            {
                try
                {
                    function();
                }
                catch (Exception e)
                {
                    threadException = e;
                }
                finally
                {
                    threadEnded = true;
                }
            });
            newThread.Start();

            // This loop spins until the worker's finally block sets the flag, so it exits whether
            // the delegate succeeds or throws.
            while (threadEnded == false)
            {
                activityRuntime.PumpMessages();

                // Progress rises by one per pass and stops at 80, which leaves the runtimes room
                // to set their own final value afterwards.
                if (activityRuntime.Progress < 80)
                    activityRuntime.Progress += 1;

                if (activityRuntime.IsTaskAborting)
                {
                    // On abort the worker is torn down, and AmAbortException propagates to the
                    // runtimes, which rethrow it untouched.
                    newThread.Abort();
                    throw new AmAbortException();
                }
            }

            if (threadException != null)
                throw threadException;
        }
    }
}
