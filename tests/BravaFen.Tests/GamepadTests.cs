/*
 * Checks that pad and Steam controller input reach the settings dialog. A pad trigger or the Steam
 * next-page action turns its tabs, and in the form opened with OpenSettings(true) the legend shown
 * follows the controller in use. Steam input is set through the stub's static
 * ConnectedControllers, HeldActions and ActionOrigins, which persist between calls.
 */
using System.Windows.Forms;
using BravaFen.ConfigData;
using BravaFen.UI;
using BravaFen.UIController;
using Steamworks;
using Xunit;

namespace BravaFen.Tests
{
    public class GamepadTests
    {
        /// <summary>Opens the settings dialog from the pad, as the launcher hands its gamepad messages to it.</summary>
        private static TabControl OpenPagesFromThePad()
        {
            GSMainForm form = Ui.OpenSettings(true);
            GSLauncherForm.Instance.GamepadUIControlHandler.MessageReceiver = form;
            return Ui.Get<TabControl>(form, "m_tabControl");
        }

        [Fact]
        public void ThePadsRightTriggerTurnsTheSettingsPage()
        {
            Ui.Run(() =>
            {
                TabControl pages = OpenPagesFromThePad();
                Pad.Connect(true, GSControlsConfig.eButton.BUTTON_RIGHT_TRIGGER);
                Ui.Pump(300);
                // Expects the second tab, index 1, after one right trigger press and 300 of
                // pumping.
                Assert.Equal(1, pages.SelectedIndex);
            });
        }

        [Fact]
        public void TheSteamControllersNextPageActionTurnsTheSettingsPage()
        {
            Ui.Run(() =>
            {
                // Handle 7 is made connected in the stub before the form opens, and the same
                // handle is passed to Reset below.
                SteamController.ConnectedControllers.Add(new ControllerHandle_t(7));
                TabControl pages = OpenPagesFromThePad();
                // Ticks driven as the timer drives them: the first sees the action up, the second
                // leaves it idle, and the press comes on the third.
                GSUIInputActions.Instance.GetController().Reset(new ControllerHandle_t(7));
                Ui.Call(GSUIInputActions.Instance, "Timer_OnTick", null, System.EventArgs.Empty);
                Ui.Call(GSUIInputActions.Instance, "Timer_OnTick", null, System.EventArgs.Empty);
                SteamController.HeldActions.Add("launcher_nextpage");
                Ui.Call(GSUIInputActions.Instance, "Timer_OnTick", null, System.EventArgs.Empty);
                Ui.Pump(50);
                Assert.Equal(1, pages.SelectedIndex);
            });
        }

        [Fact]
        public void BigPictureModeShowsTheLegendOfTheControllerInUse()
        {
            Ui.Run(() =>
            {
                GSMainForm padForm = Ui.OpenSettings(true);
                Assert.True(Ui.Get<GroupBox>(padForm, "groupBox1").Visible);
                Assert.True(Ui.Get<GSUIGamepadControlHelperUserControl>(padForm, "m_uiGamepadControlHelperUserControl1").Visible);
                // First checks pad mode: the group box and the gamepad helper are visible, and the
                // form is 515 high.
                Assert.Equal(515, padForm.Height);

                // Connecting handle 7 and binding launcher_next to the A origin must make a newly
                // opened form show the action legend and hide the gamepad helper.
                SteamController.ConnectedControllers.Add(new ControllerHandle_t(7));
                SteamController.ActionOrigins["launcher_next"] = EControllerActionOrigin.k_EControllerActionOrigin_A;
                Ui.Pump(300);
                GSMainForm steamForm = Ui.OpenSettings(true);
                GSUIInputActionHelperUserControl legend = Ui.Get<GSUIInputActionHelperUserControl>(steamForm, "m_uiInputActionHelperControl");
                Assert.True(legend.Visible);
                Assert.False(Ui.Get<GSUIGamepadControlHelperUserControl>(steamForm, "m_uiGamepadControlHelperUserControl1").Visible);
                // Only launcher_next has an origin in the stub, so the legend's picture 0 is
                // expected to get an image and picture 2 to stay empty.
                Assert.NotNull(((PictureBox)legend.Controls[0]).Image);
                Assert.Null(((PictureBox)legend.Controls[2]).Image);
            });
        }
    }
}
