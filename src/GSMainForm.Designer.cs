namespace BravaFen
{
    partial class GSMainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSMainForm));
            BravaFen.ConfigData.GSPortraitConfig gsPortraitConfig1 = new BravaFen.ConfigData.GSPortraitConfig();
            BravaFen.ConfigData.GSCostumeConfig gsCostumeConfig1 = new BravaFen.ConfigData.GSCostumeConfig();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_ControlsTabPage = new System.Windows.Forms.TabPage();
            this.m_graphicsTabPage = new System.Windows.Forms.TabPage();
            this.m_audioTabPage = new System.Windows.Forms.TabPage();
            this.m_gameOptionsPage = new System.Windows.Forms.TabPage();
            this.m_portraitPage = new System.Windows.Forms.TabPage();
            this.m_costumesPage = new System.Windows.Forms.TabPage();
            this.m_controlsUserControl = new BravaFen.UI.GSControlsUserControl();
            this.m_graphicsUserControl = new BravaFen.UI.GSGraphicsUserControl();
            this.m_audioUserControl = new BravaFen.UI.GSAudioUserControl();
            this.m_portraitConfigUserControl = new BravaFen.UI.GSPortraitsConfigUserControl();
            this.m_costumesUserControl = new BravaFen.UI.GSCostumesUserControl();
            this.m_gameOptionsUserControl = new BravaFen.UI.GSGameOptionsSelectionDlg();
            this.m_saveButton = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonSaveClose = new System.Windows.Forms.Button();
            this.buttonRegisterKey = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_uiGamepadControlHelperUserControl1 = new BravaFen.UI.GSUIGamepadControlHelperUserControl();
            this.m_tabControl.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tabControl
            // 
            this.m_tabControl.Controls.Add(this.m_ControlsTabPage);
            this.m_tabControl.Controls.Add(this.m_graphicsTabPage);
            this.m_tabControl.Controls.Add(this.m_audioTabPage);
            this.m_tabControl.Controls.Add(this.m_gameOptionsPage);
            this.m_tabControl.Controls.Add(this.m_portraitPage);
            this.m_tabControl.Controls.Add(this.m_costumesPage);
            resources.ApplyResources(this.m_tabControl, "m_tabControl");
            this.m_tabControl.Name = "m_tabControl";
            // Mono's TabPage.ImageKey setter needs an ImageList on its TabControl; an empty one shows no image.
            this.m_tabControl.ImageList = new System.Windows.Forms.ImageList();
            this.m_tabControl.SelectedIndex = 0;
            // 
            // m_ControlsTabPage
            // 
            this.m_ControlsTabPage.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.m_ControlsTabPage, "m_ControlsTabPage");
            this.m_ControlsTabPage.Name = "m_ControlsTabPage";
            this.m_ControlsTabPage.ToolTipText = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_ControlsTabPage.UseVisualStyleBackColor = true;
            // 
            // m_graphicsTabPage
            // 
            this.m_graphicsTabPage.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.m_graphicsTabPage, "m_graphicsTabPage");
            this.m_graphicsTabPage.Name = "m_graphicsTabPage";
            this.m_graphicsTabPage.ToolTipText = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_graphicsTabPage.UseVisualStyleBackColor = true;
            // 
            // m_audioTabPage
            // 
            this.m_audioTabPage.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.m_audioTabPage, "m_audioTabPage");
            this.m_audioTabPage.Name = "m_audioTabPage";
            this.m_audioTabPage.ToolTipText = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_audioTabPage.UseVisualStyleBackColor = true;
            // 
            // m_gameOptionsPage
            // 
            this.m_gameOptionsPage.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.m_gameOptionsPage, "m_gameOptionsPage");
            this.m_gameOptionsPage.Name = "m_gameOptionsPage";
            this.m_gameOptionsPage.ToolTipText = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_gameOptionsPage.UseVisualStyleBackColor = true;
            // 
            // m_portraitPage
            // 
            this.m_portraitPage.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.m_portraitPage, "m_portraitPage");
            this.m_portraitPage.Name = "m_portraitPage";
            this.m_portraitPage.ToolTipText = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_portraitPage.UseVisualStyleBackColor = true;
            // 
            // m_costumesPage
            // 
            this.m_costumesPage.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.m_costumesPage, "m_costumesPage");
            this.m_costumesPage.Name = "m_costumesPage";
            this.m_costumesPage.ToolTipText = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_costumesPage.UseVisualStyleBackColor = true;
            // 
            // m_controlsUserControl
            // 
            this.m_controlsUserControl.BackColor = System.Drawing.SystemColors.Control;
            this.m_controlsUserControl.Config = null;
            resources.ApplyResources(this.m_controlsUserControl, "m_controlsUserControl");
            this.m_controlsUserControl.DuplicatesAllowed = false;
            this.m_controlsUserControl.ForceFeedbackEnabled = false;
            this.m_controlsUserControl.HasValidSettings = false;
            this.m_controlsUserControl.InputGameMode = BravaFen.ConfigData.GSControlsConfig.eInputGameMode.AUTO_TWO;
            this.m_controlsUserControl.InputLayoutsPath = "C:\\Program Files (x86)\\Microsoft Visual Studio 9.0\\Common7\\IDE";
            this.m_controlsUserControl.Modified = false;
            this.m_controlsUserControl.Name = "m_controlsUserControl";
            this.m_controlsUserControl.SwapStickEnabled = false;
            this.m_controlsUserControl.UserInputLayoutPath = "C:\\Program Files (x86)\\Microsoft Visual Studio 9.0\\Common7\\IDE";
            // 
            // m_graphicsUserControl
            // 
            this.m_graphicsUserControl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_graphicsUserControl, "m_graphicsUserControl");
            this.m_graphicsUserControl.Config = null;
            this.m_graphicsUserControl.Modified = false;
            this.m_graphicsUserControl.Name = "m_graphicsUserControl";
            // 
            // m_audioUserControl
            // 
            this.m_audioUserControl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_audioUserControl, "m_audioUserControl");
            this.m_audioUserControl.Config = null;
            this.m_audioUserControl.Modified = false;
            this.m_audioUserControl.Name = "m_audioUserControl";
            // 
            // m_portraitConfigUserControl
            // 
            this.m_portraitConfigUserControl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_portraitConfigUserControl, "m_portraitConfigUserControl");
            gsPortraitConfig1.WorkingDirectory = "C:\\Users\\user\\Documents\\Giana Sisters - Twisted Dreams\\Portrait";
            this.m_portraitConfigUserControl.Config = gsPortraitConfig1;
            this.m_portraitConfigUserControl.Modified = false;
            this.m_portraitConfigUserControl.Name = "m_portraitConfigUserControl";
            // 
            // m_costumesUserControl
            // 
            gsCostumeConfig1.Costumes = ((System.Collections.Generic.List<string>)(resources.GetObject("gsCostumeConfig1.Costumes")));
            gsCostumeConfig1.SelectedCostume = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_costumesUserControl.Config = gsCostumeConfig1;
            resources.ApplyResources(this.m_costumesUserControl, "m_costumesUserControl");
            this.m_costumesUserControl.Modified = false;
            this.m_costumesUserControl.Name = "m_costumesUserControl";
            this.m_costumesUserControl.Unlocked = false;
            // 
            // m_gameOptionsUserControl
            // 
            resources.ApplyResources(this.m_gameOptionsUserControl, "m_gameOptionsUserControl");
            this.m_gameOptionsUserControl.IniFilePath = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_gameOptionsUserControl.Modified = true;
            this.m_gameOptionsUserControl.Name = "m_gameOptionsUserControl";
            // 
            // m_saveButton
            // 
            this.m_saveButton.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.m_saveButton, "m_saveButton");
            this.m_saveButton.Name = "m_saveButton";
            this.m_saveButton.UseVisualStyleBackColor = true;
            this.m_saveButton.Click += new System.EventHandler(this.OnSaveButton_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonSaveClose
            // 
            this.buttonSaveClose.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.buttonSaveClose, "buttonSaveClose");
            this.buttonSaveClose.Name = "buttonSaveClose";
            this.buttonSaveClose.UseVisualStyleBackColor = true;
            this.buttonSaveClose.Click += new System.EventHandler(this.buttonSaveClose_Click);
            // 
            // buttonRegisterKey
            // 
            this.buttonRegisterKey.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            resources.ApplyResources(this.buttonRegisterKey, "buttonRegisterKey");
            this.buttonRegisterKey.Name = "buttonRegisterKey";
            this.buttonRegisterKey.UseVisualStyleBackColor = true;
            this.buttonRegisterKey.Click += new System.EventHandler(this.buttonRegisterKey_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_uiGamepadControlHelperUserControl1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_uiGamepadControlHelperUserControl1
            // 
            resources.ApplyResources(this.m_uiGamepadControlHelperUserControl1, "m_uiGamepadControlHelperUserControl1");
            this.m_uiGamepadControlHelperUserControl1.Name = "m_uiGamepadControlHelperUserControl1";
            // 
            // GSMainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonRegisterKey);
            this.Controls.Add(this.buttonSaveClose);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.m_saveButton);
            this.Controls.Add(this.m_tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GSMainForm";
            this.m_tabControl.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
