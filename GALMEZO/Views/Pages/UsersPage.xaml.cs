/*
 * Shows the users not flagged as deleted and keeps the list in step with additions and removals
 * while the page is loaded. The page subscribes to the static Users events in its constructor and
 * unsubscribes on unload. Each event passes the user as sender to the Model, which updates the
 * collection and the selected user.
 */
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Commands;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Policy;
using System.Threading;
using System.Windows.Controls;
using GALMEZO.Database;
using System.Windows;
using System.Data.SqlClient;

namespace GALMEZO.Views.Pages
{
	/// <summary>
	/// Interaction logic for UsersPage.xaml
	/// </summary>
	public partial class UsersPage
	{
		/// <summary>
		/// Hides the base DataContext with a typed view of the Model set in the constructor.
		/// </summary>
		public Model DataContext { get => base.DataContext as Model; protected set => base.DataContext = value; }
		public UsersPage()
		{
			try
			{
				InitializeComponent();
				DataContext = new Model();

				Users.AddedEvent += Users_AddedEvent;
				Users.RemovedEvent += Users_RemovedEvent;
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void Users_AddedEvent(object sender, EventArgs e)
		{
			try
			{
				DataContext.AddUser(sender as User);
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void Users_RemovedEvent(object sender, EventArgs e)
		{
			try
			{
				DataContext.RemoveUser(sender as User);
			}
			catch
			{
				this.xLog();
				throw;
			}
		}

		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			try
			{

				Users.AddedEvent -= Users_AddedEvent;
				Users.RemovedEvent -= Users_RemovedEvent;
			}
			catch
			{
				this.xLog();
				throw;
			}
		}
		public class Model: INotifyPropertyChanged
		{
			public ObservableCollection<User> Users { get; private set; }

			public GalmezoPrincipal Principal => Thread.CurrentPrincipal as GalmezoPrincipal;

			private User _selectedUser;
			public User SelectedUser
			{
				get => _selectedUser;
				set
				{
					_selectedUser = value;
					this.NotifyPropertyChanged(PropertyChanged, nameof(SelectedUser));
				}
			}

			public Model()
			{
				try
				{
					Users = new ObservableCollection<User>();

					// Loads every user not flagged as deleted in one transaction and selects the
					// first one, or none when the list is empty.
					Users.xAddRange(DatabaseContext.BeginTransaction(db => db.Users.Where(u => !u.IsDeleted).ToArray(), ".ctor"));
					SelectedUser = Users.FirstOrDefault();
				}
				catch
				{
					this.xLog();
					throw;
				}
			}

			public event PropertyChangedEventHandler PropertyChanged;

			public void AddUser(User added)
			{
				try
				{
					Users.Add(added);
					// A newly added user becomes the selection.
					SelectedUser = added;
				}
				catch
				{
					this.xLog();
					throw;
				}
			}

			public void RemoveUser(User removed)
			{
				try
				{
					var idx = Users.IndexOf(removed);
					Users.Remove(removed);

					// A new selection is chosen only when SelectedUser is null after the removal.
					// The same position is kept, or the one before it if the last item was
					// removed: removing index 2 of three users selects index 1. A user not in the
					// list gives index -1 and therefore no selection.
					if (SelectedUser == null)
					{
						if (idx >= Users.Count)
							idx--;
						SelectedUser = Users.ElementAtOrDefault(idx);
					}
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
