// Stand-in for the MediaPortal API that the UltraX Media Remote plug-in calls. MediaPortal is the
// host program and can't be had here: these are only the members the plug-in uses, so that it builds
// and runs, and so that a host (the example, the tests) can see what the plug-in hands to MediaPortal.
using System;
using System.Windows.Forms;

namespace MediaPortal.GUI.Library
{
    public interface IPlugin
    {
        void Start();
        void Stop();
    }

    public interface IPluginReceiver : IPlugin
    {
        bool WndProc(ref Message msg);
    }

    public interface ISetupForm
    {
        string PluginName();
        string Description();
        string Author();
        void ShowPlugin();
        bool CanEnable();
        bool DefaultEnabled();
        bool HasSetup();
        bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus,
                     out string strPictureImage);
        int GetWindowId();
    }

    public static class Log
    {
        public static void Debug(string line)
        {
            Console.WriteLine("[Debug] " + line);
        }

        public static void Info(string line)
        {
            Console.WriteLine("[Info] " + line);
        }
    }

    public class Action
    {
        public enum ActionType
        {
            ACTION_TOGGLE_WATCH_TV,
            ACTION_CONTEXT_MENU,
            ACTION_PAUSE,
            ACTION_NEXT_ITEM,
            ACTION_PREV_ITEM,
            ACTION_MUSIC_PLAY,
            ACTION_RECORD
        }

        /// <summary>
        /// This stub drops value1 and value2, unlike MediaPortal's Action, which keeps them.
        /// </summary>
        public Action(ActionType type, float value1, float value2)
        {
            Type = type;
        }

        public ActionType Type { get; private set; }
    }

    public delegate void ActionHandler(Action action);

    public static class GUIGraphicsContext
    {
        // The handle of the host's window.
        public static IntPtr ActiveForm { get; set; }

        public static event ActionHandler ActionReceived;

        public static void OnAction(Action action)
        {
            ActionHandler handler = ActionReceived;
            if (handler != null)
            {
                handler(action);
            }
        }
    }

    public class GUIWindow
    {
        public enum Window
        {
            WINDOW_TV,
            WINDOW_DVD,
            WINDOW_PICTURES,
            WINDOW_RADIO,
            WINDOW_MUSIC,
            WINDOW_TELETEXT
        }
    }

    public static class GUIWindowManager
    {
        public static int ActiveWindow { get; private set; }

        /// <summary>
        /// This stub only records the id, while MediaPortal's ActivateWindow also loads and shows
        /// the window.
        /// </summary>
        public static void ActivateWindow(int windowId)
        {
            ActiveWindow = windowId;
        }
    }
}

// The plug-in imports these namespaces and uses nothing from them.
namespace MediaPortal.Configuration
{
    public static class ConfigurationStandIn
    {
    }
}

namespace MediaPortal.Player
{
    public static class PlayerStandIn
    {
    }
}

namespace MediaPortal.Profile
{
    public static class ProfileStandIn
    {
    }
}
