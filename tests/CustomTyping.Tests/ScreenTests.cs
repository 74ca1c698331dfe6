/*
 * Exercises NormalScreen and ResultScreen directly from the app folder's screen files, without
 * starting the manager.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CustomTyping.Tests {
    public class ScreenTests {
        static Hashtable Background() {
            Hashtable config = new Hashtable();
            // Points at the app folder's real background image so that ReadSetupFile succeeds.
            config["backgroundimage"] = Path.Combine(StartedManager.AppFolder, "image", "background.png");
            return config;
        }

        [Fact]
        public void MenuSelectionMovesWrapsAndTransits() {
            NormalScreen menu = new NormalScreen(640, 480);
            Assert.True(menu.ReadSetupFile(Path.Combine(StartedManager.AppFolder, "screen", "menu.xml"), Background()));
            Assert.Equal(0, menu.SelectIndex);
            menu.InputKey(Keys.Down);
            Assert.Equal(1, menu.SelectIndex);
            // Two Ups from 1 go to 0 and then wrap to 2, the top of menu.xml's range; the next
            // Down wraps from 2 back to 0.
            menu.InputKey(Keys.Up);
            menu.InputKey(Keys.Up);
            Assert.Equal(2, menu.SelectIndex);
            menu.InputKey(Keys.Down);
            Assert.Equal(0, menu.SelectIndex);
            Assert.False(menu.TransitionFlag);
            menu.InputKey(Keys.Return);
            Assert.True(menu.TransitionFlag);

            NormalScreen broken = new NormalScreen(640, 480);
            Hashtable config = new Hashtable();
            config["backgroundimage"] = "no-such-image.png";
            // An image file that cannot be loaded makes Screen.ReadSetupFile return false.
            Assert.False(broken.ReadSetupFile(Path.Combine(StartedManager.AppFolder, "screen", "menu.xml"), config));
        }

        [Fact]
        public void ResultSpaceReplaysAndReturnFollowsTheChoice() {
            string path = Path.Combine(StartedManager.AppFolder, "screen", "result.xml");
            ResultScreen replay = new ResultScreen(640, 480);
            Assert.True(replay.ReadSetupFile(path, Background()));
            replay.InputKey(Keys.Space);
            Assert.True(replay.Replay);
            Assert.True(replay.TransitionFlag);

            ResultScreen choice = new ResultScreen(640, 480);
            Assert.True(choice.ReadSetupFile(path, Background()));
            // Down then Return is handled by NormalScreen: it transitions with the second item
            // selected and leaves Replay false.
            choice.InputKey(Keys.Down);
            choice.InputKey(Keys.Return);
            Assert.True(choice.TransitionFlag);
            Assert.False(choice.Replay);
            Assert.Equal(1, choice.SelectIndex);
        }
    }
}
