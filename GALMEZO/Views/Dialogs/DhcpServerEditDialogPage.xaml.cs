/*
 * Edits one network adapter's DHCP addresses. The static IP, mask and range are copied into byte
 * arrays bound to the page. On Save they become IPAddress values again, are applied to the adapter
 * and stored in that adapter's DhcpSetting row, and the DHCP server is marked disabled in both
 * places.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core;
using System.Net;
using GALMEZO.Database;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для DhcpServerEditDialogPage.xaml
    /// </summary>
    public partial class DhcpServerEditDialogPage : CustomDialogPage
    {
        public string title { get; protected set; }
        public NetAdapter Adapter { get; protected set; }
        public byte[] StaticIp { get; protected set; }
        public byte[] SubnetMask { get; protected set; }
        public byte[] StartAddress { get; protected set; }
        public byte[] EndAddress { get; protected set; }

        public DhcpServerEditDialogPage(NetAdapter adapter)
        {
            InitializeComponent();
            Adapter = adapter;
            title = Adapter.Name;
            // GetAddressBytes returns new arrays, so edits in the page do not touch the adapter
            // until Save.
            StaticIp = adapter.StaticIP.GetAddressBytes();
            SubnetMask = adapter.SubnetMask.GetAddressBytes();
            StartAddress = adapter.StartAddress.GetAddressBytes();
            EndAddress = adapter.EndAddress.GetAddressBytes();

            this.DataContext = this;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // IPAddress accepts only 4- or 16-byte arrays; any other length throws here, before
            // the database step runs.
            Adapter.StaticIP = new IPAddress(StaticIp);
            Adapter.SubnetMask = new IPAddress(SubnetMask);
            Adapter.StartAddress = new IPAddress(StartAddress);
            Adapter.EndAddress = new IPAddress(EndAddress);
            Adapter.IsDhcpServerEnabled = false;

            await DatabaseContext.BeginTransactionAndSaveAsync((db) =>
            {
                // Finds the stored row for this adapter by SettingID, or adds a disabled one if
                // none exists, then copies the adapter's addresses into it.
                var dst = db.DhcpSettings.FirstOrDefault((s) => s.NetworkCardId.Equals(Adapter.SettingID));
                if (dst == null)
                {
                    dst = new DhcpSetting { NetworkCardId = Adapter.SettingID, IsEnabled = false };
                    db.DhcpSettings.Add(dst);
                }
                dst.StaticIP = Adapter.StaticIP;
                dst.SubnetMask = Adapter.SubnetMask;
                dst.StartAddress = Adapter.StartAddress;
                dst.EndAddress = Adapter.EndAddress;
                dst.IsEnabled = false;
            });
           

            await CloseAsync();
        }

        private async void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching the adapter or the database.
            await CloseAsync();
        }
    }
}
