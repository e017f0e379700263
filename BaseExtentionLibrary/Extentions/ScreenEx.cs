/*
 * Reads the monitor description for a Windows Forms screen through the Win32 EnumDisplayDevices
 * call: passing the screen's adapter name with index 0 asks for the first monitor attached to that
 * adapter, whose DeviceString is returned.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BaseExtentionLibrary.Extentions
{
    public static class ScreenEx
    {
        /// <summary>
        /// The layout must match the Unicode Win32 DISPLAY_DEVICE structure, with fixed inline
        /// character buffers of 32 and 128.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        /// <summary>
        /// Name of the monitor attached to the screen (as Windows shows it), or null
        /// </summary>
        public static string DeviceFriendlyName(this Screen screen)
        {
            var device = new DISPLAY_DEVICE();
            // The API rejects the call unless cb holds the structure size.
            device.cb = Marshal.SizeOf(device);
            return EnumDisplayDevices(screen.DeviceName, 0, ref device, 0) ? device.DeviceString : null;
        }
    }
}
