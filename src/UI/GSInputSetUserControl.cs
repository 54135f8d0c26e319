using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BravaFen.ConfigData;
using BravaFen.UIController;

namespace BravaFen.UI
{
    using Keys = System.Windows.Forms.Keys;

    /// <summary>
    /// The control sets when we deal with setting inputs
    /// </summary>
    public class GSInputSetUserControl : UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public GSInputSetUserControl()
        {
            // No label or boxes are built until the Config, GameControl or InputSet setter runs
            // UpdateControls.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public GSInputSetUserControl(GSControlsConfig _config, GSControlsConfig.eGameControls _eGameControl, GSControlInputSet _inputSet, bool _readOnly)
        {
            InitializeComponent();
            m_config = _config;
            m_gameControl = _eGameControl;
            m_inputSet = _inputSet;
            m_readOnly = _readOnly;

            // UpdateControls never sets Height, so this value stands whether or not boxes are
            // added.
            Height = 30; // Set a default height in case we have no input sets.

            UpdateControls();
        }

        /// <summary>
        /// Overrides from Control.Dispose()
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSInputSetUserControl));
            SuspendLayout();
            // 
            // GSInputSetUserControl
            // 
            AccessibleDescription = null;
            AccessibleName = null;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = null;
            Font = null;
            Name = "GSInputSetUserControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// Tells if the control currently holds valid settings
        /// </summary>
        public bool HasValidSettings
        {
            get { return m_hasValidSettings; }
            set { m_hasValidSettings = value; }
        }

        /// <summary>
        /// The control input set to handle
        /// </summary>
        public GSControlInputSet InputSet
        {
            get { return m_inputSet; }
            set
            {
                // Ignore if it's the same value, to avoid useless redrawing
                if (m_inputSet == value)
                    return;

                // Assign new value
                m_inputSet = value;

                // The comparison is by reference. Assigning the same set does not rebuild, so
                // edits not yet stored stay in the boxes.
                UpdateControls();
            }
        }

        /// <summary>
        /// Game control linked to this window
        /// </summary>
        public GSControlsConfig.eGameControls GameControl
        {
            get { return m_gameControl; }
            set
            {
                // Ignore if it's the same value, to avoid useless redrawing
                if (m_gameControl == value)
                    return;

                // Assign new value
                m_gameControl = value;

                // A different game control rebuilds every box from the current input set.
                UpdateControls();
            }
        }

        /// <summary>
        /// Configuration
        /// </summary>
        public GSControlsConfig Config
        {
            get { return m_config; }
            set
            {
                // Ignore if it's the same value, to avoid useless redrawing
                if (m_config == value)
                    return;

                // Assign new value
                m_config = value;

                UpdateControls();
            }
        }

        /// <summary>
        /// The max number of editable controls when it's not read only
        /// </summary>
        public int MaxEditableControls
        {
            get { return m_maxEditableControls; }
            set { m_maxEditableControls = value; }
        }

        /// <summary>
        /// Array of other config windows that are slaved to this one
        /// </summary>
        public List<GSInputSetUserControl> SlavedInputSets
        {
            get { return m_slavedInputSets; }
            set { m_slavedInputSets = value; }
        }

        /// <summary>
        /// Tells if the controls copying must be enabled
        /// </summary>
        public bool CopyToSlavesEnabled
        {
            get { return m_copyToSlavesEnabled; }
            set
            {
                // Ignore if same value
                if (m_copyToSlavesEnabled == value)
                    return;

                // Turning copying off reloads the slave boxes from their own input sets.
                m_copyToSlavesEnabled = value;

                // Slave names appear in the title only while copying is enabled, so the title is
                // refreshed on every change.
                UpdateControlNameTitle();

                // If we have to clear what we copied, then restore as when we did lose focus
                if (!m_copyToSlavesEnabled)
                    RestoreSlaves();
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Waiting for button release property
        /// </summary>
        public bool WaitingForButtonRelease
        {
            get
            {
                return m_waitingForButtonRelease;
            }
            set
            {
                // Only update when the value changes
				if (value != m_waitingForButtonRelease)
				{
					m_waitingForButtonRelease = value;
					Console.WriteLine("Waiting for release changed to " + value);


				}

				// This check runs on every set, even when the value is unchanged. In big picture
				// mode, once neither a wait nor an entry is pending, the UI controller stopped by
				// OnActivateForEntry is started again.
				if (!m_waitingForButtonRelease && !m_activatedForEntry)
				{
					if (GSLauncherForm.Instance.BigPictureModeEnabled)
					{
						// To be safe, this will prevent some case where inputs could be left disabled
						UIController.GSUIController.Instance.Start();
					}
				}
				
            }
        }

        /// <summary>
        /// Updates the input set bound to this control based on user entries
        /// </summary>
        /// <returns>True if everything went well, false if there was a failure (usually bad input string)</returns>
        public bool UpdateConfig()
        {
            // Ignore wrongly set up config windows
            if (!HasValidSettings)
                return false;

            // Assign new settings
            if (m_inputSet != null)
            {
                // Go through alternatives
                for (int i = 0; i < m_textBoxes.Count && i < m_inputSet.Inputs.Count; ++i)
                {
                    // Convert input strings to actual values
                    string sInputString = GSInputConverter.FriendlyStringToInputString(m_textBoxes[i].Text);
                    // The loop stops at the shorter of the box list and the input list. In summary
                    // mode, which creates no boxes, nothing is written.
                    float fTrigger;
                    object newInput = GSInputConverter.GetControlInputFromString(sInputString, out fTrigger);

                    // Store them in place
                    m_inputSet.Inputs[i] = newInput;
                    // Triggers must be at least as long as Inputs, because the same index is
                    // written in both lists.
                    m_inputSet.Triggers[i] = fTrigger;
                }

                // Copy to config of all slaves
                if (m_copyToSlavesEnabled)
                {
                    // Each slave's lists are replaced wholesale with the master's. The slave's
                    // count and CanModify flags then follow the master.
                    foreach (GSInputSetUserControl slaveInputSet in m_slavedInputSets)
                    {
                        CopyToInputSet(slaveInputSet.m_inputSet, m_inputSet);
                    }
                }
            }

            // False is returned only when HasValidSettings is false. A null input set still
            // returns true with nothing written.
            return true;
        }

        /// <summary>
        /// Copies all the inputs from the master input set to the slave one. Slave is changed
        /// </summary>
        /// <param name="_slaveInputSet">The slave input set</param>
        /// <param name="_inputSet">The master input set</param>
        private void CopyToInputSet(GSControlInputSet _slaveInputSet, GSControlInputSet _inputSet)
        {
            // Clear current configuration
            _slaveInputSet.Clear();

            // Copy new config
            _slaveInputSet.Inputs.AddRange(_inputSet.Inputs);
            // The three lists are appended in the same order, so index i names the same
            // alternative in each list.
            _slaveInputSet.Triggers.AddRange(_inputSet.Triggers);
            _slaveInputSet.CanModify.AddRange(_inputSet.CanModify);
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Get the textbox that currently has the focus
        /// </summary>
        public TextBox GetCurrentControlTextbox()
        {
            foreach(TextBox textBox in m_textBoxes)
            {
                if(textBox.Focused)
                    return textBox;
            }

            // Null is returned when focus is outside this control's boxes.
            return null;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Remove all the duplicated inputs
        /// </summary>
        public void RemoveDuplicateInputs(TextBox _source)
        {
            // Ignore empty source
            if(_source == null || string.IsNullOrEmpty(_source.Text) || m_readOnly)
                return;

            // Remove all the others duplicated inputs
            string sourceText = _source.Text;
            // Matching is on display text, so two inputs that render the same are treated as
            // duplicates. The source may belong to another control; it is skipped only by
            // reference.
            bool inputChanged = false;
            bool hasValidInputs = false;

            foreach(TextBox textBox in m_textBoxes)
            {
                // Suppress duplication value to the other textbox
                if(_source != textBox && textBox.Text == sourceText)
                { 
                    textBox.Text = "";
                    inputChanged = true;
                }
                        
                // Compute valid input values                
                if (!string.IsNullOrEmpty(textBox.Text))
                    hasValidInputs = true;

                UpdateTextBoxBackground(textBox);
            }

            // The flag is recomputed from every box, including the source when it is one of this
            // control's.
            m_hasValidSettings = hasValidInputs;

            // The event fires only when a box was cleared, not when nothing matched.
            if (inputChanged && InputValueChanged != null)
                InputValueChanged(this, new EventArgs());
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Convert the game summary to each individual inputs
        /// </summary>
        /// <param name="_summary">The summary</param>
        private string[] GetInputsFromSummary(string _summary)
        {
            // For example, "A / B" gives ["A", "B"]. RemoveEmptyEntries drops the piece between
            // two adjacent slashes, but a piece of only spaces survives and trims to an empty
            // string, so "A / / B" gives ["A", "", "B"].
            string[] splitArray= _summary.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> splittedArray = new System.Collections.Generic.List<string>();

            // Trim the split result
            foreach(string split in splitArray)
            {
                string splitTrimmed = split.Trim();
                splittedArray.Add(splitTrimmed);
            }

            return splittedArray.ToArray();
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Tells if the last textbox has been doubleclicked
        /// </summary>
        public bool IsActivatedForEntry()
        {
            // Not needed if we don't really require the activation
            if (!GSControlsUserControl.ControlRequireActivation)
                return true;

            // When activation is required, only OnActivateForEntry sets this flag, from a
            // double-click or an A press on the box.
            return m_activatedForEntry;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Update the controls depending on input sets updated
        /// </summary>
        private void UpdateControls()
        {
            SuspendLayout();

            // Clear old stuff
            m_textBoxes.Clear();
            // Rebuilding discards the current boxes. Any text not yet stored by UpdateConfig is
            // lost, and each property setter that calls this triggers that loss.
            foreach (Control control in Controls.Cast<Control>().ToArray())
            {
                if (control != m_label) control.Dispose();
            }
            Controls.Clear();
            
            // Add label displaying the name
            UpdateControlNameTitle();
            // m_label is created once and re-added after every clear.
            Controls.Add(m_label);

            // Add the text boxes
            int xOffset = 100;
            if (m_inputSet != null)
            {
                // Show summary when in read only mode and when there are too many inputs to show
                if( m_readOnly && m_inputSet.Inputs.Count > m_maxEditableControls)
                {
                    // Summary mode is used only when the control is read-only and the set has more
                    // than m_maxEditableControls alternatives. It creates no boxes, so
                    // HasValidSettings becomes false.
                    AddInputSummaryLabel(xOffset);
                }
                // Or show the editable textboxes
                else
                {
                    FillWithTextBoxes(xOffset);
                }
            }

            ResumeLayout();

            // Update the state
            UpdateValidSettingsStatus();
        }

        /// <summary>
        /// Update the name title
        /// </summary>
        private void UpdateControlNameTitle()
        {
            if (m_config == null)
            {
                // Without a config, the title is empty.
                m_label.Text = "";
            }
            else
            {
                string strId = m_config.GetControlName(m_gameControl);
                // ResourceManager.GetString returns null for a missing name, and null concatenates
                // as empty.
                string nameTitle = global::BravaFen.Properties.Resources.ResourceManager.GetString(strId, System.Globalization.CultureInfo.CurrentUICulture);

                // Displayed the slaved controls with the its name
                if (m_copyToSlavesEnabled)
                {
                    foreach (GSInputSetUserControl slave in m_slavedInputSets)
                    {
                        strId = m_config.GetControlName(slave.m_gameControl);
                        string slaveName = global::BravaFen.Properties.Resources.ResourceManager.GetString(strId, System.Globalization.CultureInfo.CurrentUICulture);
                        // For example, a master named A with slaves B and C shows "A \ B \ C".
                        nameTitle = nameTitle + " \\ " + slaveName;
                    }
                }

                m_label.Text = nameTitle;
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Add a field displaying the summary of the game controls instead of individual input fields
        /// </summary>
        /// <param name="_xOffset">The horizontal offset to displayed this control</param>
        private void AddInputSummaryLabel(int _xOffset)
        {
            // A new label is made on each rebuild; the previous one was removed by Controls.Clear.
            m_labelInputSummary = new Label();
            int numInput = 0;

            if (m_inputSet != null)
                numInput = m_inputSet.Inputs.Count;

            string alternativeInputs = "";
            for (int i = 0; i < numInput; ++i)
            {
                // Convert to friendly string 
                string inputString = GSInputConverter.GetInputString(m_inputSet.Inputs[i], m_inputSet.Triggers[i]);
                // Each alternative is rendered with the trigger value at the same index.
                inputString = GSInputConverter.InputStringToFriendlyString(inputString);

                alternativeInputs += inputString;
                // Every entry gets the 3-character separator, and the last one is trimmed after
                // the loop. Inputs X and Y build "X / Y / " and end as "X / Y".
                alternativeInputs += " / ";
            }

            // Remove trailing
            if(alternativeInputs.Length > 0)
                alternativeInputs = alternativeInputs.Substring(0, alternativeInputs.Length - 3);
 
            // Put a little label
            m_labelInputSummary.Location = new Point(_xOffset, 0);
            m_labelInputSummary.AutoSize = true;
            m_labelInputSummary.Text = alternativeInputs;
            Controls.Add(m_labelInputSummary);

            // The width is the 100-pixel name offset plus the auto-sized label width plus a
            // 5-pixel margin.
            Width = _xOffset + m_labelInputSummary.Width + 5;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Fill the control with editable textbox input fields
        /// </summary>
        /// <param name="_xOffset">The horizontal offset to displayed this control</param>
        private void FillWithTextBoxes(int _xOffset)
        {
            Point textBoxLocation = new Point(_xOffset, 0);
            int numInput = 0;

            // Set the textbox number
            if (m_inputSet != null)
            {
                // In editable mode, the input set itself is padded with uninitialized alternatives
                // up to the limit. A set of 1 with the default limit of 2 ends with 2 entries. A
                // longer set keeps its extra entries, but only the first m_maxEditableControls get
                // boxes.
                if (m_readOnly)
                {
                    // When reached through UpdateControls, a read-only set here never exceeds the
                    // limit, since larger sets go to the summary label.
                    numInput = System.Math.Min(m_inputSet.Inputs.Count, m_maxEditableControls);
                }
                else
                {
                    // Initialize input sets that were not yet initialized
                    if (m_inputSet.Inputs.Count < m_maxEditableControls)
                        m_inputSet.AddUninitializedAlternatives(m_maxEditableControls - m_inputSet.Inputs.Count, true);

                    numInput = m_maxEditableControls;
                }
            }

            // Create all the textboxes
            int textBoxWidth = 220;
            int textBoxHeight = 20;
            Size textBoxSize = new Size(textBoxWidth, textBoxHeight);
            for (int i = 0; i < numInput; ++i)
            {
                TextBox textBox = new TextBox();
                textBox.Size = textBoxSize;
                textBox.Location = textBoxLocation;
                textBox.TextAlign = HorizontalAlignment.Center;

                SetTextBoxTextFromInput(i, textBox);
                UpdateTextBoxBackground(textBox);

                textBox.KeyDown += OnTextBox_KeyDown;
                textBox.KeyUp += OnTextBox_KeyUp;
                textBox.LostFocus += OnTextBox_LostFocus;
                textBox.DoubleClick += OnTextBox_DoubleClick;
                // ReadOnly stops typed characters from being inserted. The text changes only
                // through code in the key and button handlers.
                textBox.ReadOnly = true;
                // CanModify must have an entry for every displayed index. A disabled box is
                // skipped by the key handlers and by TrySetPressedButtonInput.
                textBox.Enabled = m_inputSet.CanModify[i];

                // Get ready to display the textbox
                m_textBoxes.Add(textBox);

                // Get ready to display the next textbox
                textBoxLocation = new Point(textBoxLocation.X + textBoxWidth + 5, textBoxLocation.Y);
            }

            // For example, with the default two boxes the width is 100 + 2 × (220 + 5) = 550,
            // which includes the 5-pixel gap after the last box.
            Width = textBoxLocation.X; // At this point, textBoxLocation was incremented by all text boxes widths

            // Add controls
            Controls.AddRange(m_textBoxes.ToArray());
        }

        /// <summary>
        /// Sets the textbox text from the numInput input set from the m_inputSet
        /// </summary>
        /// <param name="_numInput">The number of the input inside the input set</param>
        /// <param name="_textBox">The textbox to modify with the input</param>
        private void SetTextBoxTextFromInput(int _numInput, TextBox _textBox)
        {
            if(m_inputSet.IsInputDefined(_numInput))
            {
                string inputString = GSInputConverter.GetInputString(m_inputSet.Inputs[_numInput], m_inputSet.Triggers[_numInput]);
                _textBox.Text = GSInputConverter.InputStringToFriendlyString(inputString);
            }
            else
            {
                _textBox.Text = ""; // Uninitialized
            }
        }

        /// <summary>
        /// Update the state of the valid settings flag, based in current content of this control
        /// </summary>
        private void UpdateValidSettingsStatus()
        {
            // Default to true
            m_hasValidSettings = true;

            // Settings are valid only when at least one input is defined
            bool oneTextIsNotEmpty = false;

            foreach (TextBox textBox in m_textBoxes)
            {
                if (!string.IsNullOrEmpty(textBox.Text))
                {
                    oneTextIsNotEmpty = true;
                }
            }

            // With no boxes, as in summary mode, the result is false.
            m_hasValidSettings = oneTextIsNotEmpty;
        }

        //------------------------------------------------------------------------------
        // Internal colors for textbox background color
        static Color s_emptyInputTextBoxColor = System.Drawing.SystemColors.Info;
        static Color s_definedInputTextBoxColor = System.Drawing.SystemColors.Control;

        /// <summary>
        /// Update a textbox background reflecting its content
        /// </summary>
        /// <param name="_textBox">The textbox to update</param>
        private static void UpdateTextBoxBackground(TextBox _textBox)
        {        
            // Input is not defined
            if(string.IsNullOrEmpty(_textBox.Text))
            {
                // An empty box uses the Info colour to mark an unbound slot. OnActivateForEntry
                // overrides this with Window while capturing.
                _textBox.BackColor = s_emptyInputTextBoxColor;
            }
            // Input is defined
            else
            {
                _textBox.BackColor = s_definedInputTextBoxColor;
            }
        }

        /// <summary>
        /// Check if a control is disabled
        /// </summary>
        /// <param name="_control">The control to check</param>
        /// <returns></returns>
        private static bool IsControlDisabled(object _control)
        {
            Control control = _control as Control;
            if(control != null)
            {
                return !control.Enabled;
            }

            // A sender that is not a Control counts as enabled.
            return false;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Clear all the inputs displayed in slaved textboxes
        /// </summary>
        private void ClearSlaveDisplayedInputs()
        {
            foreach (GSInputSetUserControl slave in m_slavedInputSets)
            {
                // Only the display text is cleared. The slave input sets keep their values until
                // UpdateConfig copies over them.
                slave.ClearDisplayedInputs();
                slave.UpdateValidSettingsStatus();
            }
        }

        /// <summary>
        /// Clear only displayed inputs
        /// </summary>
        private void ClearDisplayedInputs()
        {
            foreach (TextBox textBox in m_textBoxes)
            {
                textBox.Text = ""; // Uninitialized
                UpdateTextBoxBackground(textBox); // Backcolor update
            }
        }

        /// <summary>
        /// Restore related windows
        /// </summary>
        private void RestoreSlaves()
        {
            foreach (GSInputSetUserControl slave in m_slavedInputSets)
            {
                slave.Restore();
            }

            // The slaves now show their stored inputs again. This control's bindings are passed to
            // the parent's duplicate removal so that matching text in other rows is cleared.
            var gsControlsUserControl = Parent as GSControlsUserControl;
            if (gsControlsUserControl != null && !gsControlsUserControl.DuplicatesAllowed)
            {
                foreach (var textBox in m_textBoxes)
                {
                    if (textBox.Text != "")
                    {
                        gsControlsUserControl.RemoveDuplicatedInputs(textBox);
                    }
                }
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Restore this window from its input set
        /// </summary>
        private void Restore()
        {
            // Get the valid inputs number
            int numInput = m_inputSet == null ? 0 : m_inputSet.Inputs.Count;

            // Replace textboxes
            for (int i = 0; i < numInput; ++i)
            {
                // Only boxes that have a matching input are rewritten. Boxes beyond the input
                // count keep their current text.
                if (i < m_textBoxes.Count)
                {
                    TextBox textBox = m_textBoxes[i];
                    SetTextBoxTextFromInput(i, textBox);
                    UpdateTextBoxBackground(textBox); // Backcolor update
                }
            }

            // Update become valid setting state
            UpdateValidSettingsStatus();
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Prepare the textbox for input sets based on the activation boolean
        /// </summary>
        /// <param name="_textBox">The textbox to activate for entry</param>
        /// <param name="_bActivate">True if you want to enable input sets prepare</param>
        private void OnActivateForEntry(TextBox _textBox, bool _bActivate)
        {
            // Enable entry
            m_activatedForEntry = _bActivate;

			Console.WriteLine("OnActivateForEntry : set to " + _bActivate);	

            // Activation sets the wait flag without going through the property, so the setter's
            // restart check does not run here.
            if(_bActivate)
            { 
                // Change the background color of the textbox
                _textBox.BackColor = System.Drawing.SystemColors.Window; // Blank white
       
                // The next input button release will unactivate the control
                m_waitingForButtonRelease = true;

                // This is paired with the Start in the WaitingForButtonRelease setter.
                // Deactivating through this method never restarts the controller.
                if (GSLauncherForm.Instance.BigPictureModeEnabled)
                {
                    // Stop the remapping controls
                    UIController.GSUIController.Instance.Stop();
                }            
            }
            else
            {
                //  Reset to the default background
                UpdateTextBoxBackground(_textBox);
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Lost focus function
        /// </summary>
        private void OnTextBox_LostFocus(object sender, EventArgs e)
        {
            // Deactivate modification
            if (GSControlsUserControl.ControlRequireActivation)
                OnActivateForEntry(sender as TextBox, false);
        }

        /// <summary>
        /// Double click function
        /// </summary>
        private void OnTextBox_DoubleClick(object sender, EventArgs e)
        {
			// Activate modification
            if(GSControlsUserControl.ControlRequireActivation)
				OnActivateForEntry(sender as TextBox, true);
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Key up function
        /// </summary>
        private void OnTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Ignore disabled textboxes
            if (IsControlDisabled(sender))
                return;
        
            // Ignore tab keys because otherwise, it changes the input
            if(e.KeyData == Keys.Tab)
                return;

            // Without activation, a key release changes nothing in this control.
            if (!IsActivatedForEntry())
            {
                if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
                {
                    return;
                }
            }
            else
            {
                // Ignore if it's waiting for release (Do not continue the code to make sure we display the right button)
                if(IsWaitingForRelease())
                {
                    // This method never clears the wait flag. Until WaitingForButtonRelease is set
                    // false, key releases are ignored and the box keeps the text KeyDown wrote.
                    return;
                }

                // When activation is required, deactivating here means a further key release does
                // nothing until the box is activated again.
                OnActivateForEntry(sender as TextBox, false);

                // The m_strLastInputyKeyText is set from the KeyDown() function in which it is guaranteed that we have a valid string
                // So we just use it for display now
                foreach (var textBox in m_textBoxes)
                {
                    if (sender == textBox)
                    {
                        // This shows the key KeyDown scanned, not e.KeyCode. It is empty when
                        // KeyDown could not name the key.
                        textBox.Text = m_strLastInputyKeyText;

                        // Remove all the duplicated inputs for the others textboxes on duplicating inputs not allowed
                        var gsControlsUserControl = Parent as GSControlsUserControl;
                        // The parent clears this binding from its other rows only when it
                        // disallows duplicates.
                        if (gsControlsUserControl != null && !gsControlsUserControl.DuplicatesAllowed)
                        {
                            gsControlsUserControl.RemoveDuplicatedInputs(textBox);
                        }

                        // Because of this return, the UpdateValidSettingsStatus call below runs
                        // only when the sender is not one of this control's boxes.
                        return; // We will now wait for button release, so do not reset to back to original!
                    }
                }

                // In other cases, just update the valid settings state
                UpdateValidSettingsStatus();               
            }

        }

        /// <summary>
        /// KeyDown writes this and KeyUp reads it. It holds friendly display text, not the engine
        /// string.
        /// </summary>
        string m_strLastInputyKeyText = "";
        private bool m_hasValidSettings = false;
		int m_maxEditableControls = GSControlsConfig.DEFAULT_INPUT_NUM_ALTERNATIVES; // By default, as many as a default set holds, to preserve old sets configurations
        private List<TextBox> m_textBoxes = new List<TextBox>(); //!< Buttons/Keys association textboxes
        bool m_readOnly = false;
        GSControlsConfig m_config = null;

        Label m_label = new Label(); //!< Display the game control it's associated with;
        Label m_labelInputSummary = null; //!< Displays a little summary of the inputs
        GSControlInputSet m_inputSet = null; //!< The input set associated with this control
        GSControlsConfig.eGameControls m_gameControl = GSControlsConfig.eGameControls.None;  //!< The input id
        private List<GSInputSetUserControl> m_slavedInputSets = new List<GSInputSetUserControl>(); //!< List of config windows that need to inherit from this config

        bool m_copyToSlavesEnabled = false;
        /// <summary>
        /// These two flags together decide when the UI controller is restarted; see the
        /// WaitingForButtonRelease setter.
        /// </summary>
        private bool m_activatedForEntry = false; // In entry mode
        private bool m_waitingForButtonRelease = false; // In entry mode
        #region Api Disabling Keyboard
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(Keys vKey);

        /// <summary>
        /// Proper event that derived class can override
        /// </summary>
        public event EventHandler InputValueChanged = null;

        // Helper function to translate Virtual Key codes
        private Keys MapSB_to_VK(GSControlsConfig.eSBInput _sbkey)
        {
            // Several codes map to the same Keys value. For example, SB_KEY_NUMPADMINUS and
            // SB_KEY_SUBTRACT both give Keys.Subtract, and SB_KEY_BACK and SB_KEY_BACKSPACE both
            // give Keys.Back. For such a key, the scan in OnTextBox_KeyDown records whichever code
            // has the lower numeric value. Any code without a case maps to Keys.None.
            switch (_sbkey)
            {
                case GSControlsConfig.eSBInput.SB_KEY_ESCAPE:
                    {
                        return Keys.Escape;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_1:
                    {
                        return Keys.D1;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_2:
                    {
                        return Keys.D2;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_3:
                    {
                        return Keys.D3;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_4:
                    {
                        return Keys.D4;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_5:
                    {
                        return Keys.D5;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_6:
                    {
                        return Keys.D6;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_7:
                    {
                        return Keys.D7;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_8:
                    {
                        return Keys.D8;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_9:
                    {
                        return Keys.D9;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_0:
                    {
                        return Keys.D0;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_MINUS:
                    {
                        return Keys.OemMinus;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_EQUALS:
                    {
                        return Keys.Oemplus;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_BACK:
                    {
                        return Keys.Back;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_TAB:
                    {
                        return Keys.Tab;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_Q:
                    {
                        return Keys.Q;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_W:
                    {
                        return Keys.W;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_E:
                    {
                        return Keys.E;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_R:
                    {
                        return Keys.R;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_T:
                    {
                        return Keys.T;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_Y:
                    {
                        return Keys.Y;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_U:
                    {
                        return Keys.U;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_I:
                    {
                        return Keys.I;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_O:
                    {
                        return Keys.O;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_P:
                    {
                        return Keys.P;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_LBRACKET:
                    {
                        return Keys.OemOpenBrackets;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_RBRACKET:
                    {
                        return Keys.OemCloseBrackets;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_RETURN:
                    {
                        return Keys.Return;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_LCONTROL:
                    {
                        return Keys.LControlKey;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_A:
                    {
                        return Keys.A;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_S:
                    {
                        return Keys.S;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_D:
                    {
                        return Keys.D;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F:
                    {
                        return Keys.F;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_G:
                    {
                        return Keys.G;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_H:
                    {
                        return Keys.H;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_J:
                    {
                        return Keys.J;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_K:
                    {
                        return Keys.K;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_L:
                    {
                        return Keys.L;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_SEMICOLON:
                    {
                        return Keys.OemSemicolon;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_APOSTROPHE:
                    {
                        return Keys.OemQuotes;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_LSHIFT:
                    {
                        return Keys.LShiftKey;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_BACKSLASH:
                    {
                        return Keys.OemPipe;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_Z:
                    {
                        return Keys.Z;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_X:
                    {
                        return Keys.X;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_C:
                    {
                        return Keys.C;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_V:
                    {
                        return Keys.V;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_B:
                    {
                        return Keys.B;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_N:
                    {
                        return Keys.N;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_M:
                    {
                        return Keys.M;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_COMMA:
                    {
                        return Keys.Oemcomma;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_PERIOD:
                    {
                        return Keys.OemPeriod;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_RSHIFT:
                    {
                        return Keys.RShiftKey;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_MULTIPLY:
                    {
                        return Keys.Multiply;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_LMENU:
                    {
                        return Keys.LMenu;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_SPACE:
                    {
                        return Keys.Space;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_CAPITAL:
                    {
                        return Keys.Capital;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F1:
                    {
                        return Keys.F1;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F2:
                    {
                        return Keys.F2;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F3:
                    {
                        return Keys.F3;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F4:
                    {
                        return Keys.F4;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F5:
                    {
                        return Keys.F5;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F6:
                    {
                        return Keys.F6;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F7:
                    {
                        return Keys.F7;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F8:
                    {
                        return Keys.F8;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F9:
                    {
                        return Keys.F9;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F10:
                    {
                        return Keys.F10;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMLOCK:
                    {
                        return Keys.NumLock;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_SCROLL:
                    {
                        return Keys.Scroll;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD7:
                    {
                        return Keys.NumPad7;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD8:
                    {
                        return Keys.NumPad8;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD9:
                    {
                        return Keys.NumPad9;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_SUBTRACT:
                    {
                        return Keys.Subtract;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD4:
                    {
                        return Keys.NumPad4;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD5:
                    {
                        return Keys.NumPad5;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD6:
                    {
                        return Keys.NumPad6;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_ADD:
                    {
                        return Keys.Add;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD1:
                    {
                        return Keys.NumPad1;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD2:
                    {
                        return Keys.NumPad2;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD3:
                    {
                        return Keys.NumPad3;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPAD0:
                    {
                        return Keys.NumPad0;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_DECIMAL:
                    {
                        return Keys.Decimal;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F11:
                    {
                        return Keys.F11;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F12:
                    {
                        return Keys.F12;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F13:
                    {
                        return Keys.F13;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F14:
                    {
                        return Keys.F14;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_F15:
                    {
                        return Keys.F15;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_KANA:
                    {
                        return Keys.KanaMode;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_CONVERT:
                    {
                        return Keys.IMEConvert;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NOCONVERT:
                    {
                        return Keys.IMENonconvert;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_PREVTRACK:
                    {
                        return Keys.MediaPreviousTrack;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_AT:
                    {
                        return Keys.Attn;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_KANJI:
                    {
                        return Keys.HanjaMode;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_STOP:
                    {
                        return Keys.MediaStop;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NEXTTRACK:
                    {
                        return Keys.MediaNextTrack;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_RCONTROL:
                    {
                        return Keys.RControlKey;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_MUTE:
                    {
                        return Keys.VolumeMute;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_PLAYPAUSE:
                    {
                        return Keys.Pause;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_MEDIASTOP:
                    {
                        return Keys.MediaStop;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_VOLUMEDOWN:
                    {
                        return Keys.VolumeDown;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_VOLUMEUP:
                    {
                        return Keys.VolumeUp;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_WEBHOME:
                    {
                        return Keys.BrowserHome;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_DIVIDE:
                    {
                        return Keys.Divide;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_RMENU:
                    {
                        return Keys.RMenu;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_PAUSE:
                    {
                        return Keys.Pause;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_HOME:
                    {
                        return Keys.Home;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_UP:
                    {
                        return Keys.Up;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_PRIOR:
                    {
                        return Keys.Prior;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_LEFT:
                    {
                        return Keys.Left;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_RIGHT:
                    {
                        return Keys.Right;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_END:
                    {
                        return Keys.End;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_DOWN:
                    {
                        return Keys.Down;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NEXT:
                    {
                        return Keys.Next;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_INSERT:
                    {
                        return Keys.Insert;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_DELETE:
                    {
                        return Keys.Delete;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_LWIN:
                    {
                        return Keys.LWin;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_RWIN:
                    {
                        return Keys.RWin;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_APPS:
                    {
                        return Keys.Apps;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_SLEEP:
                    {
                        return Keys.Sleep;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_WEBSEARCH:
                    {
                        return Keys.BrowserSearch;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_WEBFAVORITES:
                    {
                        return Keys.BrowserFavorites;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_WEBREFRESH:
                    {
                        return Keys.BrowserRefresh;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_WEBSTOP:
                    {
                        return Keys.BrowserStop;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_WEBFORWARD:
                    {
                        return Keys.BrowserForward;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_WEBBACK:
                    {
                        return Keys.BrowserBack;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_MAIL:
                    {
                        return Keys.LaunchMail;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_MEDIASELECT:
                    {
                        return Keys.SelectMedia;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_BACKSPACE:
                    {
                        return Keys.Back;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_LALT:
                    {
                        return Keys.Alt;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_CAPSLOCK:
                    {
                        return Keys.Capital;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPADMINUS:
                    {
                        return Keys.Subtract;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPADPLUS:
                    {
                        return Keys.Add;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPADPERIOD:
                    {
                        return Keys.OemPeriod;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_NUMPADSLASH:
                    {
                        return Keys.Divide;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_RALT:
                    {
                        return Keys.Alt;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_UPARROW:
                    {
                        return Keys.Up;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_PGUP:
                    {
                        return Keys.Prior;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_LEFTARROW:
                    {
                        return Keys.Left;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_RIGHTARROW:
                    {
                        return Keys.Right;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_DOWNARROW:
                    {
                        return Keys.Down;
                    }
                case GSControlsConfig.eSBInput.SB_KEY_PGDN:
                    {
                        return Keys.Next;
                    }
                default:
                    {
                        return Keys.None;
                    }
            }
        }

        /// <summary>
        /// Acts only once the box is activated for entry, or always when activation is not
        /// required. The captured friendly string is kept in m_strLastInputyKeyText so the matching
        /// KeyUp can write it again.
        /// </summary>
        private void OnTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (IsControlDisabled(sender))
            {
                return;
            }

            // Ignore if no input was set
            if (!IsActivatedForEntry())
                return;

            // Refresh the inputs state
            byte[] keyState = new byte[256];
            // Accessing Handle creates the window handle if it does not exist yet.
            GSControlsConfig.UpdateInputsState(Handle);
            GSControlsConfig.GetInGameKeysState(keyState, keyState.Length);

            // Get the valid keycode
            GSControlsConfig.eSBInput dinputKeyCode = GSControlsConfig.eSBInput.SB_KEY_NONE;
            // Only codes 0 to 159 are scanned, so an input code of 160 or more can never be
            // captured from the keyboard here. The loop stops at the first pressed key, so when
            // several keys are held the lowest code is recorded.
            for (int i = 0; i < (int)GSControlsConfig.eSBInput.SB_KEY_END_MARKER; i++)
            {
                GSControlsConfig.eSBInput sbKeyCode = (GSControlsConfig.eSBInput)i;

                // For some reason C# has a problem with extended keys so need to map keys via VK_
                System.Windows.Forms.Keys vk = MapSB_to_VK(sbKeyCode);
                // GetAsyncKeyState sets the high bit (0x8000) while the key is down at the moment
                // of the call, so this reads live keyboard state rather than the key carried by
                // the event.
                if ((GetAsyncKeyState(vk) & 0x8000) != 0)
                {
                    dinputKeyCode = sbKeyCode;
                    break;
                }
            }
    
            // Set the engine specific string value of the input
            m_strLastInputyKeyText = "";
            {
                bool bInputSet = false;
                string inputString = GSInputConverter.GetInputString(dinputKeyCode);

                // Display friendly string
                string friendlyString = GSInputConverter.InputStringToFriendlyString(inputString);

                // When the converter gives null, no box changes and no event is raised.
                if (friendlyString != null)
                {
                    // Set value to other textboxes than current sender
                    foreach (TextBox textBox in m_textBoxes)
                    {
                        // Display the control if we're entering input
                        if (sender == textBox)
                        {
                            // The text goes into both the box and the field because KeyUp rewrites
                            // the box from the field.
                            textBox.Text = friendlyString;
                            m_strLastInputyKeyText = friendlyString;
                            bInputSet = true;
                        }
                        // Reset other text boxes on duplicates
                        else if (textBox.Text == friendlyString)
                        {
                            // This keeps one copy of a binding within this control. Other rows are
                            // cleared through the parent on KeyUp.
                            textBox.Text = ""; // Uninitialized
                            bInputSet = true;
                        }

                        UpdateTextBoxBackground(textBox);
                    }

                    // This runs after the loop so that a box cleared as a duplicate is counted as
                    // empty.
                    UpdateValidSettingsStatus();
                }

                // Notify that there was modifications
                if (bInputSet && InputValueChanged != null)
                    InputValueChanged(this, new EventArgs());
            }
        }
        #endregion

        //------------------------------------------------------------------------------
        /// <summary>
        /// On button A input set, we want to set this input to the selected textbox
        /// </summary>
        /// <param name="_button"></param>
        internal bool TrySetPressedButtonInput(GSControlsConfig.eButton _button)
        {
            // Check if we get a textbox
            TextBox textBox = GetCurrentControlTextbox();
            // If no box of this control has focus, nothing is activated or bound.
            if (textBox == null)
                return false;

            // Try to set the button
            if (!IsActivatedForEntry())
            {
                // Only BUTTON_A activates a box. The wait flag is set directly, not through the
                // property, so the A press that activated the box is not bound as the new input.
                if (!IsWaitingForRelease() && _button == GSControlsConfig.eButton.BUTTON_A)
                {
                    OnActivateForEntry(textBox, true);

                    // Avoid rebinding one more time
                    m_waitingForButtonRelease = true;
                    Console.WriteLine("Activated for entry: Now waiting for release");
                }

                // Activating never binds anything, so this path always returns false.
                return false;
            }
            else
            {
                // Nothing to set if we're waiting for the release of the controller button
                if (IsWaitingForRelease())
                {
                    return false;
                }

                // Set engine specific inputs
                string inputString = GSInputConverter.GetInputString(_button);
                string friendlyString = GSInputConverter.InputStringToFriendlyString(inputString);

                Console.WriteLine("Set new input " + friendlyString);

                // The box is deactivated and the wait flag is set before the text changes. The
                // held button is therefore not bound a second time.
                OnActivateForEntry(textBox, false);

                m_waitingForButtonRelease = true;
                Console.WriteLine("Activated for entry set to false : Waiting for release");

                // Set current textbox text value if enabled and not the same as current value
                if (textBox.Enabled && textBox.Text != friendlyString)
                {
                    // True is returned only when the text actually changes. Binding the button the
                    // box already shows, or a disabled box, returns false even though entry mode
                    // has ended.
                    textBox.Text = friendlyString;

                    // Valid input
                    return true;
                }
            }

            // Not a valid input
            return false;
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Tells if this control is in wait after modification mode
        /// </summary>
        public bool IsWaitingForRelease()
        {
            // When activation is not required, the wait flag is ignored and this always returns
            // false.
            return GSControlsUserControl.ControlRequireActivation && m_waitingForButtonRelease;
        }
    }
}
