/*
 * Hosts the application's main window: it restores the saved window geometry, starts the shared
 * core, swaps content pages in a frame and layers dialog pages over them on a stack. Menu items
 * select one of five prebuilt pages by index. Dialog pages call Show to push themselves onto the
 * stack through the static window reference, and Close to pop themselves off. Only the top dialog
 * is bound as dialogPage; pushing a new one hides the current one, and popping brings back the one
 * below. On closing, the user confirms, the core is stopped, DHCP is switched off on the core's
 * adapters and the window geometry is written back to the database.
 */
using BaseExtentionLibrary;
using GALMEZO.Core;
using GALMEZO.Properties;
using GALMEZO.Database;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GALMEZO.Views.Pages;
using GALMEZO.Views.Dialogs;
using static BaseExtentionLibrary.Extentions.INotifyPropertyChangedEx;

namespace GALMEZO.Views
{
	public partial class MainWindow : INotifyPropertyChanged
	{
		/// <summary>
		/// Set by the constructor to the latest instance; CustomDialogPage.Show and Close reach the
		/// window through it.
		/// </summary>
		public static MainWindow _mainWindow;

		protected static MainWindow mainWindow => _mainWindow;

		/// <summary>
		/// Order matters: changeFrame and MenuItem_Checked pick pages by index, and settingsPage
		/// expects the settings page at index 3.
		/// </summary>
		public ImmutableArray<Page> Pages { get; private set; } = new Page[]
		{
			new GameMenuPage(),
			new MazeSettingsPage(),
			new SoundsPage(),
			new SettingsPage(),
			new StatisticsPage()
		}.ToImmutableArray();

		protected SettingsPage settingsPage => Pages[3] as SettingsPage;

		/// <summary>
		/// Dialogs covered by newer ones wait here; the current dialog itself is held in
		/// _dialogPage, not on the stack.
		/// </summary>
		private Stack<CustomDialogPage> stackOfPages = new Stack<CustomDialogPage>();

		private CustomDialogPage _dialogPage;
		/// <summary>
		/// Constructing this reads the stored window geometry from the database, so the read
		/// happens during field initialisation, before the constructor body runs.
		/// </summary>
		private WindowPreferences preferences = new WindowPreferences();

		public IPrincipal Principal => Thread.CurrentPrincipal;

