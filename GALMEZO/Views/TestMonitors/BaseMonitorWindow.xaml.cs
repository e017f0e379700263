/*
 * Binds the XAML view to the Base object passed to the constructor, which also stays available
 * through radioBase.
 */
using GALMEZO.Core;
using System.Windows.Controls;

namespace GALMEZO.Views.TestMonitors
{
	/// <summary>
	/// Interaction logic for BaseMonitorWindow.xaml
	/// </summary>
	public partial class BaseMonitorWindow
	{
		public Base radioBase
		{
			get; protected set;
		}
		public BaseMonitorWindow(Base radioBase)
		{
			InitializeComponent();
			
			this.radioBase = radioBase;
			DataContext = this.radioBase;
		}
	}
}
