using System;
using MediaPortal.GUI.Library;
using MediaPortal.InputDevices;
using Xunit;

namespace UltraXMediaRemote.Tests
{
    public class UltraXMediaRemotePluginTests
    {
        [Fact]
        public void AnnouncesItselfToMediaPortal()
        {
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
    }
}
