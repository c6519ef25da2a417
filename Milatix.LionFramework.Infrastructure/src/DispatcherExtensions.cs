/*
 * Extension methods that run a callback on the thread owning a WPF DispatcherObject. When the
 * caller is already on that thread the callback runs inline. Otherwise it goes through the
 * object's Dispatcher: asynchronously for Action callbacks, and blocking until the result is ready
 * for Func ones.
 */
using System;
using System.Windows.Threading;

namespace Milatix.LionFramework.Infrastructure
{
    public static class DispatcherExtensions
    {
        public static DispatcherOperation Dispatch(this DispatcherObject sender, Action callback)
        {
            return Dispatch(sender, DispatcherPriority.Normal, callback);
        }

        /// <summary>
        /// A null return means either there was no dispatcher, so the callback never ran, or the
        /// callback already ran inline. Only the queued case returns an operation that can be
        /// waited on.
        /// </summary>
        public static DispatcherOperation Dispatch(this DispatcherObject sender, DispatcherPriority priority, Action callback)
        {
            if (sender == null || sender.Dispatcher == null)
            {
                return null;
            }

            if (sender.Dispatcher.CheckAccess() == false)
            {
                return sender.Dispatcher.BeginInvoke(priority, callback);
            }

            callback();
            return null;
        }

        public static TResult Dispatch<TResult>(this DispatcherObject sender, Func<TResult> callback)
        {
            if (sender.Dispatcher == null)
            {
                return default(TResult);
            }

            // Invoke blocks the calling thread until the owning thread has run the callback, then
            // casts the returned object back to TResult.
            return sender.Dispatcher.CheckAccess()
              ? callback()
              : (TResult)sender.Dispatcher.Invoke(DispatcherPriority.Normal, callback);
        }

    }
}
