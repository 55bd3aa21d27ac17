// Does MediaPortal's part for the UltraX plug-in: starts it, presses each hex code of the command
// line on the remote's stand-in, hands the message to the plug-in and prints what came of it.
using System;
using System.Globalization;
using System.Windows.Forms;
using MediaPortal.GUI.Library;
using MediaPortal.InputDevices;
using Stubs;
using Action = MediaPortal.GUI.Library.Action;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            UltraXMediaRemotePlugin plugin = new UltraXMediaRemotePlugin();
            Console.WriteLine(plugin.PluginName() + ": " + plugin.Description() + " (" + plugin.Author() + ")");

            string result = null;
            // Set this before Start: the messages that Press builds go to the window registered
            // for the remote, which the tests show is this handle.
            GUIGraphicsContext.ActiveForm = new IntPtr(1); // MediaPortal's window
            GUIGraphicsContext.ActionReceived += delegate(Action action) { result = "action " + action.Type; };
            plugin.Start();

            foreach (string arg in args)
            {
                uint code;
                // HexNumber takes no "0x" prefix, so "204" parses to 0x204 but "0x204" is reported
                // as not a hex code. Output adds the prefix back.
                if (!uint.TryParse(arg, NumberStyles.HexNumber, null, out code))
                {
                    Console.WriteLine(arg + ": not a hex code");
                    continue;
                }
                // Cleared for each code so that an action from the previous code is not reported
                // again.
                result = null;
                // Value throws InvalidOperationException when Press gives null, that is, when no
                // window has registered the remote.
                Message msg = UltraXRemote.Press(code).Value;
                bool handled = plugin.WndProc(ref msg);
                // A handled button that sent no action switched the window.
                result = result ?? "window " + (GUIWindow.Window) GUIWindowManager.ActiveWindow;
                Console.WriteLine("0x" + arg + ": " + (handled ? "handled, " + result : "passed on"));
            }
            plugin.Stop();
        }
    }
}
