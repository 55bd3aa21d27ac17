/*
 * Exercises the plug-in the way the host would: each test gets a fresh plug-in, hooks the static
 * action event, sets the host window handle to 7, then feeds the plug-in WM_INPUT messages built
 * by UltraXRemote.Press. Tests check window switches in GUIWindowManager, actions caught by
 * OnAction, and what the plug-in declines or logs. Start must run before any Press, since Press
 * returns null when no window registered the remote and .Value then throws.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MediaPortal.GUI.Library;
using MediaPortal.InputDevices;
using Stubs;
using Xunit;
using Action = MediaPortal.GUI.Library.Action;

namespace UltraXMediaRemote.Tests
{
    public class UltraXMediaRemotePluginTests : IDisposable
    {
        private readonly UltraXMediaRemotePlugin plugin = new UltraXMediaRemotePlugin();
        /// <summary>
        /// Stays null until the plug-in raises an action, so asserting null shows a button sent
        /// none.
        /// </summary>
        private Action received;

        public UltraXMediaRemotePluginTests()
        {
            // The event is static and outlives this instance, so Dispose must unhook it or
            // handlers from earlier tests keep firing.
            GUIGraphicsContext.ActionReceived += OnAction;
            // The first button test expects each pressed message to be addressed to this handle.
            GUIGraphicsContext.ActiveForm = new IntPtr(7);
        }

        public void Dispose()
        {
            GUIGraphicsContext.ActionReceived -= OnAction;
        }

        private void OnAction(Action action)
        {
            received = action;
        }

        [Fact]
        public void AnnouncesItselfToMediaPortal()
        {
            // Built through the parameterless constructor, as a host loading plug-ins would.
            ISetupForm setup = (ISetupForm) Activator.CreateInstance(typeof(UltraXMediaRemotePlugin));
            string text, image, imageFocus, picture;

            Assert.True(setup is IPluginReceiver);
            Assert.Equal("UltraX Media Remote Plugin", setup.PluginName());
            Assert.Equal("Plugin for controlling MediaPortal using the Logitech UltraX Media Remote", setup.Description());
            Assert.Equal("Jan Example - http://plugin-author.example/", setup.Author());
            Assert.False(setup.HasSetup());
            Assert.True(setup.DefaultEnabled());
            Assert.True(setup.CanEnable());
            Assert.Equal(4444, setup.GetWindowId());
            Assert.False(setup.GetHome(out text, out image, out imageFocus, out picture));
            Assert.Equal(new[] { "", "", "", "" }, new[] { text, image, imageFocus, picture });
        }

        [Fact]
        public void StartRegistersTheRemoteAndItsButtonsBecomeMediaPortalCommands()
        {
            // Starting in the music window makes the switch to TV an observable change.
            GUIWindowManager.ActivateWindow((int) GUIWindow.Window.WINDOW_MUSIC);
            plugin.Start();

            Message tv = UltraXRemote.Press(0x0204).Value;
            Assert.Equal(new IntPtr(7), tv.HWnd);
            Assert.True(plugin.WndProc(ref tv));
            Assert.Equal((int) GUIWindow.Window.WINDOW_TV, GUIWindowManager.ActiveWindow);
            Assert.Null(received);
            foreach (var button in new[] { Tuple.Create(0x01004u, GUIWindow.Window.WINDOW_MUSIC),
                Tuple.Create(0x0804u, GUIWindow.Window.WINDOW_PICTURES), Tuple.Create(0x02004u, GUIWindow.Window.WINDOW_RADIO) })
            {
                Message press = UltraXRemote.Press(button.Item1).Value;
                Assert.True(plugin.WndProc(ref press));
                Assert.Equal((int) button.Item2, GUIWindowManager.ActiveWindow);
            }

            // Codes in the high bytes raise actions instead of switching windows; received holds
            // only the latest.
            Message pause = UltraXRemote.Press(0x02000004).Value;
            Assert.True(plugin.WndProc(ref pause));
            Assert.Equal(Action.ActionType.ACTION_PAUSE, received.Type);
            Message watchTv = UltraXRemote.Press(0x01000004).Value;
            Assert.True(plugin.WndProc(ref watchTv));
            Assert.Equal(Action.ActionType.ACTION_TOGGLE_WATCH_TV, received.Type);
            plugin.Stop();
        }

        [Fact]
        public void PassesOnWhatItDoesNotHandle()
        {
            plugin.Start();
            // Log writes to the console, so output is captured here and restored in finally for
            // later tests.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // A known code the plug-in declines is passed on without logging, whereas an
                // unrecognised code is logged as hex in brackets.
                Message next = UltraXRemote.Press(0x0404).Value;
                Assert.False(plugin.WndProc(ref next));
                Assert.Empty(log.ToString());
                Message unknown = UltraXRemote.Press(0x1234).Value;
                Assert.False(plugin.WndProc(ref unknown));
                Assert.Contains("[0x1234]", log.ToString());
                Message keyboard = UltraXRemote.Press(0x0204, UltraXRemote.RIM_TYPEKEYBOARD).Value;
                Assert.False(plugin.WndProc(ref keyboard));
                Assert.Contains("Unhandled dwType:1", log.ToString());
                // 0x0100 is WM_KEYDOWN, not WM_INPUT, so it is passed on untouched.
                Message other = Message.Create(new IntPtr(7), 0x0100, IntPtr.Zero, IntPtr.Zero);
                Assert.False(plugin.WndProc(ref other));
                Assert.Null(received);
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
