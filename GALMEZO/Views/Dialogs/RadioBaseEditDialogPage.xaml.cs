/*
 * Lets the user edit a radio base's name, power and channel. The constructor copies those three
 * values into the page's own properties, and the view binds to the page itself. Save writes them
 * back onto the Base object and into its database row, then closes. Close leaves the Base
 * untouched, because the edits live only in the page properties.
 */
using System;
using System.Linq;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using GALMEZO.Views.Pages;
using System.Windows;
using System.Windows.Controls;
using GALMEZO.Core;
using GALMEZO.Database;

namespace GALMEZO.Views.Dialogs
{
    public partial class RadioBaseEditDialogPage : CustomDialogPage
    {
        public string title { get; protected set; }
        public Base radioBase { get; protected set; }

        public string name { get; set; }

        public Base.Power power { get; set; }

        public Base.Chanel chanel { get; set; }

        /// <summary>
        /// These arrays hold the item lists for the power and channel pickers, and each one is
        /// rebuilt on every read.
        /// </summary>
        public Array powers => Enum.GetValues(typeof(Base.Power));
        public Array chanels => Enum.GetValues(typeof(Base.Chanel));

        public RadioBaseEditDialogPage(string title, Base radioBase)
        {
            InitializeComponent();

            this.title = title;
            this.radioBase = radioBase;


            // These are working copies, and the Base itself is not changed until Save.
            this.name = radioBase.name;
            this.power = radioBase.power;
            this.chanel = radioBase.chanel;
            DataContext = this;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // The shared Base object is updated first, and the transaction below then copies its
            // values from that object, not from the page properties.
            this.radioBase.name = this.name;
            this.radioBase.power = this.power;
            this.radioBase.chanel = this.chanel;
            await DatabaseContext.BeginTransactionAndSaveAsync((db) =>
            {
                // Rows are matched by the serial in BitConverter text form, which is uppercase hex
                // pairs joined by hyphens; for example, bytes 0x0A,0x1B become "0A-1B". First
                // needs at least one matching row.
                var serialNumber = BitConverter.ToString(radioBase.serialNumber);
                var radioBaseData = db.Radiobases.First(r => r.SerialNumber == serialNumber);
                radioBaseData.Chanel = this.radioBase.chanel;
                radioBaseData.Power = this.radioBase.power;
                radioBaseData.Name = this.radioBase.name;
            });

            await CloseAsync();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
