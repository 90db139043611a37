/*
 * Routes work onto one stored UI dispatcher, which Initialize captures from the thread that calls
 * it, so Initialize must first run on the UI thread. Until then, or after Reset, every method runs
 * the action directly on the calling thread. The Check variants also run the action directly when
 * already on the UI thread, while the other methods always go through the dispatcher when one is
 * stored. Methods built on BeginInvoke queue the action and return; those built on Invoke block
 * until the action has finished.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace belreren.Helpers
{
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (UIDispatcher == null || UIDispatcher.CheckAccess()) {
                action.Invoke();
            }
            else {
                // The action runs later, so the caller cannot rely on its effects when this
                // returns.
                UIDispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Returns null when no dispatcher is stored, because the action then ran inline; callers
        /// awaiting the operation must check for null. The default priority is Send, the highest.
        /// </summary>
        public static DispatcherOperation RunAsyncOnUI(Action action)
        {
            if (UIDispatcher != null) {
                return UIDispatcher.BeginInvoke(action, DispatcherPriority.Send);
            }
            action.Invoke();
            return null;
        }

        public static DispatcherOperation RunAsyncOnUI(Action action, DispatcherPriority priority)
        {
            if (UIDispatcher != null) {
                return UIDispatcher.BeginInvoke(action, priority);
            }
            action.Invoke();
            return null;
        }

        public static void CheckInvokeOnUI(Action action)
        {
            if (UIDispatcher == null || UIDispatcher.CheckAccess()) {
                action.Invoke();
            }
            else {
                UIDispatcher.Invoke(action);
            }
        }

        public static void InvokeOnUI(Action action)
        {
            if (UIDispatcher == null) {
                action.Invoke();
            }
            else {
                UIDispatcher.Invoke(action);
            }
        }

        public static void InvokeOnUI(Action action, DispatcherPriority priority)
        {
            if (UIDispatcher == null) {
                action.Invoke();
            }
            else {
                UIDispatcher.Invoke(action, priority, CancellationToken.None);
            }
        }

        public static void InvokeOnUI(Action action, CancellationToken tk)
        {
            if (UIDispatcher == null) {
                action.Invoke();
            }
            else {
                UIDispatcher.Invoke(action, DispatcherPriority.Send, tk);
            }
        }

        public static void InvokeOnUI(Action action, DispatcherPriority priority, CancellationToken tk)
        {
            if (UIDispatcher == null) {
                action.Invoke();
            }
            else {
                UIDispatcher.Invoke(action, priority, tk);
            }
        }

        /// <summary>
        /// Blocks until the callback has run on the UI thread and returns its value.
        /// </summary>
        public static T InvokeSynchronouslyOnUI<T>(Func<T> callback, DispatcherPriority priority)
        {
            if (UIDispatcher == null) {
                return callback.Invoke();
            }
            return UIDispatcher.Invoke(callback, priority, CancellationToken.None);
        }

        /// <summary>
        /// A stored dispatcher is kept while its thread is alive; if that thread has ended, the
        /// calling thread's dispatcher replaces it.
        /// </summary>
        public static void Initialize()
        {
            if (UIDispatcher != null && UIDispatcher.Thread.IsAlive)
            {
                return;
            }

            UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        public static void Reset()
        {
            UIDispatcher = null;
        }
    }
}
