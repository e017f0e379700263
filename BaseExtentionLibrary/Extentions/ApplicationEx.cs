/*
 * Runs delegates on the WPF application's dispatcher thread when one exists, and inline otherwise.
 * The dispatcher property asks for Application.Current only after finding PresentationFramework
 * among the loaded assemblies. The synchronous methods run inline on the UI thread and otherwise
 * block until the dispatcher has run the delegate; the async one queues whenever a dispatcher
 * exists.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace BaseExtentionLibrary.Extentions
{
    /// <summary>
    /// Runs code on the thread of the WPF application; without one (a service, a test) runs it at once
    /// </summary>
    public static class ApplicationEx
    {
        /// <summary>
        /// Caches only a true result; while it is false, every access scans the loaded assemblies
        /// again, so WPF loaded later is still noticed.
        /// </summary>
        private static bool presentationFrameworkLoaded;

        private static Dispatcher dispatcher
        {
            get
            {
                if (!presentationFrameworkLoaded)
                    presentationFrameworkLoaded = AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework");
                return presentationFrameworkLoaded ? applicationDispatcher() : null;
            }
        }

        //kept apart so that PresentationFramework is loaded only where an application can exist
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher applicationDispatcher()
        {
            return System.Windows.Application.Current?.Dispatcher;
        }

        public static void InvokeOnUIThread(Action action)
        {
            var d = dispatcher;
            // CheckAccess lets a caller already on the UI thread run the action directly.
            if (d == null || d.CheckAccess())
                action();
            else
                invoke(d, action);
        }

        public static T InvokeOnUIThread<T>(Func<T> func)
        {
            var d = dispatcher;
            if (d == null || d.CheckAccess())
                return func();
            return invoke(d, func);
        }

        public static Task InvokeOnUIThreadAsync(Action action)
        {
            var d = dispatcher;
            // With no dispatcher the action runs synchronously, so its exceptions reach the caller
            // rather than the returned task.
            if (d == null)
            {
                action();
                return Task.CompletedTask;
            }
            return invokeAsync(d, action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void invoke(Dispatcher d, Action action)
        {
            d.Invoke(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T invoke<T>(Dispatcher d, Func<T> func)
        {
            return d.Invoke(func);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Task invokeAsync(Dispatcher d, Action action)
        {
            return d.InvokeAsync(action).Task;
        }
    }
}
