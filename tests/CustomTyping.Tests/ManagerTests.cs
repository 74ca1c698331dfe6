/*
 * Starts the real application manager once against the app folder and checks its state through
 * private fields read by reflection. StartedManager finds the folder by walking up from the test
 * binaries to a directory holding CustomTyping/config.xml. It makes that folder the current
 * directory, then initializes the shared manager with a new MainForm. xUnit shares this one
 * fixture among all tests in ManagerTests.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Xunit;

// The manager and the romaji checker are single shared objects.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CustomTyping.Tests {
    /* The program's start, as Program.Main does it, from CustomTyping */
    public class StartedManager {
        public static readonly string AppFolder = FindAppFolder();
        internal readonly MainForm Form = new MainForm();
        public readonly bool Initialized;

        public StartedManager() {
            // The current directory is set before Initialize so that relative screen paths such as
            // screen/title.xml resolve inside the app folder.
            Directory.SetCurrentDirectory(AppFolder);
            Initialized = ApplicationManager.GetInstance().Initialize(Form);
        }

        static string FindAppFolder() {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while(!File.Exists(Path.Combine(dir.FullName, "CustomTyping", "config.xml"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "CustomTyping");
        }
    }

    public class ManagerTests : IClassFixture<StartedManager> {
        readonly StartedManager started;
        public ManagerTests(StartedManager started) { this.started = started; }

        /// <summary>
        /// Reads a non-public instance field of the singleton manager by name. A misspelled name
        /// makes GetField return null, so the call throws.
        /// </summary>
        static object Field(string name) {
            return typeof(ApplicationManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ApplicationManager.GetInstance());
        }

        [Fact]
        public void StartReadsConfigAndOpensTheFirstScreen() {
            Assert.True(started.Initialized);
            Assert.Equal("CustomTyping", started.Form.Text);
            Assert.Equal(640, started.Form.Width);
            Assert.Equal(480, started.Form.Height);
            Assert.Equal("screen/title.xml", ((Screen)Field("current_screen")).ScreenPath);
        }

        [Fact]
        public void FailedTransitionKeepsTheCurrentScreen() {
            Assert.True(started.Initialized);
            Screen before = (Screen)Field("current_screen");
            Hashtable links = (Hashtable)((Hashtable)Field("screen_config"))["screen/title.xml"];
            ((Hashtable)Field("screen_type"))["screen/missing.xml"] = "normal";
            object link = links[0];
            links[0] = "screen/missing.xml";
            try {
                MethodInfo transition = typeof(ApplicationManager).GetMethod("TransitionScreen", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.False((bool)transition.Invoke(ApplicationManager.GetInstance(), null));
                Assert.Same(before, Field("current_screen"));
            } finally {
                // Restores the original link so later tests see the title screen as configured.
                links[0] = link;
            }
        }
    }
}
