/*
 * Turns raw HID input from one remote control into MediaPortal actions and window changes. Start
 * registers a single raw input device with Windows, with the active MediaPortal form as the target
 * window. After that, WndProc passes each 0xFF (WM_INPUT) message to HandleHardwareInputMessage.
 * That method copies the raw input record out of unmanaged memory and matches a 32-bit code from
 * it against known buttons. It returns true only when the plugin acted on the button.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using MediaPortal.Configuration;
using MediaPortal.GUI.Library;
using MediaPortal.Player;
using MediaPortal.Profile;
using Action = MediaPortal.GUI.Library.Action;


namespace MediaPortal.InputDevices
{
    /// <summary>
    /// Implements both the plugin-receiver and setup-form contracts; it keeps no instance fields,
    /// so each call works only from its arguments and the shared GUI context.
    /// </summary>
    public class UltraXMediaRemotePlugin : IPluginReceiver, ISetupForm

    {
        protected const string LOG_PREFIX = "UltraXMediaRemotePlugin: ";

        // WM_INPUT      
        [StructLayout(LayoutKind.Sequential)]
        public struct RAWINPUTDEVICE
        {
            public ushort usUsagePage;
            public ushort usUsage;
            public UInt32 dwFlags;
            public IntPtr hwndTarget;
        }

        [DllImport("User32.dll")]
        static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] pRawInputDevice, UInt32 uiNumDevices, UInt32 cbSize);

        [StructLayout(LayoutKind.Sequential)]
        internal struct RAWINPUTDEVICELIST
        {
            public IntPtr hDevice;
            [MarshalAs(UnmanagedType.U4)]
            public int dwType;
        }

        /// <summary>
        /// The explicit offsets let ulButtons and buttonsStr share bytes 4 to 7, so the button
        /// flags and data can be read either as one 32-bit value or as two 16-bit halves.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct RAWMOUSE
        {
            [FieldOffset(0), MarshalAs(UnmanagedType.U2)]
            public UInt16 usFlags;
            [FieldOffset(4), MarshalAs(UnmanagedType.U4)]
            public UInt32 ulButtons;
            [FieldOffset(4)]
            public BUTTONSSTR buttonsStr;
            [FieldOffset(8), MarshalAs(UnmanagedType.U4)]
            public UInt32 ulRawButtons;
            [FieldOffset(12)]
            public Int32 lLastX;
            [FieldOffset(16)]
            public Int32 lLastY;
            [FieldOffset(20), MarshalAs(UnmanagedType.U4)]
            public UInt32 ulExtraInformation;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct RAWKEYBOARD
        {
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 MakeCode;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 Flags;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 Reserved;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 VKey;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 Message;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 ExtraInformation;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct RAWHID
        {
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dwSizHid;
            [MarshalAs(UnmanagedType.U4)]
            public Int32 dwCount;
        }

        internal struct BUTTONSSTR
        {
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 usButtonFlags;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 usButtonData;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct RAWINPUTHEADER
        {
            [MarshalAs(UnmanagedType.U4)]
            public int dwType;
            [MarshalAs(UnmanagedType.U4)]
            public int dwSize;
            public IntPtr hDevice;
            [MarshalAs(UnmanagedType.U4)]
            public int wParam;
        }

        /// <summary>
        /// Mouse, keyboard and hid all start at offset 16, right after the header, so each is a
        /// different view of the same bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct RAWINPUT
        {
            [FieldOffset(0)]
            public RAWINPUTHEADER header;
            [FieldOffset(16)]
            public RAWMOUSE mouse;
            [FieldOffset(16)]
            public RAWKEYBOARD keyboard;
            [FieldOffset(16)]
            public RAWHID hid;
        }

        /// <summary>
        /// These values are compared with RAWINPUTHEADER.dwType; only RIM_TYPEHID leads to button
        /// handling.
        /// </summary>
        private const int RIM_TYPEMOUSE = 0;
        private const int RIM_TYPEKEYBOARD = 1;
        private const int RIM_TYPEHID = 2;

        /// <summary>
        /// Tells GetRawInputData to return the full input record, header plus device data, not the
        /// header alone.
        /// </summary>
        private const int RID_INPUT = 0x10000003;

        [DllImport("User32.dll")]
        private static extern UInt32 GetRawInputData(IntPtr hRawInput, UInt32 uiCommand, IntPtr pData, ref UInt32 pcbSize,
                                                     UInt32 cbSizeHeader);

        #region IPluginReceiver interface

        /// <summary>
        /// Returns a fixed window id, since the plugin has no window of its own.
        /// </summary>
        public int GetWindowId()
        {
            // MediaPortal Extension Plugin (http://www.team-mediaportal.com MP Forum) window pool
            return 4444;
        }

        public string PluginName()
        {
            return "UltraX Media Remote Plugin";
        }

        public string Description()
        {
            return "Plugin for controlling MediaPortal using the Logitech UltraX Media Remote";
        }

        public string Author()
        {
            return "Jan Example - http://plugin-author.example/";
        }

        public bool HasSetup()
        {
            return false;
        }

        public void ShowPlugin()
        {
        }

        /// <summary>
        /// Out parameters must be assigned before returning, so each is set to empty; returning
        /// false means no home-screen button is offered.
        /// </summary>
        public bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus,
                            out string strPictureImage)
        {
            strButtonText = String.Empty;
            strButtonImage = String.Empty;
            strButtonImageFocus = String.Empty;
            strPictureImage = String.Empty;
            return false;
        }

        public bool DefaultEnabled()
        {
            //MP 1.0 RC1 to 1.0 RC2 type limitation - you cannot enable support for this plugin from the configuration menu, but it is enabled by default.
            return true;
        }

        public bool CanEnable()
        {
            return true;
        }

        #endregion

        #region Handle WM_INPUTs

        /// <summary>
        /// Must run while GUIGraphicsContext.ActiveForm is set, because that form becomes the
        /// window that receives the WM_INPUT messages for this device.
        /// </summary>
        public void Start()
        {
            Log.Debug("UltraXMediaRemotePlugin:  Start()");
            RAWINPUTDEVICE[] rid = new RAWINPUTDEVICE[1];
            // This usage page and usage pair picks which HID device's input is delivered; dwFlags
            // 0 means input arrives only while the target window has focus.
            rid[0].usUsagePage = 0xffbc;
            rid[0].usUsage = 0x88;
            rid[0].dwFlags = 0;
            rid[0].hwndTarget = GUIGraphicsContext.ActiveForm;

            // The cbSize argument is the size of one element, not of the whole array; a failed
            // registration throws, so the plugin does not start without input.
            if (RegisterRawInputDevices(rid, (uint) rid.Length, (uint) Marshal.SizeOf(rid[0])) == false)
            {
                throw new ApplicationException("Failed to register raw input device.");
            }
            else
            {
                Log.Debug(LOG_PREFIX + "UltraX Media Remote is registered and up and running.");
            }
        }

        /// <summary>
        /// Only writes a debug log entry; it makes no call that undoes the registration done in
        /// Start.
        /// </summary>
        public void Stop()
        {
            Log.Debug("UltraXMediaRemotePlugin:  Stop()");
        }

        /// <summary>
        /// Reads one raw input record named by the message's LParam. It returns true when a button
        /// was mapped to an action or window, and false for unmapped, ignored or non-HID input or a
        /// failed read.
        /// </summary>
        private bool HandleHardwareInputMessage(ref Message m)
        {
            UInt32 dwSize = 0;

            // The first call passes a null buffer, so Windows only writes the needed byte count
            // into dwSize and no data is copied.
            GetRawInputData(m.LParam, RID_INPUT, IntPtr.Zero ,ref dwSize, (UInt32) Marshal.SizeOf(typeof(RAWINPUTHEADER)));
            IntPtr pBuffer = Marshal.AllocHGlobal((Int32) dwSize);
            // Check that buffer points to something, and copy raw input into our buffer otherwise return.
            if (GetRawInputData(m.LParam, RID_INPUT, pBuffer, ref dwSize,(UInt32) Marshal.SizeOf(typeof(RAWINPUTHEADER))) != dwSize )
            {
                Marshal.FreeHGlobal(pBuffer);
                return false;
            }
            // PtrToStructure copies the bytes into a managed struct, which is why the unmanaged
            // buffer can be freed right after.
            RAWINPUT raw = (RAWINPUT) Marshal.PtrToStructure(pBuffer, typeof(RAWINPUT));
            Marshal.FreeHGlobal(pBuffer);
            if (raw.header.dwType == RIM_TYPEHID)
            {
                // Although the record is HID, the code is read through the keyboard view:
                // keyboard.Message sits at offset 24, which is the first four bytes after RAWHID's
                // dwSizHid and dwCount, the start of the HID report.
                switch (raw.keyboard.Message)
                {
                    // MV Button
                    case 0x01000004:
                        GUIGraphicsContext.OnAction(new Action(Action.ActionType.ACTION_TOGGLE_WATCH_TV, 0, 0));
                        return true;

                    // Preview Button 
                    case 0x00104:
                        GUIGraphicsContext.OnAction(new Action(Action.ActionType.ACTION_CONTEXT_MENU, 0, 0));
                        return true;

                    // Pause Button
                    case 0x02000004:
                        GUIGraphicsContext.OnAction(new Action(Action.ActionType.ACTION_PAUSE, 0, 0));
                        return true;

                    // TV Button
                    case 0x0204:
                        GUIWindowManager.ActivateWindow((int) GUIWindow.Window.WINDOW_TV);
                        return true;

                    // Movies Button
                    case 0x00008004:
                        GUIWindowManager.ActivateWindow((int) GUIWindow.Window.WINDOW_DVD);
                        return true;

                    // Music Button
                    case 0x01004:
                        GUIWindowManager.ActivateWindow((int) GUIWindow.Window.WINDOW_MUSIC);
                        return true;

                    // Radio Button
                    case 0x02004:
                        GUIWindowManager.ActivateWindow((int) GUIWindow.Window.WINDOW_RADIO);
                        return true;

                    // Pictures Button
                    case 0x0804:
                        GUIWindowManager.ActivateWindow((int) GUIWindow.Window.WINDOW_PICTURES);
                        return true;

                    // Skip Button
                    case 0x040004:
                        GUIGraphicsContext.OnAction(new Action(Action.ActionType.ACTION_NEXT_ITEM, 0, 0));
                        return true;

                    // Previous Button
                    case 0x00010004:
                        return false;

                    // Rewind Button
                    case 0x00020004:
                        GUIGraphicsContext.OnAction(new Action(Action.ActionType.ACTION_PREV_ITEM, 0, 0));
                        return true;

                    // Play Button
                    case 0x00080004:
                        GUIGraphicsContext.OnAction(new Action(Action.ActionType.ACTION_MUSIC_PLAY, 0, 0));
                        return true;
                    // Stop Button
                    case 0x00100004:
                        return false;

                    // Forward Button
                    case 0x00800004:
                        return false;

                    // Next Button
                    case 0x0404:
                        return false;

                    // Record Button
                    case 0x00400004:
                        GUIGraphicsContext.OnAction(new Action(Action.ActionType.ACTION_RECORD, 0, 0));
                        return true;

                    // Favorites Button
                    case 0x00200004:
                        GUIWindowManager.ActivateWindow((int)GUIWindow.Window.WINDOW_TELETEXT);
                        return true;
                    // VolUp Button
                    case 0x04:
                        return false ;

                    // Codes that match no case are logged in both hex and decimal so that new
                    // buttons can be identified from the log.
                    default:
                        Log.Info(LOG_PREFIX + "Uknown key [0x" + raw.keyboard.Message.ToString("X") + "]:[" + raw.keyboard.Message + "] pressed.");
                        return false;
                }
            }
            else
            {
                Log.Info(LOG_PREFIX + "Unhandled dwType:" + raw.header.dwType);
                return false;
            }
        }

        /// <summary>
        /// Sends only message 0xFF (WM_INPUT) to the raw input handler; any other message returns
        /// false at once so it passes through untouched.
        /// </summary>
        public bool WndProc(ref Message msg)
        {
            switch (msg.Msg)
            {
                case 0xFF:
                    return HandleHardwareInputMessage(ref msg);
                default:
                    return false;
            }
        }

        #endregion
    }
}
