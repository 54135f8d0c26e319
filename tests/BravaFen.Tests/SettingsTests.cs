/*
 * Drives the settings window through its named controls and checks what each save writes to the
 * user's config.ini and profile.dat. Each test runs its steps inside Ui.Run, opens the window with
 * Ui.OpenSettings, changes controls fetched by field name, then saves or closes. Ui.Answer queues
 * replies for the message boxes that appear, and the test compares the collected texts with the
 * expected resource strings. The first-run tests write old-format files before the window opens,
 * so the move into profile.dat happens while it opens.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BravaFen.ConfigData;
using BravaFen.UI;
using Xunit;

namespace BravaFen.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Finds a page control on the form by its field name through Ui.Get; the constraint keeps
        /// T to Control types.
        /// </summary>
        private static T Page<T>(GSMainForm _form, string _name) where T : Control
        {
            return Ui.Get<T>(_form, _name);
        }

        [Fact]
        public void GraphicsPageChoicesAreSavedToConfigIni()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                GSGraphicsUserControl page = Page<GSGraphicsUserControl>(form, "m_graphicsUserControl");
                // The chosen ratio must list 1024x768, or the resolution selection on the next
                // line would not take.
                Ui.Get<ComboBox>(page, "m_aspectRatioCB").SelectedItem = "4:3";
                Ui.Get<ComboBox>(page, "m_resolutionCB").SelectedItem = "1024x768";
                Ui.Get<CheckBox>(page, "m_fullScreenCheckbox").Checked = false;
                Ui.Get<CheckBox>(page, "checkBoxVSync").Checked = false;
                Ui.Get<ComboBox>(page, "m_shaderQualityCB").SelectedItem = "Low";
                Ui.Get<ComboBox>(page, "m_shadowsCB").SelectedItem = "Off";
                Ui.Get<ComboBox>(page, "m_particleQualityCB").SelectedItem = "Half";
                Ui.Get<ComboBox>(page, "m_distortionCB").SelectedItem = "Off";
                Ui.Get<ComboBox>(page, "m_antialiasingCB").SelectedItem = "Off";
                Ui.Get<ComboBox>(page, "comboBoxDirectX").SelectedItem = "DirectX 9";
                // Save's result is compared as a sequence, so exactly one message, the success
                // text, must appear.
                Assert.Equal(new[] { Properties.Resources.Settings_Saved_Successfull }, Ui.Save(form, DialogResult.OK));
                // Only the first twelve lines are compared, in this order; bits_per_pixel and
                // refresh_rate come with the chosen mode, and labels map to keys, e.g. "Half"
                // becomes half_resolution and "DirectX 9" becomes dx9.
                Assert.Equal(new[] { "width=1024", "height=768", "bits_per_pixel=32", "refresh_rate=60", "fullscreen=false", "vsync=false",
                                     "shader_quality=low", "particle_quality=half_resolution", "distortion=false", "shadows=false",
                                     "antialiasing=false", "selected_dx=dx9" },
                             File.ReadAllLines(Path.Combine(Ui.UserFolder, "config.ini")).Take(12));
            });
        }

        [Fact]
        public void AudioPageVolumesAreSavedToProfileDat()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                GSAudioUserControl page = Page<GSAudioUserControl>(form, "m_audioUserControl");
                // Slider positions are stored as fractions: 80 becomes 0.8 and 20 becomes 0.2.
                Ui.Get<TrackBar>(page, "m_volumeTrackBar").Value = 80;
                Ui.Get<TrackBar>(page, "m_effectsVolumeTrackBar").Value = 20;
                Ui.Get<CheckBox>(page, "m_soundCheckbox").Checked = true;
                Ui.Save(form, DialogResult.OK);
                string profile = Ui.ReadUserFile("profile.dat");
                Assert.Contains("<audio_music_volume type=\"FLOAT\" value=\"0.8\" />", profile);
                Assert.Contains("<audio_sound_volume type=\"FLOAT\" value=\"0.2\" />", profile);
                // The checked sound box is written as audio_sound_disabled true, so checked means
                // sound is off.
                Assert.Contains("<audio_sound_disabled type=\"BOOL\" value=\"true\" />", profile);
            });
        }

        [Fact]
        public void FirstRunMovesAnOldAudioconfigIniIntoProfileDat()
        {
            Ui.Run(() =>
            {
                // The old file holds whole-number volumes, and sound_enabled=false is the old way
                // of saying sound is off.
                Ui.WriteUserFile("audioconfig.ini", "music_volume=30", "sound_volume=70", "verbosity_volume=60", "sound_enabled=false");
                GSMainForm form = Ui.OpenSettings();
                string profile = Ui.ReadUserFile("profile.dat");
                // Old values are scaled to fractions: music 30 becomes 0.3, and verbosity 60
                // becomes audio_vo_probability 0.6.
                Assert.Contains("<audio_music_volume type=\"FLOAT\" value=\"0.3\" />", profile);
                Assert.Contains("<audio_vo_probability type=\"FLOAT\" value=\"0.6\" />", profile);
                // A volume the old file lacks keeps its default.
                Assert.Contains("<audio_ambient_volume type=\"FLOAT\" value=\"0.5\" />", profile);
                // The move removes the old file once its values are in profile.dat.
                Assert.False(File.Exists(Path.Combine(Ui.UserFolder, "audioconfig.ini")));
                GSAudioUserControl page = Page<GSAudioUserControl>(form, "m_audioUserControl");
                // The page reads the moved values back unscaled: sound_volume 70 shows as 70, and
                // sound_enabled=false shows as a checked box.
                Assert.Equal(70, Ui.Get<TrackBar>(page, "m_effectsVolumeTrackBar").Value);
                Assert.Equal(60, Ui.Get<TrackBar>(page, "m_verbositySlider").Value);
                Assert.True(Ui.Get<CheckBox>(page, "m_soundCheckbox").Checked);
            });
        }

        [Fact]
        public void FirstRunMovesTheOldInputOptionsIntoProfileDatAndAnUnknownModeFallsBack()
        {
            Ui.Run(() =>
            {
                // OLD_MODE is not a known mode, so the page is expected to fall back to AUTO_TWO,
                // while the layout file and stick swap carry over.
                Ui.WriteUserFile("inputconfig.ini", "InputConfig=input_KeyboardLayout1.xml", "SwapSticks=True", "InputMode=OLD_MODE");
                GSMainForm form = Ui.OpenSettings();
                Assert.Contains("<input_swap_stick type=\"BOOL\" value=\"true\" />", Ui.ReadUserFile("profile.dat"));
                GSControlsUserControl page = Page<GSControlsUserControl>(form, "m_controlsUserControl");
                Assert.True(page.SwapStickEnabled);
                Assert.Equal(GSControlsConfig.eInputGameMode.AUTO_TWO, page.InputGameMode);
                Assert.Equal("input_KeyboardLayout1.xml", page.SelectedPredefinedLayout.Filename);
            });
        }

        [Fact]
        public void SaveAndCloseSavesThenClosesWithoutAskingAgain()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                Ui.Get<CheckBox>(Page<GSGraphicsUserControl>(form, "m_graphicsUserControl"), "checkBoxVSync").Checked = false;
                List<string> messages = new List<string>();
                // One OK reply is queued, for the success message; a second prompt would find no
                // answer left.
                using (Ui.Answer(messages, DialogResult.OK))
                {
                    // The button's own click runs the save and then closes the form.
                    Ui.Get<Button>(form, "buttonSaveClose").PerformClick();
                }
                Assert.Equal(new[] { Properties.Resources.Settings_Saved_Successfull }, messages);
                Assert.False(form.Visible);
                Assert.Contains("vsync=false", Ui.ReadUserFile("config.ini"));
            });
        }

        [Fact]
        public void ClosingWithAModifiedPageAsksAndCancelKeepsTheDialogOpen()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                Ui.Get<CheckBox>(Page<GSGraphicsUserControl>(form, "m_graphicsUserControl"), "checkBoxVSync").Checked = false;
                List<string> messages = new List<string>();
                // Cancel answers the first close and No the second, so the form stays open once
                // and then closes without saving.
                using (Ui.Answer(messages, DialogResult.Cancel, DialogResult.No))
                {
                    form.Close();
                    Assert.True(form.Visible);
                    form.Close();
                }
                Assert.Equal(new[] { Properties.Resources.Save_Before_Close, Properties.Resources.Save_Before_Close }, messages);
                Assert.False(form.Visible);
                // Answering No leaves the unchecked VSync out of config.ini.
                Assert.DoesNotContain("vsync=false", Ui.ReadUserFile("config.ini"));
            });
        }

        [Fact]
        public void LeavingAModifiedPageAsksAndYesSavesThatPage()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                TabControl tabs = Ui.Get<TabControl>(form, "m_tabControl");
                // The graphics tab is made current first, so the change below sits on the page
                // being left.
                tabs.SelectedTab = Ui.Get<TabPage>(form, "m_graphicsTabPage");
                Ui.Get<CheckBox>(Page<GSGraphicsUserControl>(form, "m_graphicsUserControl"), "m_fullScreenCheckbox").Checked = false;
                List<string> messages = new List<string>();
                using (Ui.Answer(messages, DialogResult.Yes))
                {
                    // Changing tabs away from the modified page raises the save prompt, and Yes
                    // saves only that page.
                    tabs.SelectedTab = Ui.Get<TabPage>(form, "m_audioTabPage");
                }
                Assert.Equal(new[] { Properties.Resources.TabChange_AskSave }, messages);
                Assert.Contains("fullscreen=false", Ui.ReadUserFile("config.ini"));
            });
        }

        [Fact]
        public void AnInvalidVideoModeIsNotSavedAndSaysSo()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                string before = Ui.ReadUserFile("config.ini");
                // This mode is set straight on the form's config, not picked from the page's list,
                // so the save check meets a mode the list does not hold.
                SBVideoMode unlisted = SBVideoMode.Parse("800x600x32 60 Hz");
                form.GraphicsConfig.VideoMode = unlisted;
                Ui.Get<GSGraphicsUserControl>(form, "m_graphicsUserControl").Config = null;
                Assert.Equal(new[] { Properties.Resources.Video_Settings_Invalid_Not_Saved }, Ui.Save(form, DialogResult.OK));
                // The file text must match exactly, so a refused save leaves config.ini untouched.
                Assert.Equal(before, Ui.ReadUserFile("config.ini"));
            });
        }
    }
}
