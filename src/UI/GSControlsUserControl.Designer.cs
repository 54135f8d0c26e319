using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;

namespace BravaFen.UI
{
    public partial class GSControlsUserControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                m_timer.Dispose();
                m_controllerStatusTimer.Dispose();
                m_editToolTip.Dispose();
                m_saveToolTip.Dispose();
                m_removeToolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSControlsUserControl));
            this.m_resetDefaultButton = new System.Windows.Forms.Button();
            this.m_microsoftTrademarkMessage = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonRemoveLayout = new System.Windows.Forms.Button();
            this.buttonSaveAsNewLayout = new System.Windows.Forms.Button();
            this.buttonResetToLastSaved = new System.Windows.Forms.Button();
            this.radioButtonCustomLayout = new System.Windows.Forms.RadioButton();
            this.radioButtonPredefinedLayout = new System.Windows.Forms.RadioButton();
            this.checkBoxGameController = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyboard = new System.Windows.Forms.CheckBox();
            this.labelCustomizeInfo = new System.Windows.Forms.Label();
            this.buttonCustomizeLayout = new System.Windows.Forms.Button();
            this.comboBoxPredefinedLayouts = new System.Windows.Forms.ComboBox();
            this.buttonConfigureGameController = new System.Windows.Forms.Button();
            this.labelCompatibleControlerDetected = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxSwapSticks = new System.Windows.Forms.CheckBox();
            this.comboBoxInputGameMode = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxForceFeedback = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_resetDefaultButton
            // 
            this.m_resetDefaultButton.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.m_resetDefaultButton, "m_resetDefaultButton");
            this.m_resetDefaultButton.Name = "m_resetDefaultButton";
            this.m_resetDefaultButton.UseVisualStyleBackColor = true;
            this.m_resetDefaultButton.Click += new System.EventHandler(this.OnResetDefaultButton_Click);
            // 
            // m_microsoftTrademarkMessage
            // 
            this.m_microsoftTrademarkMessage.BackColor = System.Drawing.SystemColors.Control;
            this.m_microsoftTrademarkMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.m_microsoftTrademarkMessage, "m_microsoftTrademarkMessage");
            this.m_microsoftTrademarkMessage.ForeColor = System.Drawing.SystemColors.WindowFrame;
            this.m_microsoftTrademarkMessage.Name = "m_microsoftTrademarkMessage";
            this.m_microsoftTrademarkMessage.ReadOnly = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonRemoveLayout);
            this.groupBox1.Controls.Add(this.buttonSaveAsNewLayout);
            this.groupBox1.Controls.Add(this.buttonResetToLastSaved);
            this.groupBox1.Controls.Add(this.radioButtonCustomLayout);
            this.groupBox1.Controls.Add(this.m_resetDefaultButton);
            this.groupBox1.Controls.Add(this.radioButtonPredefinedLayout);
            this.groupBox1.Controls.Add(this.checkBoxGameController);
            this.groupBox1.Controls.Add(this.checkBoxKeyboard);
            this.groupBox1.Controls.Add(this.labelCustomizeInfo);
            this.groupBox1.Controls.Add(this.buttonCustomizeLayout);
            this.groupBox1.Controls.Add(this.comboBoxPredefinedLayouts);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonRemoveLayout
            // 
            this.buttonRemoveLayout.BackgroundImage = global::BravaFen.Properties.Resources.deletered;
            resources.ApplyResources(this.buttonRemoveLayout, "buttonRemoveLayout");
            this.buttonRemoveLayout.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.buttonRemoveLayout.Name = "buttonRemoveLayout";
            this.buttonRemoveLayout.UseVisualStyleBackColor = true;
            this.buttonRemoveLayout.Click += new System.EventHandler(this.buttonRemoveLayout_Click);
            // 
            // buttonSaveAsNewLayout
            // 
            this.buttonSaveAsNewLayout.BackgroundImage = global::BravaFen.Properties.Resources.save;
            resources.ApplyResources(this.buttonSaveAsNewLayout, "buttonSaveAsNewLayout");
            this.buttonSaveAsNewLayout.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.buttonSaveAsNewLayout.Name = "buttonSaveAsNewLayout";
            this.buttonSaveAsNewLayout.UseVisualStyleBackColor = true;
            this.buttonSaveAsNewLayout.Click += new System.EventHandler(this.buttonSaveAsNewLayout_Click);
            // 
            // buttonResetToLastSaved
            // 
            this.buttonResetToLastSaved.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.buttonResetToLastSaved, "buttonResetToLastSaved");
            this.buttonResetToLastSaved.Name = "buttonResetToLastSaved";
            this.buttonResetToLastSaved.UseVisualStyleBackColor = true;
            this.buttonResetToLastSaved.Click += new System.EventHandler(this.buttonResetToLastSaved_Click);
            // 
            // radioButtonCustomLayout
            // 
            resources.ApplyResources(this.radioButtonCustomLayout, "radioButtonCustomLayout");
            this.radioButtonCustomLayout.Checked = true;
            this.radioButtonCustomLayout.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.radioButtonCustomLayout.Name = "radioButtonCustomLayout";
            this.radioButtonCustomLayout.TabStop = true;
            this.radioButtonCustomLayout.UseVisualStyleBackColor = true;
            this.radioButtonCustomLayout.CheckedChanged += new System.EventHandler(this.checkBoxCustomize_CheckedChanged);
            // 
            // radioButtonPredefinedLayout
            // 
            resources.ApplyResources(this.radioButtonPredefinedLayout, "radioButtonPredefinedLayout");
            this.radioButtonPredefinedLayout.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.radioButtonPredefinedLayout.Name = "radioButtonPredefinedLayout";
            this.radioButtonPredefinedLayout.UseVisualStyleBackColor = true;
            this.radioButtonPredefinedLayout.CheckedChanged += new System.EventHandler(this.checkBoxPredefinedLayout_CheckedChanged);
            // 
            // checkBoxGameController
            // 
            resources.ApplyResources(this.checkBoxGameController, "checkBoxGameController");
            this.checkBoxGameController.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.checkBoxGameController.Name = "checkBoxGameController";
            this.checkBoxGameController.UseVisualStyleBackColor = true;
            this.checkBoxGameController.CheckedChanged += new System.EventHandler(this.checkBoxGameController_CheckedChanged);
            // 
            // checkBoxKeyboard
            // 
            resources.ApplyResources(this.checkBoxKeyboard, "checkBoxKeyboard");
            this.checkBoxKeyboard.Checked = true;
            this.checkBoxKeyboard.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyboard.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.checkBoxKeyboard.Name = "checkBoxKeyboard";
            this.checkBoxKeyboard.UseVisualStyleBackColor = true;
            this.checkBoxKeyboard.CheckedChanged += new System.EventHandler(this.checkBoxKeyboard_CheckedChanged);
            // 
            // labelCustomizeInfo
            // 
            resources.ApplyResources(this.labelCustomizeInfo, "labelCustomizeInfo");
            this.labelCustomizeInfo.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.labelCustomizeInfo.Name = "labelCustomizeInfo";
            // 
            // buttonCustomizeLayout
            // 
            this.buttonCustomizeLayout.BackgroundImage = global::BravaFen.Properties.Resources.edit_yes;
            resources.ApplyResources(this.buttonCustomizeLayout, "buttonCustomizeLayout");
            this.buttonCustomizeLayout.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.buttonCustomizeLayout.Name = "buttonCustomizeLayout";
            this.buttonCustomizeLayout.UseVisualStyleBackColor = true;
            this.buttonCustomizeLayout.Click += new System.EventHandler(this.buttonCustomizeLayout_Click);
            // 
            // comboBoxPredefinedLayouts
            // 
            this.comboBoxPredefinedLayouts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxPredefinedLayouts, "comboBoxPredefinedLayouts");
            this.comboBoxPredefinedLayouts.FormattingEnabled = true;
            this.comboBoxPredefinedLayouts.Name = "comboBoxPredefinedLayouts";
            this.comboBoxPredefinedLayouts.SelectedIndexChanged += new System.EventHandler(this.comboBoxPredefinedLayouts_SelectedIndexChanged);
            // 
            // buttonConfigureGameController
            // 
            this.buttonConfigureGameController.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.buttonConfigureGameController, "buttonConfigureGameController");
            this.buttonConfigureGameController.Name = "buttonConfigureGameController";
            this.buttonConfigureGameController.UseVisualStyleBackColor = true;
            this.buttonConfigureGameController.Click += new System.EventHandler(this.buttonConfigureGameController_Click);
            // 
            // labelCompatibleControlerDetected
            // 
            resources.ApplyResources(this.labelCompatibleControlerDetected, "labelCompatibleControlerDetected");
            this.labelCompatibleControlerDetected.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelCompatibleControlerDetected.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.labelCompatibleControlerDetected.Name = "labelCompatibleControlerDetected";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = global::BravaFen.Properties.Resources.Controls_picture01;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackgroundImage = global::BravaFen.Properties.Resources.Attention;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBoxSwapSticks);
            this.groupBox3.Controls.Add(this.comboBoxInputGameMode);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.checkBoxForceFeedback);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxSwapSticks
            // 
            resources.ApplyResources(this.checkBoxSwapSticks, "checkBoxSwapSticks");
            this.checkBoxSwapSticks.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.checkBoxSwapSticks.Name = "checkBoxSwapSticks";
            this.checkBoxSwapSticks.UseVisualStyleBackColor = true;
            this.checkBoxSwapSticks.CheckedChanged += new System.EventHandler(this.checkBoxSwapSticks_CheckedChanged);
            // 
            // comboBoxInputGameMode
            // 
            this.comboBoxInputGameMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInputGameMode.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInputGameMode, "comboBoxInputGameMode");
            this.comboBoxInputGameMode.Name = "comboBoxInputGameMode";
            this.comboBoxInputGameMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxInputGameMode_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.label1.Name = "label1";
            // 
            // checkBoxForceFeedback
            // 
            resources.ApplyResources(this.checkBoxForceFeedback, "checkBoxForceFeedback");
            this.checkBoxForceFeedback.ImageKey = BravaFen.Properties.Resources.LinkCrow;
            this.checkBoxForceFeedback.Name = "checkBoxForceFeedback";
            this.checkBoxForceFeedback.UseVisualStyleBackColor = true;
            this.checkBoxForceFeedback.CheckedChanged += new System.EventHandler(this.checkBoxForceFeedback_CheckedChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.labelCompatibleControlerDetected);
            this.Controls.Add(this.buttonConfigureGameController);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_microsoftTrademarkMessage);
            this.Name = "GSControlsUserControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboBoxPredefinedLayouts;
        private System.Windows.Forms.Button buttonCustomizeLayout;
        private System.Windows.Forms.Button buttonResetToLastSaved;
        private System.Windows.Forms.Button buttonConfigureGameController;
        private System.Windows.Forms.Label labelCompatibleControlerDetected;
        private System.Windows.Forms.Label labelCustomizeInfo;
        private System.Windows.Forms.CheckBox checkBoxGameController;
        private System.Windows.Forms.CheckBox checkBoxKeyboard;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Button buttonSaveAsNewLayout;
        private System.Windows.Forms.RadioButton radioButtonCustomLayout;
        private System.Windows.Forms.RadioButton radioButtonPredefinedLayout;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkBoxForceFeedback;
        private System.Windows.Forms.ComboBox comboBoxInputGameMode;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonRemoveLayout;
        private System.Windows.Forms.CheckBox checkBoxSwapSticks;

        public enum eControllerStatus
        {
            HasController360,
            HasControllerDInput,
            NoController
        };


        // Variables
        private BravaFen.ConfigData.GSControlsConfig m_config = null;
        private string m_strTextXboxSupported;
        private Dictionary<BravaFen.ConfigData.GSControlsConfig.eGameControls, GSInputSetUserControl> m_controlInputViews = new Dictionary<BravaFen.ConfigData.GSControlsConfig.eGameControls, GSInputSetUserControl>();
        private Timer m_timer = new Timer();
        private bool m_hasValidSettings = false;
        private Dictionary<string, BravaFen.ConfigData.GSControlsConfig> m_layouts = new Dictionary<string, BravaFen.ConfigData.GSControlsConfig>();
        private Dictionary<string, GSControlLayout> m_controlLayouts = new Dictionary<string, GSControlLayout>();
        private GSControlLayout m_customLayout = new GSControlLayout(null, false);
        private GSControlLayout m_defaultLayout = null;
        private string m_inputLayoutsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private string m_userInputLayoutPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private bool m_duplcatesAllowed = false;
        private Button m_resetDefaultButton;
        private Timer m_controllerStatusTimer = new Timer();
        private eControllerStatus m_controllerStatus = eControllerStatus.NoController;
        private TextBox m_microsoftTrademarkMessage;
        private bool m_modified = false;
        private Dictionary<BravaFen.ConfigData.GSControlsConfig.eInputGameMode, string> m_gameInputModes = new Dictionary<BravaFen.ConfigData.GSControlsConfig.eInputGameMode, string>();
        private BravaFen.ConfigData.GSControlsConfig.eInputGameMode m_inputGameMode = BravaFen.ConfigData.GSControlsConfig.eInputGameMode.AUTO_TWO;
        private ToolTip m_editToolTip = new ToolTip();
        private ToolTip m_saveToolTip = new ToolTip();
        private ToolTip m_removeToolTip = new ToolTip();


        // Methods
        [DllImport("user32.dll")]
        public static extern int GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll")]
        public static extern short GetKeyState(int _key);

        public GSControlsUserControl()
        {
            InitializeComponent();

            checkBoxSwapSticks.Text = BravaFen.Properties.Resources.Swap_Sticks;

            m_timer.Interval = 50; // 20 Hz
            m_timer.Tick += OnTimer_Tick;
            m_timer.Enabled = true;

            m_controllerStatusTimer.Interval = 3000; // 3s
            m_controllerStatusTimer.Tick += On_ControllerStatusTimer_Tick;
            if (this.DesignMode)
            {
                m_controllerStatusTimer.Enabled = false;
            }
            else
            {
                this.m_controllerStatusTimer.Enabled = false;
                this.m_controllerStatusTimer.Enabled = true;
            }

            // Initialize Game Mode
            m_gameInputModes.Add(BravaFen.ConfigData.GSControlsConfig.eInputGameMode.AUTO_TWO, BravaFen.Properties.Resources.AutomaticSwitch_TwoButtons);
            m_gameInputModes.Add(BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_TWO, BravaFen.Properties.Resources.ManualSwitch_TwoButtons);
            m_gameInputModes.Add(BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE, BravaFen.Properties.Resources.ManualSwitch_OneButton);
            List<string> names = new List<string>(m_gameInputModes.Values);
            comboBoxInputGameMode.Items.AddRange(names.ToArray());

            // Initialize the tooltips
            m_editToolTip.SetToolTip(buttonCustomizeLayout, BravaFen.Properties.Resources.Click_To_Edit_Layout);
            m_editToolTip.ShowAlways = true;
            m_saveToolTip.SetToolTip(buttonSaveAsNewLayout, BravaFen.Properties.Resources.Click_To_Save_Layout);
            m_saveToolTip.ShowAlways = true;
            m_removeToolTip.SetToolTip(buttonRemoveLayout, BravaFen.Properties.Resources.Click_To_Remove_Layout);
            m_removeToolTip.ShowAlways = true;

            m_strTextXboxSupported = labelCompatibleControlerDetected.Text;
        }

        public bool DuplicatesAllowed { get { return m_duplcatesAllowed; } set { m_duplcatesAllowed = value; } }

        public BravaFen.ConfigData.GSControlsConfig Config
        {
            get { return m_config; }
            set
            {
                if (m_config == value) return;
                m_config = value;
                UpdateControls();
                m_modified = false;
            }
        }

        public bool HasValidSettings
        {
            get { return m_hasValidSettings; }
            set { m_hasValidSettings = value; }
        }

        public string InputLayoutsPath
        {
            get { return m_inputLayoutsPath; }
            set
            {
                if (m_inputLayoutsPath == value) return;

                m_inputLayoutsPath = value;
                RetrieveLayouts();
                FillLayoutComboBox(GetSelectedInputDevices());
            }
        }

        public string UserInputLayoutPath
        {
            get { return m_userInputLayoutPath; }
            set
            {
                if (m_userInputLayoutPath == value) return;

                m_userInputLayoutPath = value;
                RetrieveLayouts();
                FillLayoutComboBox(GetSelectedInputDevices());
            }
        }

        public GSControlLayout SelectedPredefinedLayout
        {
            get
            {
                if (radioButtonPredefinedLayout.Checked == false) return null;

                return GetSelectedLayout();
            }
        }

        public bool ForceFeedbackEnabled
        {
            get { return checkBoxForceFeedback.Checked; }
            set
            {
                if (!(checkBoxForceFeedback.Enabled && checkBoxForceFeedback.Checked != value)) return;

                checkBoxForceFeedback.Checked = value;
                m_modified = true;
            }
        }

        public bool SwapStickEnabled
        {
            get { return checkBoxSwapSticks.Checked; }
            set
            {
                if (!(checkBoxSwapSticks.Enabled && checkBoxSwapSticks.Checked != value)) return;

                checkBoxSwapSticks.Checked = value;
                m_modified = true;
            }
        }


        public BravaFen.ConfigData.GSControlsConfig.eInputGameMode InputGameMode
        {
            get { return m_inputGameMode; }
            set
            {
                if (m_inputGameMode == value) return;

                m_modified = true;
                SetInputGameMode(value);
                m_inputGameMode = value;
                UpdateInputGameModeUI();
            }
        }

        private void UpdateInputGameModeUI()
        {
            string strValue = "";
            if (m_gameInputModes.ContainsKey(m_inputGameMode))
            {
                strValue = m_gameInputModes[m_inputGameMode];
                comboBoxInputGameMode.SelectedItem = strValue;
            }
            else comboBoxInputGameMode.SelectedIndex = 0;
        }

        public bool Modified { get { return m_modified; } set { m_modified = value; } }

        public static bool ControlRequireActivation
        {
            get
            {
                if (GSLauncherForm.Instance != null)
                {
                    return (GSLauncherForm.Instance.GamepadUIControlHandler.Enabled);
                }
                else return false;
            }
        }

        public void UpdateConfig()
        {
            UpdateValidStatusFlag();
            if (!HasValidSettings || m_config == null) return;

            if (radioButtonCustomLayout.Checked)
            {
                // Update the UI
                List<BravaFen.ConfigData.GSControlsConfig.eGameControls> keys = new List<BravaFen.ConfigData.GSControlsConfig.eGameControls>(m_config.Controls.Keys);
                foreach (BravaFen.ConfigData.GSControlsConfig.eGameControls key in keys)
                {
                    if (m_controlInputViews.ContainsKey(key))
                    {
                        m_controlInputViews[key].UpdateConfig();
                    }
                }

                // Reload the layout
                m_config = BravaFen.ConfigData.GSControlsConfig.FromConfig(m_customLayout.Config);
            }
        }

        internal void RemoveDuplicatedInputs(TextBox _source)
        {
            // Verify Input Conflict
            if (_source == null || string.IsNullOrEmpty(_source.Text)) return;
            m_hasValidSettings = true;

            foreach (GSInputSetUserControl view in m_controlInputViews.Values)
            {
                view.RemoveDuplicateInputs(_source);
                m_hasValidSettings &= view.HasValidSettings;
            }
        }


        internal void SelectLayout(string _layoutFilename)
        {
            if (string.IsNullOrEmpty(_layoutFilename))
            {
                radioButtonPredefinedLayout.Checked = false;
                return;
            }

            foreach (GSControlLayout layout in m_controlLayouts.Values)
            {
                if (string.Compare(layout.Filename, _layoutFilename, true) != 0) continue;

                // Update the input devices accordingly
                switch (layout.Config.InputDevice)
                {
                    case BravaFen.ConfigData.GSControlsConfig.eInputDevice.Both:
                        checkBoxKeyboard.Checked = true;
                        if (BravaFen.ConfigData.GSControlsConfig.HasController() ||
                            BravaFen.ConfigData.GSControlsConfig.HasControllerXBox360())
                        {
                            checkBoxGameController.Checked = true;
                        }
                        break;
                    case BravaFen.ConfigData.GSControlsConfig.eInputDevice.Keyboard:
                        checkBoxKeyboard.Checked = true;
                        checkBoxGameController.Checked = false;
                        break;
                    case BravaFen.ConfigData.GSControlsConfig.eInputDevice.GameController:
                        if (BravaFen.ConfigData.GSControlsConfig.HasController() ||
                            BravaFen.ConfigData.GSControlsConfig.HasControllerXBox360())
                        {
                            checkBoxGameController.Checked = true;
                            checkBoxKeyboard.Checked = false;
                        }
                        break;
                }

                // Update the layout selection based on the file name given in parameter
                FillLayoutComboBox(GetSelectedInputDevices());
                int nIdx = 0;
                foreach (string name in comboBoxPredefinedLayouts.Items)
                {
                    if (m_controlLayouts[name] == layout)
                    {
                        comboBoxPredefinedLayouts.SelectedIndex = nIdx;
                        radioButtonPredefinedLayout.Checked = true;
                        return;
                    }
                    nIdx++;
                }
            }


        }

        public static DialogResult DisplayGameControllerSetup()
        {
            BravaFen.UIController.GSGamepadUIControlHandler handlerSave = GSLauncherForm.Instance.GamepadUIControlHandler;
            BravaFen.UIController.IGSUIControlerMessageReceiver messageReceiverSave = handlerSave.MessageReceiver;

            DialogResult dialogResult;
            using (BravaFen.UI.GSControlGameControllerSetup dialog = new BravaFen.UI.GSControlGameControllerSetup())
            {
                handlerSave.MessageReceiver = dialog;
                try
                {
                    dialogResult = dialog.ShowDialog();
                }
                finally
                {
                    handlerSave.MessageReceiver = messageReceiverSave;
                }
            }
            if (GSLauncherForm.Instance.BigPictureModeEnabled)
            {
                BravaFen.UIController.GSUIController.Instance.Start();
            }
            return dialogResult;
        }


        private void UpdateControls()
        {
            m_customLayout.Config = m_config;
            if (m_config == null)
            {
                DisableGameControlTextboxes();
            }
            else
            {
                FillView(m_customLayout);

                // Update UI
                BravaFen.ConfigData.GSControlsConfig.UpdateControllerStatus();
                UpdateControllerStatus();
                UpdateControlsFromControllerStatus();

                UpdateInputGameModeUI();

                // Don't allow saving layout in BigPicture mode
                if (GSLauncherForm.Instance.BigPictureModeEnabled)
                {
                    buttonSaveAsNewLayout.Enabled = false;
                }
                
            }
        }

        private void UpdateControllerStatus()
        {
            if (BravaFen.ConfigData.GSControlsConfig.HasControllerXBox360())
            {
                m_controllerStatus = eControllerStatus.HasController360;
            }
            else if (BravaFen.ConfigData.GSControlsConfig.HasController())
            {
                m_controllerStatus = eControllerStatus.HasControllerDInput;
            }
            else
            {
                m_controllerStatus = eControllerStatus.NoController;
            }
        }

        private void UpdateControlsFromControllerStatus()
        {
            bool bHasControllerDInput = (m_controllerStatus == eControllerStatus.HasControllerDInput);
            bool bHasController360 = (m_controllerStatus == eControllerStatus.HasController360);

            bool bSteamController = false;
            m_microsoftTrademarkMessage.Visible = true;
            labelCompatibleControlerDetected.Text = m_strTextXboxSupported; 


            Size sizeSave = labelCompatibleControlerDetected.Size;
            labelCompatibleControlerDetected.SetBounds(560, labelCompatibleControlerDetected.Location.Y, sizeSave.Width, sizeSave.Height);
            if (BravaFen.UIController.GSUIInputActions.Instance.GetController().IsConnected())
            {
                bSteamController = true; 
            }
            else
            {
                bSteamController = false;
            }

            string strButtonText = BravaFen.Properties.Resources.Configure_Game_Controller;
            if (m_controllerStatus == eControllerStatus.NoController)
            {
                strButtonText = BravaFen.Properties.Resources.No_Controller_Detected;
                checkBoxGameController.Checked = false;
                checkBoxGameController.Enabled = false;
                checkBoxKeyboard.Checked = true;
                checkBoxKeyboard.Enabled = false;
            }
            else
            {
                checkBoxGameController.Checked = true;
                checkBoxGameController.Enabled = true;
                checkBoxKeyboard.Checked = false;
                checkBoxKeyboard.Enabled = true;
            }

            labelCompatibleControlerDetected.Visible = (bHasController360 || bSteamController);
            buttonConfigureGameController.Visible = !(bHasController360 || bSteamController);
            pictureBox2.Visible = (bHasController360 || bSteamController);
            buttonConfigureGameController.Text = strButtonText;
            buttonConfigureGameController.Enabled = bHasControllerDInput;
            checkBoxForceFeedback.Enabled = bHasController360;
            if (!bHasController360)
            {
                checkBoxForceFeedback.Checked = false;
            }

            if (bSteamController)
            {
                checkBoxGameController.Enabled = false;
                checkBoxGameController.Checked = false;
                labelCompatibleControlerDetected.Text = BravaFen.Properties.Resources.SteamControllerDetected;
                m_microsoftTrademarkMessage.Visible = false;
            }

            if (m_config != null && buttonConfigureGameController.Enabled == true)
            {
                m_config.ApplyControlMapping();
            }
        }

        private void FillView(GSControlLayout _layout)
        {
            // Prepare filling
            this.SuspendLayout();
            RemoveAllInputSetViews();

            // Fill the layout
            int nX = 0;
            int nY = 190;
            foreach (BravaFen.ConfigData.GSControlsConfig.eGameControls control in _layout.Views.Keys)
            {
                if ((control == BravaFen.ConfigData.GSControlsConfig.eGameControls.Dash) && (m_inputGameMode == BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE))
                    continue;
                GSInputSetUserControl view = _layout.Views[control];
                m_controlInputViews[control] = view;
                view.Location = new Point(nX, nY);

                nY += view.Height;
                view.InputValueChanged += OnInputSetView_InputValueChanged;
                this.Controls.Add(view);
            }

            // Fix copy slaves enabled state
            bool bSwirlDashOneButtonEnabled = (m_inputGameMode == BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE);
            _layout.Views[BravaFen.ConfigData.GSControlsConfig.eGameControls.Swirl].CopyToSlavesEnabled = bSwirlDashOneButtonEnabled;


            UpdateValidStatusFlag();

            // Apply Changes
            this.ResumeLayout();
        }

        private void RemoveAllInputSetViews()
        {
            // Remove all input set views from the current parent
            foreach (GSInputSetUserControl view in m_controlInputViews.Values)
            {
                if (this.Controls.Contains(view))
                {
                    this.Controls.Remove(view);
                }
                view.InputValueChanged -= OnInputSetView_InputValueChanged;
            }
            m_microsoftTrademarkMessage.SelectionLength = 0;
            comboBoxPredefinedLayouts.Focus();
            m_controlInputViews.Clear();
        }

        private void DisableGameControlTextboxes()
        {
            foreach (GSInputSetUserControl view in m_controlInputViews.Values)
            {
                view.Enabled = false;
            }
        }

        private void UpdateValidStatusFlag()
        {
            m_hasValidSettings = true;
            foreach (GSInputSetUserControl view in m_controlInputViews.Values)
            {
                m_hasValidSettings &= view.HasValidSettings;
            }
        }


        private void RetrieveLayouts()
        {
            m_defaultLayout = new GSControlLayout(BravaFen.ConfigData.GSControlsConfig.DefaultConfig, true);
            m_controlLayouts.Clear();
            m_layouts.Clear();

            List<FileInfo> availableLayouts = new List<FileInfo>();
            List<FileInfo> userAvailableLayouts = new List<FileInfo>();
            if (Directory.Exists(m_inputLayoutsPath))
            {
                DirectoryInfo dir = new DirectoryInfo(m_inputLayoutsPath);
                FileInfo[] files = dir.GetFiles("input_*.xml");
                availableLayouts.AddRange(files);
            }

            if (Directory.Exists(m_userInputLayoutPath))
            {
                DirectoryInfo dir = new DirectoryInfo(m_userInputLayoutPath);
                FileInfo[] files = dir.GetFiles("input_*.xml");
                availableLayouts.AddRange(files);
                userAvailableLayouts.AddRange(files);
            }


            foreach (FileInfo file in availableLayouts)
            {
                BravaFen.ConfigData.GSControlsConfig configTemplate = BravaFen.ConfigData.GSControlsConfig.FromXml(file.FullName);
                if (configTemplate != null)
                {
                    string strName = configTemplate.Name;
                    if (string.IsNullOrEmpty(strName) || m_layouts.ContainsKey(strName))
                    {
                        strName = Path.GetFileNameWithoutExtension(file.Name);
                    }
                    if (!m_layouts.ContainsKey(strName))
                    {
                        m_layouts.Add(strName, configTemplate);
                        GSControlLayout layout = new GSControlLayout(configTemplate, true);
                        layout.Filename = file.Name;
                        layout.FullPath = file.FullName;

                        // Check duplicates
                        if (m_controlLayouts.ContainsKey(strName) == false)
                        {
                            m_controlLayouts.Add(strName, layout);
                        }

                        // Check if is user layout
                        if (userAvailableLayouts.Contains(file))
                        {
                            layout.IsUserDefined = true;
                        }
                    }
                }
            }
        }

        private void FillLayoutComboBox(BravaFen.ConfigData.GSControlsConfig.eInputDevice _filter)
        {
            comboBoxPredefinedLayouts.Items.Clear();
            foreach (string strLayoutName in m_layouts.Keys)
            {
                if (_filter == BravaFen.ConfigData.GSControlsConfig.eInputDevice.Both || m_layouts[strLayoutName].InputDevice == _filter || m_layouts[strLayoutName].InputDevice == BravaFen.ConfigData.GSControlsConfig.eInputDevice.Both)
                {
                    comboBoxPredefinedLayouts.Items.Add(strLayoutName);
                }
            }
            if (comboBoxPredefinedLayouts.Items.Count > 0)
            {
                comboBoxPredefinedLayouts.SelectedIndex = 0;
            }
        }


        private TextBox GetCurrentEnabledControlTextbox()
        {
            foreach (GSInputSetUserControl view in m_controlInputViews.Values)
            {
                TextBox textBox = view.GetCurrentControlTextbox();
                if (textBox != null && textBox.Enabled)
                {
                    return textBox;
                }
            }
            return null;
        }

        private GSInputSetUserControl GetCurrentInputUserControlView()
        {
            foreach (GSInputSetUserControl view in m_controlInputViews.Values)
            {
                TextBox textBox = view.GetCurrentControlTextbox();
                if (textBox != null && textBox.Enabled)
                {
                    return view;
                }
            }
            return null;
        }

        private GSControlLayout GetSelectedLayout()
        {
            string strKey = comboBoxPredefinedLayouts.SelectedItem as string;
            if (!string.IsNullOrEmpty(strKey) && m_controlLayouts.ContainsKey(strKey) == true)
            {
                return m_controlLayouts[strKey];
            }
            return null;
        }

        private void ActiveCustomLayout()
        {
            if (radioButtonCustomLayout.Checked)
            {
                buttonRemoveLayout.Enabled = false;
                FillView(m_customLayout);
            }
            else
            {
                radioButtonCustomLayout.Checked = true;
                if (GSLauncherForm.Instance.BigPictureModeEnabled)
                {
                    buttonSaveAsNewLayout.Enabled = false;
                }
                else
                {
                    buttonSaveAsNewLayout.Enabled = true;
                }
                buttonRemoveLayout.Enabled = HasUserSelectedLayout();
            }
        }

        private bool HasUserSelectedLayout()
        {
            GSControlLayout layout = GetSelectedLayout();
            if (layout != null)
            {
                // Check if is not predefined layout
                if (!layout.IsUserDefined) 
                {
                    return false;
                }

                // Check if is of conform file path
                string strFullPath = layout.FullPath;
                if (File.Exists(strFullPath))
                {
                    FileInfo info = new FileInfo(strFullPath);
                    DirectoryInfo dirInfo = new DirectoryInfo(this.UserInputLayoutPath);
                    if (info.Directory.FullName == dirInfo.FullName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private void EnableControlsForPredefinedLayouts(bool _enable)
        {
            comboBoxPredefinedLayouts.Enabled = _enable;
            buttonCustomizeLayout.Enabled = _enable;
            labelCustomizeInfo.Visible = _enable;
            if (_enable == true)
            {
                buttonRemoveLayout.Enabled = HasUserSelectedLayout();
            }

            // Force the game mode
            if (_enable == true)
            {
                SetCompatibleGameModeForLayout(GetSelectedLayout());
            }
        }

        private void SetCompatibleGameModeForLayout(GSControlLayout _layout)
        {
            if (_layout != null) 
            {
                if (_layout.Config.SwirldDashOneButtonEnabled)
                {
                    SetInputGameMode(BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE);
                }
                else if (m_inputGameMode == BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE)
                {
                    SetInputGameMode(BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_TWO);
                }
            }
            UpdateInputGameModeUI();
        }

        private void UpdateView()
        {
            if (radioButtonCustomLayout.Checked)
            {
                FillView(m_customLayout);
            }
            else
            {
                // Refresh the layout control
                GSControlLayout layout = GetSelectedLayout();
                if (layout != null)
                {
                    FillView(layout);
                }
            }
        }

        private BravaFen.ConfigData.GSControlsConfig.eInputDevice GetSelectedInputDevices()
        {
            // Check any controller
            if (!BravaFen.ConfigData.GSControlsConfig.HasController() && !BravaFen.ConfigData.GSControlsConfig.HasControllerXBox360())
            {
                return BravaFen.ConfigData.GSControlsConfig.eInputDevice.Keyboard;
            }

            BravaFen.ConfigData.GSControlsConfig.eInputDevice result = BravaFen.ConfigData.GSControlsConfig.eInputDevice.Both;
            if (checkBoxKeyboard.Checked)
            {
                if (!checkBoxGameController.Checked)
                {
                    result = BravaFen.ConfigData.GSControlsConfig.eInputDevice.Keyboard;
                }
            }
            else if (checkBoxGameController.Checked)
            {
                if (!checkBoxKeyboard.Checked)
                {
                    result = BravaFen.ConfigData.GSControlsConfig.eInputDevice.GameController;
                }
            }
            return result;
        }


        private void SetInputGameMode(BravaFen.ConfigData.GSControlsConfig.eInputGameMode newGameMode)
        {
            if (m_inputGameMode != newGameMode)
            {
                bool bOneButtonModeSave = (m_inputGameMode == BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE);
                m_inputGameMode = newGameMode;
                bool bOneButtonModeNew = (m_inputGameMode == BravaFen.ConfigData.GSControlsConfig.eInputGameMode.MANUAL_ONE);
                if (bOneButtonModeNew != bOneButtonModeSave)
                {
                    UpdateView();
                }
            }
        }

        private void CustomizeSelectedLayout()
        {
            GSControlLayout layout = GetSelectedLayout();
            if (layout != null)
            {
                m_customLayout.Apply(layout);
                ActiveCustomLayout();
            }
        }
    }
}
