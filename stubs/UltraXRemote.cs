// Stand-in for the Logitech UltraX Media Remote, a device that can't be had here. Pressing a button
// lays out the raw input block that 32-bit Windows delivers to MediaPortal, and gives the WM_INPUT
// message for the window that registered the remote's HID collection, as Windows would send it.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Stubs
{
    public static class UltraXRemote
    {
        public const int WM_INPUT = 0xFF;
        public const int RIM_TYPEKEYBOARD = 1;
        public const int RIM_TYPEHID = 2;
        private const int BlockSize = 28;

        private static IntPtr block = IntPtr.Zero;

        [DllImport("User32.dll")]
        private static extern bool GetRegisteredRawInputTarget(ushort usUsagePage, ushort usUsage, out IntPtr hwndTarget);

        // The WM_INPUT message for a button's code, or null when no window registered the remote.
        public static Message? Press(uint code, int dwType = RIM_TYPEHID)
        {
            IntPtr hwnd;
            if (!GetRegisteredRawInputTarget(0xffbc, 0x88, out hwnd))
            {
                return null;
            }
            // The block of the last press is done with once the next is made.
            Marshal.FreeHGlobal(block);
            block = Marshal.AllocHGlobal(BlockSize);
            Marshal.WriteInt32(block, 0, dwType);
            Marshal.WriteInt32(block, 4, BlockSize);
            // Windows puts the device's handle here, but this stub always leaves it zero.
            Marshal.WriteInt32(block, 8, 0);  // hDevice
            Marshal.WriteInt32(block, 12, 0); // wParam
            Marshal.WriteInt32(block, 16, 4); // dwSizeHid
            Marshal.WriteInt32(block, 20, 1); // dwCount
            Marshal.WriteInt32(block, 24, unchecked((int) code));
            return Message.Create(hwnd, WM_INPUT, IntPtr.Zero, block);
        }
    }
}
