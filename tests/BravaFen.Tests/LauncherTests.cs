/*
 * Runs the launcher end to end inside Ui.Run. It covers first start, the -feedback command line,
 * and starting the game with a DirectX choice taken from config.ini, the select dialog, the pad or
 * the settings dialog. Each test seeds files in the user folder with Ui.WriteUserFile. It then
 * checks what is written back and which executable was started from the game folder.
 */
using System.IO;
using System.Windows.Forms;
using BravaFen.ConfigData;
using BravaFen.UI;
using Xunit;

namespace BravaFen.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void FirstStartWritesASupportedLanguage()
        {
            Ui.Run(() =>
            {
                Ui.StartLauncher();
                // A first start must write locale.ini as the single line locale=en_US, followed by
                // the platform's line break.
                Assert.Equal("locale=en_US" + System.Environment.NewLine, Ui.ReadUserFile("locale.ini"));
            });
        }

        [Fact]
        public void FeedbackArgumentOpensNoWindowAndAFailedSendDeletesTheArchiveButKeepsTheMiningEvents()
        {
            Ui.Run(() =>
            {
                // Seeds a config, one mining events file and an earlier game_data.7z, so the run
                // shows which files the failed send removes and which it keeps.
                Ui.WriteUserFile("config.ini", "width=1280");
                Ui.WriteUserFile("mining_events_01.txt", "event");
                Ui.WriteUserFile("game_data.7z", "an earlier archive");
                bool windowShown = false;
                // Main without the -feedback branch opens the launcher: it is closed so the test fails, not hangs.
                using (Ui.WhenShown("GSLauncherForm", form => { windowShown = true; form.Close(); }))
                {
                    // Main is called with -feedback as its only argument.
                    Ui.Call(typeof(BravaFen.Program), "Main", new object[] { new[] { "-feedback" } });
                }
                Assert.False(windowShown);
                Assert.False(File.Exists(Path.Combine(Ui.UserFolder, "game_data.7z")));
                Assert.True(File.Exists(Path.Combine(Ui.UserFolder, "mining_events_01.txt")));
            });
        }

        [Fact]
        public void PlayAsksForTheUndeterminedDirectXSavesItAndStartsThatGame()
        {
            Ui.Run(() =>
            {
                // With selected_dx=undetermined, Play asks through GSDirectXSelectForm. DX9 is
                // picked there, so config.ini keeps width=1280 and gains selected_dx=dx9, and
                // Bubsy_DX9.exe runs from the game folder.
                Ui.WriteUserFile("config.ini", "width=1280", "height=720", "refresh_rate=60", "selected_dx=undetermined");
                GSLauncherForm launcher = Ui.StartLauncher();
                using (Ui.WhenShown("GSDirectXSelectForm", form => Ui.Get<Button>(form, "buttonDX9").PerformClick()))
                {
                    Ui.Get<Button>(launcher, "m_playGameButton").PerformClick();
                }
                string config = Ui.ReadUserFile("config.ini");
                Assert.Contains("selected_dx=dx9", config);
                Assert.Contains("width=1280", config);
                Assert.Equal(Ui.GameFolder, Ui.WorkingDirectoryOf("Bubsy_DX9.exe"));
            });
        }

        [Fact]
        public void PlayFromThePadAppliesTheBigPictureModeAndStartsTheDX11Game()
        {
            Ui.Run(() =>
            {
                // Start on the pad must rewrite this windowed 1024 by 768 config to width 1920 and
                // fullscreen=true, and then start Bubsy.exe for selected_dx=dx11.
                Ui.WriteUserFile("config.ini", "width=1024", "height=768", "fullscreen=false", "selected_dx=dx11");
                Ui.StartLauncher();
                Pad.Connect(true, GSControlsConfig.eButton.BUTTON_START);
                Ui.Pump(300);
                string config = Ui.ReadUserFile("config.ini");
                Assert.Contains("width=1920", config);
                Assert.Contains("fullscreen=true", config);
                Assert.Equal(Ui.GameFolder, Ui.WorkingDirectoryOf("Bubsy.exe"));
            });
        }

        [Fact]
        public void SettingsHandsBackTheDirectXChosenThere()
        {
            Ui.Run(() =>
            {
                Ui.WriteUserFile("config.ini", "width=1280", "height=720", "selected_dx=dx11");
                GSLauncherForm launcher = Ui.StartLauncher();
                using (Ui.WhenShown("GSMainForm", form =>
                {
                    ((GSMainForm)form).GraphicsConfig.SelectedDirectX = GSGraphicsConfig.eDirectX.DX9;
                    form.Close();
                }))
                {
                    Ui.Get<Button>(launcher, "m_settingsButton").PerformClick();
                }
                Assert.Equal(GSGraphicsConfig.eDirectX.DX9, Ui.Get<GSGraphicsConfig.eDirectX>(launcher, "m_launchingDirectX"));
            });
        }
    }
}
