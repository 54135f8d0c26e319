/*
 * Drives the controls page of the settings dialog end to end. Each test opens the settings through
 * Ui, switches devices, layouts or custom bindings, and checks what the page shows and what it
 * writes to the user folder. Page, Box and Layouts name the page's members as strings
 * (m_controlsUserControl, m_controlInputViews, m_textBoxes, comboBoxPredefinedLayouts), which the
 * compiler does not check, so renaming those members also means changing these strings. Key
 * presses go through xdotool to the X display, while pad input is set with Pad.Connect. Every body
 * runs inside Ui.Run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BravaFen.ConfigData;
using BravaFen.UI;
using Xunit;

namespace BravaFen.Tests
{
    public class ControlsTests
    {
        private static GSControlsUserControl Page(GSMainForm _form)
        {
            return Ui.Get<GSControlsUserControl>(_form, "m_controlsUserControl");
        }

        private static TextBox Box(GSControlsUserControl _page, GSControlsConfig.eGameControls _control, int _slot)
        {
            // Takes the input view for _control from the page's dictionary, then the box at
            // position _slot in that view's list. A control without a view throws
            // KeyNotFoundException, and a slot past the list throws ArgumentOutOfRangeException.
            GSInputSetUserControl view = Ui.Get<Dictionary<GSControlsConfig.eGameControls, GSInputSetUserControl>>(_page, "m_controlInputViews")[_control];
            return Ui.Get<List<TextBox>>(view, "m_textBoxes")[_slot];
        }

        private static string[] Layouts(GSControlsUserControl _page)
        {
            // Returns the combo box items in list order. Cast throws if any item is not a string.
            return Ui.Get<ComboBox>(_page, "comboBoxPredefinedLayouts").Items.Cast<string>().ToArray();
        }

        /// <summary>Clicks _box and presses _key on the X display, as a user does.</summary>
        private static void PressKeyIn(TextBox _box, string _key)
        {
            // Gets the centre of the box in screen pixels. A 300 by 20 box gives the local point
            // (150, 10), which PointToScreen then shifts by the box's position on screen.
            System.Drawing.Point centre = _box.PointToScreen(new System.Drawing.Point(_box.Width / 2, _box.Height / 2));
            // Makes three separate xdotool runs, for the click, the key down and the key up. Each
            // run is awaited and followed by Ui.Pump(150) before the next one starts.
            foreach (string command in new[] { $"mousemove {centre.X} {centre.Y} click 1", "keydown " + _key, "keyup " + _key })
            {
                Process.Start(new ProcessStartInfo("xdotool", command) { UseShellExecute = false }).WaitForExit();
                Ui.Pump(150);
            }
        }

        [Fact]
        public void TheDeviceFiltersListTheirPredefinedLayouts()
        {
            Ui.Run(() =>
            {
                Pad.Connect(false);
                GSControlsUserControl page = Page(Ui.OpenSettings());
                // With the default checkboxes after Pad.Connect(false), the list holds only
                // Default Layout. Checking keyboard and unchecking game controller leaves Keyboard
                // Layout 1 alone.
                Assert.Equal(new[] { "Default Layout" }, Layouts(page));
                Ui.Get<CheckBox>(page, "checkBoxKeyboard").Checked = true;
                Ui.Get<CheckBox>(page, "checkBoxGameController").Checked = false;
                Assert.Equal(new[] { "Keyboard Layout 1" }, Layouts(page));
            });
        }

        [Fact]
        public void AKeyPressedInACustomBindingBoxIsBoundAndSaved()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                GSControlsUserControl page = Page(form);
                // The custom layout is selected before any binding box is touched, as in every
                // editing test here.
                Ui.Get<RadioButton>(page, "radioButtonCustomLayout").Checked = true;
                TextBox box = Box(page, GSControlsConfig.eGameControls.Jump, 1);
                PressKeyIn(box, "minus");
                // The box shows the friendly resource text for the key, while user_input.xml must
                // hold the UserSettings_SB_KEY_MINUS form, so display and file use different names
                // for the same key.
                Assert.Equal(Properties.Resources.SB_KEY_MINUS, box.Text);
                Ui.Save(form, DialogResult.OK);
                Assert.Contains("UserSettings_SB_KEY_MINUS", Ui.ReadUserFile("user_input.xml"));
            });
        }

        [Fact]
        public void APadButtonPressedInACustomBindingBoxIsBound()
        {
            Ui.Run(() =>
            {
                Pad.Connect(true);
                GSMainForm form = Ui.OpenSettings();
                GSControlsUserControl page = Page(form);
                Ui.Get<RadioButton>(page, "radioButtonCustomLayout").Checked = true;
                TextBox box = Box(page, GSControlsConfig.eGameControls.Swirl, 1);
                // The form is activated and the box focused before the press. Pad.Connect is then
                // called again without the button, with pumping in between, and only after that is
                // the box text checked.
                form.Activate();
                box.Focus();
                Pad.Connect(true, GSControlsConfig.eButton.BUTTON_Y);
                Ui.Pump(200);
                Pad.Connect(true);
                Ui.Pump(100);
                Assert.Equal(Properties.Resources.BUTTON_Y, box.Text);
            });
        }

        [Fact]
        public void GameModeSwapSticksAndForceFeedbackAreSavedToProfileDat()
        {
            Ui.Run(() =>
            {
                Pad.Connect(true);
                GSMainForm form = Ui.OpenSettings();
                GSControlsUserControl page = Page(form);
                // The game mode is chosen by its displayed resource text. profile.dat must then
                // carry it as MANUAL_TWO, next to the two booleans.
                Ui.Get<ComboBox>(page, "comboBoxInputGameMode").SelectedItem = Properties.Resources.ManualSwitch_TwoButtons;
                Ui.Get<CheckBox>(page, "checkBoxSwapSticks").Checked = true;
                Ui.Get<CheckBox>(page, "checkBoxForceFeedback").Checked = true;
                Ui.Save(form, DialogResult.OK);
                string profile = Ui.ReadUserFile("profile.dat");
                Assert.Contains("<input_input_mode type=\"STRING\" value=\"MANUAL_TWO\" />", profile);
                Assert.Contains("<input_swap_stick type=\"BOOL\" value=\"true\" />", profile);
                Assert.Contains("<input_force_feedback type=\"BOOL\" value=\"true\" />", profile);
            });
        }

        [Fact]
        public void ResetToDefaultsAndToLastSavedRestoreTheCustomLayout()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                GSControlsUserControl page = Page(form);
                Ui.Get<RadioButton>(page, "radioButtonCustomLayout").Checked = true;
                Box(page, GSControlsConfig.eGameControls.Jump, 0).Text = "";
                Ui.Get<Button>(page, "m_resetDefaultButton").PerformClick();
                // Jump slot 0 defaults to s. Blanking it and resetting to defaults brings s back.
                // Blanking it again and resetting to the last saved state gives s too, since
                // nothing was saved in between.
                Assert.Equal("s", Box(page, GSControlsConfig.eGameControls.Jump, 0).Text);
                Box(page, GSControlsConfig.eGameControls.Jump, 0).Text = "";
                Ui.Get<Button>(page, "buttonResetToLastSaved").PerformClick();
                Assert.Equal("s", Box(page, GSControlsConfig.eGameControls.Jump, 0).Text);
            });
        }

        [Fact]
        public void ANewLayoutIsSavedListedAndRemoved()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                GSControlsUserControl page = Page(form);
                Ui.Get<RadioButton>(page, "radioButtonCustomLayout").Checked = true;
                // The handler answers the name dialog when it appears, typing My Keys and setting
                // OK. The layout then lands in input_My_Keys.xml, with the space turned into an
                // underscore, and it is both listed and selected.
                using (Ui.WhenShown("GSNewLayoutNameForm", dialog =>
                {
                    Ui.Get<TextBox>(dialog, "textBoxName").Text = "My Keys";
                    dialog.DialogResult = DialogResult.OK;
                }))
                {
                    Ui.Get<Button>(page, "buttonSaveAsNewLayout").PerformClick();
                }
                string file = Path.Combine(Ui.UserFolder, "input_My_Keys.xml");
                Assert.True(File.Exists(file));
                Assert.Contains("My Keys", Layouts(page));
                Assert.Equal("My Keys", Ui.Get<ComboBox>(page, "comboBoxPredefinedLayouts").SelectedItem);
                List<string> messages = new List<string>();
                // Removing asks exactly one question, which is collected in messages and answered
                // Yes. Afterwards the file and the list entry must both be gone.
                using (Ui.Answer(messages, DialogResult.Yes))
                {
                    Ui.Get<Button>(page, "buttonRemoveLayout").PerformClick();
                }
                Assert.Equal(new[] { Properties.Resources.RemoveLayout_AskSure }, messages);
                Assert.False(File.Exists(file));
                Assert.DoesNotContain("My Keys", Layouts(page));
            });
        }

        [Fact]
        public void AnInvalidCustomLayoutIsNotSavedAndSaysSo()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                GSControlsUserControl page = Page(form);
                Ui.Get<RadioButton>(page, "radioButtonCustomLayout").Checked = true;
                // s is Jump slot 0's default key, so pressing it in Left slot 1 moves it and
                // empties the Jump box. Save then refuses the layout with
                // Controls_Settings_Invalid_Not_Saved as its first message, answered OK, and no
                // user_input.xml is written.
                PressKeyIn(Box(page, GSControlsConfig.eGameControls.Left, 1), "s");
                Assert.Equal("", Box(page, GSControlsConfig.eGameControls.Jump, 0).Text);
                Assert.Equal(Properties.Resources.Controls_Settings_Invalid_Not_Saved, Ui.Save(form, DialogResult.OK, DialogResult.OK)[0]);
                Assert.False(File.Exists(Path.Combine(Ui.UserFolder, "user_input.xml")));
            });
        }

        [Fact]
        public void TheControllerSetupDialogMapsTheAxisThatIsMoved()
        {
            Ui.Run(() =>
            {
                Pad.Connect(false);
                GSControlsUserControl page = Page(Ui.OpenSettings());
                // The setup dialog is driven from its shown handler: the right stick Y axis is
                // pushed to 1 and released, then Save and Close is pressed and its question
                // answered No.
                using (Ui.WhenShown("GSControlGameControllerSetup", dialog =>
                {
                    Pad.Connect(false, GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_THUMB_Y, 1f);
                    Ui.Pump(300);
                    Pad.Connect(false);
                    Ui.Pump(300);
                    using (Ui.Answer(new List<string>(), DialogResult.No))
                    {
                        Ui.Get<Button>(dialog, "buttonSaveAndClose").PerformClick();
                    }
                }))
                {
                    Ui.Get<Button>(page, "buttonConfigureGameController").PerformClick();
                }
                // GetMappedAxisIndex is static, so the mapping made inside the dialog is read back
                // after the dialog has closed.
                Assert.Equal(5, GSControlsConfig.GetMappedAxisIndex((int)GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_X));
            });
        }
    }
}