		public Core.Core core
		{
			get;
			protected set;
		}
		public MainWindow()
		{
			try
			{
				// Only one main window is kept: an earlier instance is closed before this one
				// takes over the static reference.
				if (_mainWindow != null)
				{
					_mainWindow.Close();
				}
				// Both the formatting culture and the resource-lookup culture default to the
				// language stored in the global settings, and are set before the XAML is loaded.
				System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(GlobalSettings.Instance.Language);
				System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(GlobalSettings.Instance.Language);
				InitializeComponent();
				// A zero maximised top is taken to mean no saved geometry, which leaves the XAML
				// start location in place. A saved size never goes below the XAML minimum: a
				// stored width of 200 with a MinWidth of 800 opens 800 wide.
				if (preferences._windowTopMax != 0)
				{
					WindowStartupLocation = WindowStartupLocation.Manual;
					Height = Math.Max(preferences._windowHeight, MinHeight);
					Width = Math.Max(preferences._windowWidth, MinWidth);
					Top = preferences._windowTop;
					Left = preferences._windowLeft;
					// A maximised window is placed at its last maximised position, so the state
					// applied later maximises it there.
					if (preferences._windowState == WindowState.Maximized)
					{
						Top = preferences._windowTopMax;
						Left = preferences._windowLeftMax;
					}
				}
				// The saved state is applied only once the native window exists, after the
				// position above has been set.
				SourceInitialized += (s, a) => { WindowState = preferences._windowState; };
				_mainWindow = this;
				core = Core.Core.Instance;
				// The core is started before the first page is shown; Window_Closing stops it.
				core.start();
				DataContext = this;
				changeFrame(0);
				StateChanged += MainWindow_StateChanged;
				// This application-wide subscription is removed again in Window_Closing.
				Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			try
			{
				// Only security exceptions are shown and marked handled; any other exception is
				// left unhandled here.
				if (e.Exception is System.Security.SecurityException)
				{
					_ = MessageBox.Show(e.Exception.ToString());
					e.Handled = true;
				}
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// When no user is authenticated, the login dialog is pushed over the content at
				// once.
				if (Thread.CurrentPrincipal.Identity.IsAuthenticated == false)
				{
					new LoginDialogPage().Show();
				}

				// Toggling Topmost on and then off raises the window above others without leaving
				// it pinned on top.
				Topmost = false;
				Activate();
				Topmost = true;
				Topmost = false;
				Focus();

				SplashScreen.Finish();
			}
			catch
			{
				this.xLog();
				throw;
			}
		}
		private void MainWindow_StateChanged(object sender, EventArgs e)
		{
			try
			{
				UpdateWindowStateButtons();
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void UpdateWindowStateButtons()
		{
			try
			{
				// Minimized changes nothing; restoring the window raises StateChanged again and
				// sets the buttons.
				switch (WindowState)
				{
					case WindowState.Minimized:
						break;
					case WindowState.Maximized:
						MaximizeButton.Visibility = Visibility.Hidden;
						NormalizeButton.Visibility = Visibility.Visible;
						break;
					case WindowState.Normal:
						MaximizeButton.Visibility = Visibility.Visible;
						NormalizeButton.Visibility = Visibility.Hidden;
						break;
				}
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void MaximizeButton_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Maximized;

		private void NormalizeButton_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Normal;

		private void MenuItem_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				// Only the first checked item in this order is used. StatisticsMenuItem maps to
				// index 4 and ApplicationMenuItem to index 3, following the order of Pages. When
				// no item is checked, the frame keeps its content.
				if (GameMenuItem.IsChecked ?? false)
					changeFrame(0);
				else if (MazeMenuItem.IsChecked ?? false)
					changeFrame(1);
				else if (ScreensMenuItem.IsChecked ?? false)
					changeFrame(2);
				else if (StatisticsMenuItem.IsChecked ?? false)
					changeFrame(4);
				else if (ApplicationMenuItem.IsChecked ?? false)
					changeFrame(3);

			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		/// <summary>
		/// An index outside 0 to 4 throws from Pages; the exception is logged and rethrown.
		/// </summary>
		protected void changeFrame(int idx)
		{
			try
			{
				changeFrame(Pages[idx]);
			}
			catch
			{
				this.xLog();
				throw;
			}
		}
		protected void changeFrame(Page page)
		{
			try
			{
				if (MainFrame != null)
					MainFrame.Content = page;
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		public CustomDialogPage dialogPage
		{
			get => _dialogPage;

			private set
			{
				_dialogPage = value;
				// Both names are raised because isDialogShown is computed from dialogPage, so
				// bindings to either one refresh.
				this.NotifyPropertyChanged(PropertyChanged, nameof(dialogPage), nameof(isDialogShown));
			}
		}

		public bool isDialogShown => dialogPage != null;

		protected void pushDialog(CustomDialogPage page)
		{
			try
			{
				if (page == null)
					throw new ArgumentNullException();

				// The lock keeps stacking the old dialog and swapping in the new one together,
				// because CloseAsync calls popDialog from a pool thread.
				lock (stackOfPages)
				{
					if (dialogPage != null)
					{
						// The current dialog is stacked and its front signal reset, so a Close on
						// it waits until it is on top again.
						stackOfPages.Push(dialogPage);
						dialogPage.OnHidden();
					}

					dialogPage = page;
					dialogPage.OnFront();
				}
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		protected void popDialog()
		{

			try
			{
				lock (stackOfPages)
				{
					// Popping brings back the previous dialog and sets its front signal again,
					// which releases any Close waiting on it. With an empty stack no dialog
					// remains and isDialogShown becomes false.
					if (stackOfPages.Count > 0)
					{
						dialogPage = stackOfPages.Pop();
						dialogPage.OnFront();
					}
					else
					{
						dialogPage = null;
					}
				}
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		/// <summary>Occurs when a property value changes.</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private async void Logout_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				await User.LogoutAsync();
				new LoginDialogPage().Show();
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void ShowUsers_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// UsersPage is not in Pages, so each click builds a new instance. All menu items
				// are then unchecked because none of them is current.
				changeFrame(new UsersPage());
				GameMenuItem.IsChecked = false;
				MazeMenuItem.IsChecked = false;
				ScreensMenuItem.IsChecked = false;
				StatisticsMenuItem.IsChecked = false;
				ApplicationMenuItem.IsChecked = false;
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void CloseDialog_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The page is captured before popping because popDialog replaces dialogPage. Its
				// OnClosedOutside then sets its closed signal, which releases any ShowAndWait.
				var page = dialogPage;
				popDialog();
				page?.OnClosedOutside();
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void GenerateError_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// A test exception is created and passed to ShowError only when alpha updates are
				// enabled.
				if (SettingsPage.ApplicationUpdator.IsAlphaEnabled)
					new Exception("Test Exception").ShowError();

			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		/// <summary>
		/// Window geometry kept between sessions: it is loaded from the first settings row when
		/// constructed and written back by Save.
		/// </summary>
		class WindowPreferences
		{
			public double _windowTop;
			public double _windowLeft;

			/// <summary>
			/// Recorded at close whatever the state. The constructor uses it when the saved state
			/// is maximised, and a top of 0 marks that no geometry was saved.
			/// </summary>
			public double _windowTopMax;
			public double _windowLeftMax;

			public double _windowHeight;
			public double _windowWidth;

			public WindowState _windowState;

			private void Load()
			{
				try
				{
					// Reads the window settings of the first settings row. First throws when the
					// table is empty; that exception is logged and rethrown, so the window
					// constructor fails as well.
					var pref = DatabaseContext.BeginTransaction(db => db.Settings.First().WindowSettings, "Load");

					_windowTop = pref.Top;
					_windowLeft = pref.Left;

					_windowTopMax = pref.TopMax;
					_windowLeftMax = pref.LeftMax;

					_windowHeight = pref.Height;
					_windowWidth = pref.Width;
					_windowState = pref.State;
				}
				catch
				{
					this.xLog();
					throw;
				}
			}
			public void Save()
			{
				try
				{
					// A minimised state is never saved, so the stored geometry keeps its previous
					// values. Wait blocks until the asynchronous transaction finishes, so the
					// values are stored before closing continues.
					if (_windowState != WindowState.Minimized)
						DatabaseContext.BeginTransactionAsyc(db =>
					{

						var pref = db.Settings.First().WindowSettings;

						pref.Top = _windowTop;
						pref.Left = _windowLeft;
						pref.TopMax = _windowTopMax;
						pref.LeftMax = _windowLeftMax;
						pref.Height = _windowHeight;
						pref.Width = _windowWidth;
						pref.State = _windowState;
						db.SaveChanges();
					}).Wait();
				}
				catch
				{
					this.xLog();
					throw;
				}
			}
			/// <summary>
			/// Clamps the stored size to the virtual screen; for example, a height of 2000 on a
			/// virtual screen 1080 high becomes 1080.
			/// </summary>
			public void SizeToFit()
			{
				try
				{
					if (_windowHeight > SystemParameters.VirtualScreenHeight)
					{
						_windowHeight = SystemParameters.VirtualScreenHeight;
					}
					if (_windowWidth > SystemParameters.VirtualScreenWidth)
					{
						_windowWidth = SystemParameters.VirtualScreenWidth;
					}
				}
				catch
				{
					this.xLog();
					throw;
				}
			}
			public void MoveIntoView()
			{
				try
				{
					// Moves the window back when its centre lies past the bottom or right edge,
					// then clamps it to the top-left corner. With a screen 1080 high, a top of 900
					// and a height of 400, the centre at 1100 is off screen, so the top becomes
					// 680.
					if (_windowTop + (_windowHeight / 2) > SystemParameters.VirtualScreenHeight)
					{
						_windowTop = SystemParameters.VirtualScreenHeight - _windowHeight;
					}
					if (_windowLeft + (_windowWidth / 2) > SystemParameters.VirtualScreenWidth)
					{
						_windowLeft = SystemParameters.VirtualScreenWidth - _windowWidth;
					}
					if (_windowTop < 0)
					{
						_windowTop = 0;
					}
					if (_windowLeft < 0)
					{
						_windowLeft = 0;
					}
				}
				catch
				{
					this.xLog();
					throw;
				}
			}
			public WindowPreferences()
			{
				try
				{
					Load();
				}
				catch
				{
					this.xLog();
					throw;
				}
			}
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			var infoWindow = new InformationWindow() { Owner = this };
			if (infoWindow.ShowDialog() == false) //если закрытие отменено тупо выходим
			{
				e.Cancel = true;
				return;
			}


			try
			{
				
				// Shutdown runs in this order: stop the core, call closeAll on the settings page,
				// then disable the DHCP server on every adapter of the core.
				core.stop();

				settingsPage.closeAll();
				core.adapters.ToList().ForEach(a => {  a.IsDhcpServerEnabled = false; });

				// Size and normal position are recorded only in the normal state; in any other
				// state the values saved earlier are kept.
				if (WindowState == WindowState.Normal)
				{
					preferences._windowHeight = Height;
					preferences._windowWidth = Width;

					preferences._windowTop = Top;
					preferences._windowLeft = Left;
				}

				// Top and Left are recorded as the maximised position in every state, so a later
				// maximised start reopens at this spot.
				preferences._windowTopMax = Top;
				preferences._windowLeftMax = Left;
				preferences._windowState = WindowState;
				preferences.Save();
				Application.Current.DispatcherUnhandledException -= Current_DispatcherUnhandledException;

			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		/// <summary>
		/// Base for pages shown in the main window's dialog area. Each instance can be shown only
		/// once. Two manual-reset signals report when it is the top dialog and when it has been
		/// closed, so code on other threads can wait for either one.
		/// </summary>
		public class CustomDialogPage : Page
		{
			object showLocker = new object();

			public Visibility CloseButtonVisibility { get; set; }

			public bool WasShown { get; private set; }

			public bool IsClosed { get; private set; }

			public CustomDialogPage()
			{
				
			}

			/// <summary>
			/// Set while this dialog is the top of the stack; Close waits on it.
			/// </summary>
			EventWaitHandle IsOnFrontHandler = new EventWaitHandle(false, EventResetMode.ManualReset);
			EventWaitHandle IsClosedHandler = new EventWaitHandle(false, EventResetMode.ManualReset);

			internal void OnHidden()
			{
				try
				{
					IsOnFrontHandler.Reset();
				}
				catch
				{
					this.xLog();
					throw;
				}
			}
			internal void OnFront()
			{
				try
				{
					IsOnFrontHandler.Set();
				}
				catch
				{
					this.xLog();
					throw;
				}
			}

			public virtual void OnClose()
			{
				try
				{
					IsClosedHandler.Set();
					IsClosed = true;
				}
				catch
				{
					this.xLog();
					throw;
				}
			}

			public virtual void OnClosedOutside()
			{
				try
				{
					OnClose();
				}
				catch
				{
					this.xLog();
					throw;
				}
			}

			/// <summary>
			/// The lock makes a second Show throw, even one from another thread, instead of pushing
			/// the same page twice.
			/// </summary>
			public void Show()
			{
				try
				{
					lock (showLocker)
					{
						if (WasShown)
							throw new Exception("Can't be shown twice");

						WasShown = true;
					}

					mainWindow.pushDialog(this);
				}
				catch
				{
					this.xLog();
					throw;
				}
			}

			public void ShowAndWait()
			{
				try
				{
					Show();
					// Blocks the calling thread until OnClose sets the closed signal, whether
					// through Close or the window's close button.
					IsClosedHandler.WaitOne();
				}
				catch
				{
					this.xLog();
					throw;
				}
			}

			public Task ShowAndWaitAsync()
			{
				try
				{
					Show();
					// The wait runs on a pool thread, so the returned task completes when the
					// dialog closes and the caller is not blocked.
					return Task.Run(() => IsClosedHandler.WaitOne());
				}
				catch
				{
					this.xLog();
					throw;
				}
			}

			void closeDialog()
			{
				try
				{
					// Pops whatever dialog is on top without checking which one it is; Close and
					// CloseAsync wait for the front signal first so that this dialog is the one on
					// top.
					mainWindow.popDialog();
					OnClose();
				}
				catch
				{
					this.xLog();
					throw;
				}
			}
			public void Close()
			{
				try
				{
					IsOnFrontHandler.WaitOne();
					closeDialog();
				}
				catch
				{
					this.xLog();
					throw;
				}
			}
			public Task CloseAsync()
			{
				try
				{
					// closeDialog runs in a continuation on a pool thread once the front signal is
					// set.
					return Task.Run(() => IsOnFrontHandler.WaitOne()).ContinueWith(t => closeDialog());
				}
				catch
				{
					this.xLog();
					throw;
				}
			}

		}


	}
}
