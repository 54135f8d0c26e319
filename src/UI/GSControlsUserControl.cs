/*
 * Event handlers for the controls settings panel. Nearly every handler sets m_modified, then uses
 * the shared helpers to bring the UI back in line with the new choice: GetSelectedLayout,
 * UpdateView/FillView, FillLayoutComboBox and RetrieveLayouts. A 50 ms timer polls input state and
 * writes the first pressed pad button into the input view whose text box is enabled. A 3 s timer
 * re-reads controller status and rebuilds the controller-dependent controls only when that status
 * changes. Saving a layout writes an XML file into UserInputLayoutPath, reloads every layout and
 * then reselects the new one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

namespace BravaFen.UI
{
    public partial class GSControlsUserControl : UserControl
    {
        /// <summary>
        /// Copies the default layout over the custom one and switches to it. m_defaultLayout is
        /// assigned only in RetrieveLayouts, which runs when either layout path property is set.
        /// </summary>
        private void OnResetDefaultButton_Click(object sender, EventArgs e)
        {
            if (m_config != null)
            {
                m_modified = true;
                m_customLayout.Apply(m_defaultLayout);
                ActiveCustomLayout();
            }
        }

        private void OnTimer_Tick(object sender, EventArgs e)
        {
            // Input polling needs a loaded config; without one the tick does nothing.
            if (m_config == null || this.Handle == IntPtr.Zero) return;

            BravaFen.ConfigData.GSControlsConfig.UpdateInputsState(this.Handle);

            // Retrieve pressed buttons
            List<object> pressedButtons = new List<object>();
            // Only the first pressed button in this list is considered below.
            BravaFen.ConfigData.GSControlsConfig.GetPressedButtons(pressedButtons);

            bool bModified = false;
            if (pressedButtons.Count > 0)
            {
                string strbutton = BravaFen.ConfigData.GSInputConverter.GetInputString(pressedButtons[0]);
                // Only pad buttons with a printable name are captured here. Keyboard entries in
                // the list are ignored by this timer.
                if (!string.IsNullOrEmpty(strbutton) && BravaFen.ConfigData.GSInputConverter.IsPadButton(pressedButtons[0]))
                {
                    TextBox toUpdate = GetCurrentEnabledControlTextbox();
                    if (toUpdate != null)
                    {
                        GSInputSetUserControl currentControlView = GetCurrentInputUserControlView();
                        // Both lookups use the same rule (first view whose current text box is
                        // non-null and enabled), so this view owns toUpdate. The cast relies on
                        // IsPadButton having accepted the object.
                        bModified = currentControlView.TrySetPressedButtonInput((BravaFen.ConfigData.GSControlsConfig.eButton)pressedButtons[0]);
                    }
                }
            }
            else
            {
                // With no buttons down and the gamepad UI handler enabled, the active view's
                // WaitingForButtonRelease flag is cleared.
                if (ControlRequireActivation)
                {
                    GSInputSetUserControl currentControlView = GetCurrentInputUserControlView();
                    if (currentControlView != null)
                    {
                        currentControlView.WaitingForButtonRelease = false;
                    }
                }
            }

            if (bModified)
            {
                m_modified = true;
                TextBox toUpdate = GetCurrentEnabledControlTextbox();
                // RemoveDuplicatedInputs returns early on a null or empty text box; otherwise it
                // recomputes m_hasValidSettings across all views.
                if (!DuplicatesAllowed)
                {
                    RemoveDuplicatedInputs(toUpdate);
                }
            }

        }

        // UI
        private void comboBoxPredefinedLayouts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new selection may force the one- or two-button game mode. Remove is enabled only
            // for user layouts stored in UserInputLayoutPath.
            m_modified = true;
            SetCompatibleGameModeForLayout(GetSelectedLayout());
            buttonRemoveLayout.Enabled = HasUserSelectedLayout();
            UpdateView();
        }

        private void checkBoxCustomize_CheckedChanged(object sender, EventArgs e)
        {
            m_modified = true;
            if (GSLauncherForm.Instance.BigPictureModeEnabled)
            {
                buttonSaveAsNewLayout.Enabled = false;
            }
            else
            {
                buttonSaveAsNewLayout.Enabled = radioButtonCustomLayout.Checked;
            }

            // If both radios end up in the same state, this forces the predefined radio to the
            // opposite state. Setting it raises checkBoxPredefinedLayout_CheckedChanged in turn.
            if (radioButtonPredefinedLayout.Checked == radioButtonCustomLayout.Checked)
            {
                radioButtonPredefinedLayout.Checked = !radioButtonCustomLayout.Checked;
            }
            // Predefined-only controls (combo, customize button, info label) follow the predefined
            // radio.
            EnableControlsForPredefinedLayouts(radioButtonPredefinedLayout.Checked);
            UpdateView();
        }

        private void checkBoxPredefinedLayout_CheckedChanged(object sender, EventArgs e)
        {
            m_modified = true;
            if (GSLauncherForm.Instance.BigPictureModeEnabled)
            {
                buttonSaveAsNewLayout.Enabled = false;
            }
            else
            {
                buttonSaveAsNewLayout.Enabled = radioButtonCustomLayout.Checked;
            }

            if (radioButtonPredefinedLayout.Checked == radioButtonCustomLayout.Checked)
            {
                radioButtonCustomLayout.Checked = !radioButtonPredefinedLayout.Checked;
            }
            EnableControlsForPredefinedLayouts(radioButtonPredefinedLayout.Checked);
            UpdateView();
        }

        private void buttonCustomizeLayout_Click(object sender, EventArgs e)
        {
            m_modified = true;
            // CustomizeSelectedLayout copies the selected layout into m_customLayout and activates
            // the custom radio.
            CustomizeSelectedLayout();
        }

        private void buttonResetToLastSaved_Click(object sender, EventArgs e)
        {
            m_modified = true;
            // Rebuilds the custom layout from m_config, discarding unsaved edits in the views.
            m_customLayout = new GSControlLayout(m_config, false);
            m_config.ApplyControlMapping();
            ActiveCustomLayout();
        }


        private void buttonConfigureGameController_Click(object sender, EventArgs e)
        {
            // The setup dialog is modal. Any result other than Cancel counts as a change.
            DialogResult dialogResult = DisplayGameControllerSetup();
            if (dialogResult != DialogResult.Cancel)
            {
                m_modified = true;
            }
        }


        private void checkBoxKeyboard_CheckedChanged(object sender, EventArgs e)
        {
            m_modified = true;
            // At least one device stays checked. Checking the controller box here raises
            // checkBoxGameController_CheckedChanged, which also refills the combo.
            if (!checkBoxKeyboard.Checked)
            {
                if (!checkBoxGameController.Checked)
                {
                    checkBoxGameController.Checked = true;
                }
            }
            BravaFen.ConfigData.GSControlsConfig.eInputDevice eInputDevice = GetSelectedInputDevices();
            FillLayoutComboBox(eInputDevice);
        }

        private void checkBoxGameController_CheckedChanged(object sender, EventArgs e)
        {
            m_modified = true;
            // Unchecking the controller always forces the keyboard back on.
            if (!checkBoxGameController.Checked)
            {
                checkBoxKeyboard.Checked = true;
            }
            else if (checkBoxGameController.Checked)
            {
                if (!checkBoxGameController.Checked)
                {
                    checkBoxKeyboard.Enabled = true;
                }
            }

            BravaFen.ConfigData.GSControlsConfig.eInputDevice eInputDevice = GetSelectedInputDevices();
            // FillLayoutComboBox selects index 0 when items exist, which raises
            // comboBoxPredefinedLayouts_SelectedIndexChanged.
            FillLayoutComboBox(eInputDevice);

        }


        private void buttonSaveAsNewLayout_Click(object sender, EventArgs e)
        {
            GSNewLayoutNameForm dialog = new GSNewLayoutNameForm();

            DialogResult dialogResult = DialogResult.OK;
            // The loop re-prompts for a name until the save succeeds or the user cancels.
            while (dialogResult == DialogResult.OK)
            {
                dialogResult = dialog.ShowDialog();
                if (dialogResult == DialogResult.Cancel)
                {
                    return;
                }

                string layoutName = dialog.GetLayoutName();
                // For example, "My Pad" becomes "input_My_Pad.xml", which matches the
                // "input_*.xml" pattern RetrieveLayouts scans.
                string fileName = layoutName.Replace(' ', '_');
                fileName = "input_" + fileName + ".xml";

                // Check if file exist in our 
                string path = "";
                try
                {
                    // If Path.Combine throws on an invalid name, OK re-prompts and Cancel aborts.
                    path = Path.Combine(UserInputLayoutPath, fileName);
                }
                catch (Exception)
                {
                    string message = BravaFen.Properties.Resources.Layout_Name_Invalid;
                    DialogResult result = MessageBox.Show(message, BravaFen.GSMainForm.DEFAULT_GAME_NAME, MessageBoxButtons.OKCancel);
                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    continue;
                }

                // Yes overwrites the existing file, No asks for another name, Cancel aborts.
                if (File.Exists(path))
                {
                    string message = BravaFen.Properties.Resources.Layout_Filename_Already_Exists;
                    DialogResult result = MessageBox.Show(message, BravaFen.GSMainForm.DEFAULT_GAME_NAME, MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.No)
                    {
                        continue;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                // UpdateConfig pushes view edits into the config and revalidates. In custom mode
                // it also replaces m_config with a copy built from m_customLayout.Config.
                UpdateConfig();
                if (!HasValidSettings)
                {
                    string message = BravaFen.Properties.Resources.Layout_Cannot_BeSaved_InvalidSettings;
                    MessageBox.Show(message, BravaFen.GSMainForm.DEFAULT_GAME_NAME, MessageBoxButtons.OK);
                    return;
                }
                m_config.Name = layoutName;
                // Storing the one-button flag lets SetCompatibleGameModeForLayout restore the
                // matching mode when this layout is selected later.
                m_config.SwirldDashOneButtonEnabled = m_inputGameMode == BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE;

                m_config.Save(path);
                RetrieveLayouts();
                FillLayoutComboBox(GetSelectedInputDevices());
                // SelectLayout matches the file name case-insensitively, adjusts the device
                // checkboxes, selects the entry and checks the predefined radio.
                SelectLayout(fileName);
                m_modified = true;
                return;
            }
        }

        private void On_ControllerStatusTimer_Tick(object sender, EventArgs e)
        {
            if (this.DesignMode) return;
            BravaFen.ConfigData.GSControlsConfig.UpdateControllerStatus();
            eControllerStatus previous = m_controllerStatus;
            UpdateControllerStatus();
            // UpdateControlsFromControllerStatus overwrites the device checkboxes. Running it only
            // on a status change keeps user choices from being reset every 3 s.
            if (previous != m_controllerStatus)
            {
                UpdateControlsFromControllerStatus();
            }
        }

        private void OnInputSetView_InputValueChanged(object sender, EventArgs e)
        {
            m_modified = true;
        }

        private void checkBoxForceFeedback_CheckedChanged(object sender, EventArgs e)
        {
            m_modified = true;
        }

        private void comboBoxInputGameMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_modified = true;

            // Finds the mode by its display string. If nothing matches, the current mode is kept.
            string newModeString = comboBoxInputGameMode.SelectedItem as string;

            BravaFen.ConfigData.GSControlsConfig.eInputGameMode newMode = m_inputGameMode;
            if (!string.IsNullOrEmpty(newModeString))
            {
                foreach (BravaFen.ConfigData.GSControlsConfig.eInputGameMode mode in m_gameInputModes.Keys)
                {
                    if (m_gameInputModes[mode] == newModeString)
                    {
                        newMode = mode;
                        break;
                    }
                }
            }

            // Verify compatibility with selected layout if it has to
            if (radioButtonPredefinedLayout.Checked)
            {
                GSControlLayout selectedLayout = GetSelectedLayout();
                if (selectedLayout != null)
                {

                    bool bNewModeOneButton = (newMode == BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE);
                    // There is a conflict when the chosen mode's one-button state differs from the
                    // layout's. Yes copies the layout into the custom layout and keeps the new
                    // mode. No switches to the mode the layout supports: for example, MANUAL_ONE
                    // on a two-button layout becomes MANUAL_TWO.
                    if (bNewModeOneButton != selectedLayout.Config.SwirldDashOneButtonEnabled)
                    {
                        string message = BravaFen.Properties.Resources.Layout_Not_Support_GameMode;
                        DialogResult result = MessageBox.Show(message, BravaFen.GSMainForm.DEFAULT_GAME_NAME, MessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes)
                        {
                            CustomizeSelectedLayout();
                        }
                        else 
                        {
                            if (bNewModeOneButton)
                            {
                                newMode = BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_TWO;
                            }
                            else
                            {
                                newMode = BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE;
                            }
                            SetInputGameMode(newMode);
                            // Setting SelectedItem re-raises this handler with the corrected mode.
                            // That mode now matches the layout, so no second prompt appears.
                            UpdateInputGameModeUI();
                            UpdateView();
                        }
                    }
                }
            }
            // SetInputGameMode redraws the views only when the change crosses the one-button
            // boundary. After the No branch it is a no-op.
            SetInputGameMode(newMode);
        }

        private void buttonRemoveLayout_Click(object sender, EventArgs e)
        {
            string message = BravaFen.Properties.Resources.RemoveLayout_AskSure;
            DialogResult result = MessageBox.Show(message, BravaFen.GSMainForm.DEFAULT_GAME_NAME, MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                m_modified = true;
                try
                {
                    // Any failure shows FailedRemovingLayout instead: a null selection when
                    // nothing is selected, or an exception from File.Delete.
                    GSControlLayout layout = GetSelectedLayout();
                    string strFullPath = layout.FullPath;
                    File.Delete(strFullPath);
                    // Reloading and refilling drops the deleted entry and reselects the first
                    // remaining layout.
                    RetrieveLayouts();
                    FillLayoutComboBox(GetSelectedInputDevices());
                }
                catch (Exception)
                {
                    message = BravaFen.Properties.Resources.FailedRemovingLayout;
                    MessageBox.Show(message, BravaFen.GSMainForm.DEFAULT_GAME_NAME, MessageBoxButtons.OK);
                }
            }
        }

        private void checkBoxSwapSticks_CheckedChanged(object sender, EventArgs e)
        {
            // The swap state is not stored here. Callers read it through SwapStickEnabled.
            m_modified = true;
        }

    }
}
