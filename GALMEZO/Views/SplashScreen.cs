/*
 * Start creates the SplashWindow on a new STA thread with its own dispatcher loop. It blocks until
 * the window is shown, so the static field is set once Start returns. Update and Finish post work
 * to that thread without waiting, and both do nothing once Finish has cleared the field. Closing
 * the window shuts its dispatcher down, which lets the thread end.
 */
using System.Threading;
using System.Windows.Threading;

namespace GALMEZO.Views
{
    /// <summary>
    /// Start-up splash: a SplashWindow on its own UI thread, so it keeps drawing while App.OnStartup works.
    /// </summary>
    public static class SplashScreen
    {
        private static SplashWindow window;

        public static void Start()
        {
            using (var shown = new ManualResetEventSlim(false))
            {
                var thread = new Thread(() =>
                {
                    window = new SplashWindow();
                    window.Closed += (s, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    window.Show();
                    shown.Set();
                    Dispatcher.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                // As a background thread it does not keep the process alive.
                thread.IsBackground = true;
                thread.Start();
                shown.Wait();
            }
        }

        public static void Update(double? progress = null, string update = null)
        {
            var splash = window;
            splash?.Dispatcher.BeginInvoke(new System.Action(() => splash.Update(progress, update)));
        }

        public static void Finish()
        {
            var splash = window;
            window = null;
            splash?.Dispatcher.BeginInvoke(new System.Action(splash.Close));
        }
    }
}
