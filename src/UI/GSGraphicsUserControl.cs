/*
 * Lets the user edit a GSGraphicsConfig through combo boxes and check boxes, copying values
 * between the config object and the controls in both directions. InitializeControls fills every
 * item list and then UpdateControls copies the config into the selections; UpdateConfig later
 * reads the selections back into the config. Quality and on/off settings are shown as localized
 * resource strings. UpdateConfig turns a selection back into an enum by comparing it with the same
 * localized text, so both directions must use the same lookup. Changing the aspect ratio, refresh
 * rate or pixel format rebuilds the resolution list from GSGraphicsConfig's video modes, and
 * several handlers ask the main form to enable or disable saving. Every change handler sets the
 * Modified flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BravaFen.ConfigData;
using BravaFen.Properties;

namespace BravaFen.UI
{
    /// <summary>
    /// Graphics settings page; holds no state beyond the current config, the enum-to-text maps and
    /// the Modified flag.
    /// </summary>
    public class GSGraphicsUserControl : UserControl
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox m_resolutionCB;
        private System.Windows.Forms.ComboBox m_shaderQualityCB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox m_shadowsCB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox m_particleQualityCB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox m_distortionCB;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox m_antialiasingCB;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox m_aspectRatioCB;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox m_fullScreenCheckbox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox m_refreshRateCB;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox m_formatCB;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox checkBoxVSync;
        private System.Windows.Forms.ComboBox comboBoxDirectX;
        private System.Windows.Forms.Label label10;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Config being edited. While null, UpdateConfig does nothing and most selection controls
        /// are disabled.
        /// </summary>
        private GSGraphicsConfig m_config = null;

        /// <summary>
        /// Maps each enum value to a resource key, not to display text; GetLocalizedText turns the
        /// key into the string shown in the combo box.
        /// </summary>
        private Dictionary<GSGraphicsConfig.eParticleQuality, string> m_particleQualityTextDict = new Dictionary<GSGraphicsConfig.eParticleQuality, string>();
        private Dictionary<GSGraphicsConfig.eShaderQuality, string> m_shaderQualityTextDict = new Dictionary<GSGraphicsConfig.eShaderQuality, string>();
        /// <summary>
        /// Unlike the other maps, these values are shown and compared as they are, without
        /// localization.
        /// </summary>
        private Dictionary<GSGraphicsConfig.eDirectX, string> m_directXTextDict = new Dictionary<GSGraphicsConfig.eDirectX, string>();
        /// <summary>
        /// Set by the change handlers, which also fire when selections are set from code, so
        /// loading a config can leave this true until it is reset through Modified.
        /// </summary>
        private bool m_modified = false;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released on the disposing path; the base class disposes
            // the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSGraphicsUserControl));
            this.label1 = new System.Windows.Forms.Label();
            this.m_resolutionCB = new System.Windows.Forms.ComboBox();
            this.m_shaderQualityCB = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_shadowsCB = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_particleQualityCB = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.m_distortionCB = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.m_antialiasingCB = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.m_aspectRatioCB = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.m_fullScreenCheckbox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxDirectX = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.checkBoxVSync = new System.Windows.Forms.CheckBox();
            this.m_formatCB = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.m_refreshRateCB = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label1.Name = "label1";
            // 
            // m_resolutionCB
            // 
            resources.ApplyResources(this.m_resolutionCB, "m_resolutionCB");
            this.m_resolutionCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_resolutionCB.FormattingEnabled = true;
            this.m_resolutionCB.Name = "m_resolutionCB";
            this.m_resolutionCB.SelectedValueChanged += new System.EventHandler(this.m_resolutionCB_SelectedValueChanged);
            // 
            // m_shaderQualityCB
            // 
            resources.ApplyResources(this.m_shaderQualityCB, "m_shaderQualityCB");
            this.m_shaderQualityCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_shaderQualityCB.FormattingEnabled = true;
            this.m_shaderQualityCB.Name = "m_shaderQualityCB";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label2.Name = "label2";
            // 
            // m_shadowsCB
            // 
            resources.ApplyResources(this.m_shadowsCB, "m_shadowsCB");
            this.m_shadowsCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_shadowsCB.FormattingEnabled = true;
            this.m_shadowsCB.Name = "m_shadowsCB";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label3.Name = "label3";
            // 
            // m_particleQualityCB
            // 
            resources.ApplyResources(this.m_particleQualityCB, "m_particleQualityCB");
            this.m_particleQualityCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_particleQualityCB.FormattingEnabled = true;
            this.m_particleQualityCB.Name = "m_particleQualityCB";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label4.Name = "label4";
            // 
            // m_distortionCB
            // 
            resources.ApplyResources(this.m_distortionCB, "m_distortionCB");
            this.m_distortionCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_distortionCB.FormattingEnabled = true;
            this.m_distortionCB.Name = "m_distortionCB";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label5.Name = "label5";
            // 
            // m_antialiasingCB
            // 
            resources.ApplyResources(this.m_antialiasingCB, "m_antialiasingCB");
            this.m_antialiasingCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_antialiasingCB.FormattingEnabled = true;
            this.m_antialiasingCB.Name = "m_antialiasingCB";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label6.Name = "label6";
            // 
            // m_aspectRatioCB
            // 
            resources.ApplyResources(this.m_aspectRatioCB, "m_aspectRatioCB");
            this.m_aspectRatioCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_aspectRatioCB.FormattingEnabled = true;
            this.m_aspectRatioCB.Name = "m_aspectRatioCB";
            this.m_aspectRatioCB.SelectedValueChanged += new System.EventHandler(this.OnAspectRatioCB_SelectedValueChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label7.Name = "label7";
            // 
            // m_fullScreenCheckbox
            // 
            resources.ApplyResources(this.m_fullScreenCheckbox, "m_fullScreenCheckbox");
            this.m_fullScreenCheckbox.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_fullScreenCheckbox.Name = "m_fullScreenCheckbox";
            this.m_fullScreenCheckbox.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxDirectX);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.checkBoxVSync);
            this.groupBox1.Controls.Add(this.m_formatCB);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.m_refreshRateCB);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.m_resolutionCB);
            this.groupBox1.Controls.Add(this.m_fullScreenCheckbox);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.m_aspectRatioCB);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxDirectX
            // 
            resources.ApplyResources(this.comboBoxDirectX, "comboBoxDirectX");
            this.comboBoxDirectX.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDirectX.FormattingEnabled = true;
            this.comboBoxDirectX.Name = "comboBoxDirectX";
            this.comboBoxDirectX.SelectedIndexChanged += new System.EventHandler(this.comboBoxDirectX_SelectedIndexChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label10.Name = "label10";
            // 
            // checkBoxVSync
            // 
            resources.ApplyResources(this.checkBoxVSync, "checkBoxVSync");
            this.checkBoxVSync.Checked = true;
            this.checkBoxVSync.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxVSync.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.checkBoxVSync.Name = "checkBoxVSync";
            this.checkBoxVSync.UseVisualStyleBackColor = true;
            this.checkBoxVSync.CheckedChanged += new System.EventHandler(this.OnVSyncCheckBox_CheckedChanged);
            // 
            // m_formatCB
            // 
            resources.ApplyResources(this.m_formatCB, "m_formatCB");
            this.m_formatCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_formatCB.FormattingEnabled = true;
            this.m_formatCB.Name = "m_formatCB";
            this.m_formatCB.SelectedValueChanged += new System.EventHandler(this.OnFormatCB_SelectedValueChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label9.Name = "label9";
            // 
            // m_refreshRateCB
            // 
            resources.ApplyResources(this.m_refreshRateCB, "m_refreshRateCB");
            this.m_refreshRateCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_refreshRateCB.FormattingEnabled = true;
            this.m_refreshRateCB.Name = "m_refreshRateCB";
            this.m_refreshRateCB.SelectedValueChanged += new System.EventHandler(this.OnRefreshRateCB_SelectedValueChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label8.Name = "label8";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.m_particleQualityCB);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.m_antialiasingCB);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.m_shaderQualityCB);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.m_distortionCB);
            this.groupBox2.Controls.Add(this.m_shadowsCB);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::BravaFen.Properties.Resources.Graphics_backg;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "GSGraphicsUserControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Assigning a different instance pushes its values into the controls at once. Assigning
        /// the same reference does nothing, so re-reading a config that was changed in place needs
        /// another route, such as InitializeControls.
        /// </summary>
        public GSGraphicsConfig Config { get { return m_config; } set { if (m_config != value) { m_config = value; UpdateControls(); Refresh(); } } }

        public GSGraphicsUserControl()
        {
            InitializeComponent();
            // Must run before any item list is filled, because InitControls and UpdateControls
            // read these maps.
            InitTextMapping();
            InitEvents();
        }

        public bool Modified { get { return m_modified; } set { m_modified = value; } }
        

        /// <summary>
        /// Fills the lists before selecting from them, because a selection can only land on an item
        /// that is already in the list.
        /// </summary>
        public void InitializeControls()
        {
            InitControls();
            UpdateControls();

        }

        /// <summary>
        /// Precondition: the shadows, shader, particle, antialiasing and distortion boxes each need
        /// a selection, since SelectedItem.ToString() is called on them without a null check.
        /// </summary>
        public void UpdateConfig()
        {
            if (m_config == null)
                return;

            // With no resolution selected, the config keeps its existing VideoMode.
            if (m_resolutionCB.SelectedItem != null)
            {
                m_config.VideoMode = GetSelectedVideoMode();
            }

            m_config.FullScreenMode = m_fullScreenCheckbox.Checked;

            m_config.VSync = checkBoxVSync.Checked;

            // On/off settings are stored as a comparison with the localized "On" text, so any
            // other selection saves as false.
            m_config.ShadowsEnabled = m_shadowsCB.SelectedItem.ToString() == GetLocalizedText("On");

            // Reverse lookup by display text. If nothing matches, the config keeps its previous
            // shader quality.
            foreach (GSGraphicsConfig.eShaderQuality quality in m_shaderQualityTextDict.Keys)
            {
                if (m_shaderQualityCB.SelectedItem.ToString() == GetLocalizedText(m_shaderQualityTextDict[quality]))
                {
                    m_config.ShaderQuality = quality;
                    break;
                }
            }

            foreach (GSGraphicsConfig.eParticleQuality quality in m_particleQualityTextDict.Keys)
            {
                if (m_particleQualityCB.SelectedItem.ToString() == GetLocalizedText(m_particleQualityTextDict[quality]))
                {
                    m_config.ParticleQuality = quality;
                    break;
                }
            }

            m_config.AntialiasingEnabled = m_antialiasingCB.SelectedItem.ToString() == GetLocalizedText("On");
            m_config.DistortionEnabled = m_distortionCB.SelectedItem.ToString() == GetLocalizedText("On");

            // DirectX names are compared with the raw map values because InitControls adds them
            // without localization.
            if (comboBoxDirectX.SelectedItem != null)
            {
                foreach (GSGraphicsConfig.eDirectX dir3D in m_directXTextDict.Keys)
                {
                    if (comboBoxDirectX.SelectedItem.ToString() == m_directXTextDict[dir3D])
                    {
                        m_config.SelectedDirectX = dir3D;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the video mode from the selections. The resolution string gives the size, and the
        /// format and refresh boxes override bits per pixel and rate only when they hold an
        /// integer, because -1 means no selection.
        /// </summary>
        private SBVideoMode GetSelectedVideoMode()
        {
            // With no config there is no adapter information to carry over, so the default mode is
            // returned.
            if (m_config == null)
                return default(SBVideoMode);

            // Stays the result when no resolution string is selected, so the config's current mode
            // passes through unchanged.
            SBVideoMode result = m_config.VideoMode;

            string strSelectedRes = m_resolutionCB.SelectedItem as string;
            if (!string.IsNullOrEmpty(strSelectedRes))
            {
                SBVideoMode sbVideoMode = SBVideoMode.Parse(strSelectedRes);

                // get the Pixel format
                int format = GetSelectedBitsPerPixelFormat();
                if (format != -1)
                {
                    sbVideoMode.BitsPerPixel = format;
                }

                // get the Refresh rate
                int refreshrate = GetSelectedRefreshRate();
                if (refreshrate != -1)
                {
                    sbVideoMode.RefreshRate = refreshrate;
                }

                // Run after the format and rate are applied, so the aspect ratio is derived from
                // the final values.
                sbVideoMode.ConfigureAspectRatio();

                // The parsed string holds no adapter data, so the adapter number and
                // primary-device flag come from the current mode.
                sbVideoMode.NumAdapter = result.NumAdapter;
                sbVideoMode.IsPrimaryDevice = result.IsPrimaryDevice;

                result = sbVideoMode;
            }

            return result;
        }

        /// <summary>
        /// Forces the settings this mode needs: full screen, 16:9, a 50 or 60 Hz rate, 32 bits per
        /// pixel, a 1080p or 720p resolution and a DirectX choice. Modified is set only when
        /// something actually changes. The resolution is checked last because changing the ratio,
        /// rate or format fires handlers that rebuild the resolution list first.
        /// </summary>
        public void InitResolutionForBigPictureMode()
        {

            if (!m_fullScreenCheckbox.Checked)
            {
                m_fullScreenCheckbox.Checked = true;
                m_modified = true;
            }

            string strSelectedRatio = GetSelectedAspectRatio();
            if (string.IsNullOrEmpty(strSelectedRatio) || strSelectedRatio != "16:9")
            {
                m_aspectRatioCB.SelectedItem = "16:9";
                m_modified = true;
            }


            int refreshrate = GetSelectedRefreshRate();
            // Accepts exactly 50 or 60. Any other value, including -1 for no selection, becomes
            // 60.
            if (refreshrate != 50 && refreshrate != 60)
            {
                // Boxed int, matching the int items added in InitControls; a string "60" would not
                // match them.
                m_refreshRateCB.SelectedItem = 60;
                m_modified = true;
            }

            int format = GetSelectedBitsPerPixelFormat();
            if (format != 32)
            {
                m_formatCB.SelectedItem = 32;
                m_modified = true;
            }

            string resolution = (string)m_resolutionCB.SelectedItem;

            // Prefix match, so "1920x1080" followed by any suffix the mode string carries is kept
            // as it is.
            if (string.IsNullOrEmpty(resolution) || (!resolution.StartsWith("1920x1080") && !resolution.StartsWith("1280x720")))
            {
                m_resolutionCB.SelectedItem = "1920x1080";
                m_modified = true;
            }

            string selecteddirectx = comboBoxDirectX.SelectedItem as string;
            if (string.IsNullOrEmpty(selecteddirectx))
            {
                // InitTextMapping adds the DX11 entry only when IsWinXP() returned 0 without
                // throwing; otherwise DX9 is the only choice.
                comboBoxDirectX.SelectedItem = m_directXTextDict.ContainsKey(GSGraphicsConfig.eDirectX.DX11) ? m_directXTextDict[GSGraphicsConfig.eDirectX.DX11] : m_directXTextDict[GSGraphicsConfig.eDirectX.DX9];
                m_modified = true;
            }
        }


        /// <summary>
        /// Disables the editable controls while there is no config; otherwise it copies each config
        /// area into its controls.
        /// </summary>
        private void UpdateControls()
        {
            EnableControls(m_config != null);

            if (m_config != null)
            {
                UpdateResolutionUI();
                UpdateShaderQualityUI();
                UpdateShadowsUI();
                UpdateParticuleQualityUI();
                UpdateDistortionUI();
                UpdateAntialiasingUI();
                UpdateDirectXUI();
            }
        }

        /// <summary>
        /// Rebuilds every item list from GSGraphicsConfig and the text maps. Existing selections
        /// are discarded, so UpdateControls has to run afterwards.
        /// </summary>
        private void InitControls()
        {
            m_resolutionCB.Items.Clear();
            m_resolutionCB.Items.AddRange(GSGraphicsConfig.Resolutions.ToArray());

            m_aspectRatioCB.Items.Clear();
            m_aspectRatioCB.Items.AddRange(GSGraphicsConfig.AspectRatios.ToArray());

            // Clears the list filled just above; the box ends up holding AvailableAspectRatios.
            m_aspectRatioCB.Items.Clear();
            m_aspectRatioCB.Items.AddRange(GSGraphicsConfig.AvailableAspectRatios.ToArray());

            m_shaderQualityCB.Items.Clear();
            foreach (GSGraphicsConfig.eShaderQuality quality in m_shaderQualityTextDict.Keys)
            {
                m_shaderQualityCB.Items.Add(GetLocalizedText(m_shaderQualityTextDict[quality]));
            }

            m_particleQualityCB.Items.Clear();
            foreach (GSGraphicsConfig.eParticleQuality quality in m_particleQualityTextDict.Keys)
            {
                m_particleQualityCB.Items.Add(GetLocalizedText(m_particleQualityTextDict[quality]));
            }

            m_shadowsCB.Items.Clear();
            m_shadowsCB.Items.Add(GetLocalizedText("Off"));
            m_shadowsCB.Items.Add(GetLocalizedText("On"));

            m_distortionCB.Items.Clear();
            m_distortionCB.Items.Add(GetLocalizedText("Off"));
            m_distortionCB.Items.Add(GetLocalizedText("On"));

            m_antialiasingCB.Items.Clear();
            m_antialiasingCB.Items.Add(GetLocalizedText("Off"));
            m_antialiasingCB.Items.Add(GetLocalizedText("On"));

            m_refreshRateCB.Items.Clear();
            // Rates are added as ints, so ReadComboBoxSelectedValueAsInt can unbox them and
            // Equals-based selection matches int values.
            foreach (int rate in GSGraphicsConfig.AvailableRates)
            {
                m_refreshRateCB.Items.Add(rate);
            }

            m_formatCB.Items.Clear();
            m_formatCB.Items.AddRange(new object[] { 16, 32 });

            // Index 1 is 32 bits per pixel. The selection fires OnFormatCB_SelectedValueChanged,
            // which sets Modified and filters the resolution list already loaded above.
            m_formatCB.SelectedIndex = 1;

            comboBoxDirectX.Items.Clear();
            foreach (GSGraphicsConfig.eDirectX dir3D in m_directXTextDict.Keys)
            {
                comboBoxDirectX.Items.Add(m_directXTextDict[dir3D]);
            }

        }


        /// <summary>
        /// Looks up a resource string by key. The on/off and quality lists depend on this returning
        /// the same text each time, because saving compares by text.
        /// </summary>
        private static string GetLocalizedText(string _strKey)
        {
            return Resources.ResourceManager.GetString(_strKey);
        }

        private void UpdateAntialiasingUI()
        {
            if (m_config.AntialiasingEnabled)
            {
                m_antialiasingCB.SelectedItem = GetLocalizedText("On");
            }
            else
            {
                m_antialiasingCB.SelectedItem = GetLocalizedText("Off");
            }
        }

        private void UpdateDistortionUI()
        {
            if (m_config.DistortionEnabled)
            {
                m_distortionCB.SelectedItem = GetLocalizedText("On");
            }
            else
            {
                m_distortionCB.SelectedItem = GetLocalizedText("Off");
            }
        }

        private void UpdateParticuleQualityUI()
        {
            // Indexes the map directly, so a ParticleQuality value without a map entry throws
            // KeyNotFoundException.
            m_particleQualityCB.SelectedItem = GetLocalizedText(m_particleQualityTextDict[m_config.ParticleQuality]);
            m_particleQualityCB.Refresh();
        }

        private void UpdateShadowsUI()
        {
            if (m_config.ShadowsEnabled)
            {
                m_shadowsCB.SelectedItem = GetLocalizedText("On");
            }
            else
            {
                m_shadowsCB.SelectedItem = GetLocalizedText("Off");
            }
        }

        private void UpdateShaderQualityUI()
        {
            m_shaderQualityCB.SelectedItem = GetLocalizedText(m_shaderQualityTextDict[m_config.ShaderQuality]);
        }

        private void UpdateDirectXUI()
        {
            // Guarded because the DX11 entry may not exist. If the config names a DirectX version
            // that is not offered, the previous selection stays.
            if (m_directXTextDict.ContainsKey(m_config.SelectedDirectX))
            {
                comboBoxDirectX.SelectedItem = m_directXTextDict[m_config.SelectedDirectX];
            }
            comboBoxDirectX.Refresh();
        }

        /// <summary>
        /// Selects fields from the config's VideoMode. The aspect ratio, format and rate
        /// assignments each fire a handler that refilters the resolution list, so the resolution
        /// string is selected last against the final filtered list.
        /// </summary>
        private void UpdateResolutionUI()
        {
            SBVideoMode current = m_config.VideoMode;

            m_fullScreenCheckbox.Checked = m_config.FullScreenMode;

            checkBoxVSync.Checked = m_config.VSync;

            string aspectRatio = current.AspectRatio;
            m_aspectRatioCB.SelectedItem = aspectRatio;
            // BitsPerPixel and RefreshRate are matched against the boxed int items by value
            // equality.
            m_formatCB.SelectedItem = current.BitsPerPixel;
            m_refreshRateCB.SelectedItem = current.RefreshRate;

            string stringResolution = current.ToStringNoRateNoPixelFormat();
            m_resolutionCB.SelectedItem = stringResolution;
        }

        /// <summary>
        /// Covers the resolution, quality, effect and VSync controls only; the aspect ratio,
        /// refresh rate, format, full-screen and DirectX controls stay enabled whatever the
        /// argument.
        /// </summary>
        private void EnableControls(bool _enabled)
        {
            m_resolutionCB.Enabled = _enabled;
            m_shaderQualityCB.Enabled = _enabled;
            m_shadowsCB.Enabled = _enabled;
            m_particleQualityCB.Enabled = _enabled;
            m_distortionCB.Enabled = _enabled;
            m_antialiasingCB.Enabled = _enabled;

            checkBoxVSync.Enabled = _enabled;
        }

        /// <summary>
        /// Fixes which enum values the page offers and their resource keys. DirectX 9 is always
        /// offered, and DX11 is added only when IsWinXP() returns 0.
        /// </summary>
        private void InitTextMapping()
        {
            m_shaderQualityTextDict.Clear();
            m_shaderQualityTextDict[GSGraphicsConfig.eShaderQuality.Low] = "Low";
            m_shaderQualityTextDict[GSGraphicsConfig.eShaderQuality.Medium] = "Medium";
            m_shaderQualityTextDict[GSGraphicsConfig.eShaderQuality.High] = "High";

            m_particleQualityTextDict.Clear();
            m_particleQualityTextDict[GSGraphicsConfig.eParticleQuality.half_resolution] = "Half";
            m_particleQualityTextDict[GSGraphicsConfig.eParticleQuality.intermediate] = "Three_Quarter";
            m_particleQualityTextDict[GSGraphicsConfig.eParticleQuality.full_resolution] = "Full";

            m_directXTextDict.Clear();
            m_directXTextDict[GSGraphicsConfig.eDirectX.DX9] = "DirectX 9";

            try
            {
                // An exception from the check is swallowed, leaving DX9 as the only entry.
                if (GSGraphicsConfig.IsWinXP() == 0)
                {
                    m_directXTextDict[GSGraphicsConfig.eDirectX.DX11] = "DirectX 10 & 11";
                }
            }
            catch (Exception)
            {
            }

        }


        private int GetSelectedRefreshRate()
        {
            return ReadComboBoxSelectedValueAsInt(m_refreshRateCB);
        }

        /// <summary>
        /// Returns the selected item as an int, or -1 when nothing is selected or the item is not a
        /// boxed int; for example, a selected 32 gives 32 and an empty selection gives -1.
        /// </summary>
        private int ReadComboBoxSelectedValueAsInt(ComboBox _cb)
        {
            // `as int?` unboxes an int item and gives null for any other type.
            int? val = _cb.SelectedItem as int?;
            int res = -1;
            if (val.HasValue)
            {
                res = val.Value;
            }
            return res;
        }

        /// <summary>
        /// Narrows all video modes by refresh rate (only when one is selected), then by aspect
        /// ratio and pixel format, sorts them, and refills the resolution box. It keeps the old
        /// resolution if it is still listed, otherwise it falls back to the first entry. Each path
        /// ends by updating whether saving is allowed.
        /// </summary>
        private void RefreshResolutionsFiltersApplied()
        {
            List<SBVideoMode> modes = GSGraphicsConfig.VideoModes;

            // filter by selected Refresh rate
            int refreshRate = GetSelectedRefreshRate();
            // A rate of -1 (nothing selected) skips this filter and starts from the full mode
            // list.
            if (refreshRate > 0)
            {
                modes = GSGraphicsConfig.GetVideoModesWithRefreshRate(refreshRate);
            }

            // filter by selected Aspect Ratio
            string ratio = GetSelectedAspectRatio();
            // Unlike the rate filter, this and the format filter run even when nothing is
            // selected, passing a null ratio or a format of -1 to GSGraphicsConfig.
            modes = GSGraphicsConfig.GetVideoModesWithAspectRatio(ratio, modes);

            // filter by selected PixelFormat
            int format = GetSelectedBitsPerPixelFormat();
            modes = GSGraphicsConfig.GetVideoModesWithPixelFormat(format, modes);

            // sort resolutions
            modes.Sort(GSGraphicsConfig.CompareVideoModesByResolution);

            // store resolutions in a string list
            List<string> resolutionList = new List<string>();
            foreach (SBVideoMode mode in modes)
            {
                resolutionList.Add(mode.ToStringNoRateNoPixelFormat());
            }


            // Captured before Clear, which drops the current selection.
            string oldSelectedResolution = m_resolutionCB.SelectedItem as string;
            m_resolutionCB.Items.Clear();
            foreach (string resolution in resolutionList)
            {
                // The string leaves out rate and pixel format, so modes that differ only in those
                // fields would repeat; only the first copy is kept, which keeps the sorted order.
                if ( ! m_resolutionCB.Items.Contains(resolution) )
                {
                    m_resolutionCB.Items.Add(resolution);
                }
            }

            if (!string.IsNullOrEmpty(oldSelectedResolution))
            {
                if (m_resolutionCB.Items.Contains(oldSelectedResolution))
                {
                    m_resolutionCB.SelectedItem = oldSelectedResolution;
                    // Text is set together with SelectedItem so the shown text matches the kept
                    // entry.
                    m_resolutionCB.Text = oldSelectedResolution;
                    ValidateSavePossible();
                    return;
                }
            }

            // The old choice is gone or was empty, so the smallest resolution in sort order
            // becomes the selection.
            if (m_resolutionCB.Items.Count > 0)
            {
                oldSelectedResolution = m_resolutionCB.Items[0] as string;
                m_resolutionCB.SelectedItem = oldSelectedResolution; // use of Text as SelectedText does not exists
                m_resolutionCB.Text = oldSelectedResolution;
                ValidateSavePossible();
            }
            else
            {
                // Empty list: only tries to reselect the mode built from the current selections,
                // then disables saving because the list has no items.
                SBVideoMode vMode = GetSelectedVideoMode();
                string strMode = vMode.ToStringNoRateNoPixelFormat();
                if (m_resolutionCB.Items.Contains(strMode))
                {
                    m_resolutionCB.SelectedItem = strMode;
                }
                ValidateSavePossible();
            }
        }

        private int GetSelectedBitsPerPixelFormat()
        {
            return ReadComboBoxSelectedValueAsInt(m_formatCB);
        }

        private string GetSelectedAspectRatio()
        {
            return m_aspectRatioCB.SelectedItem as string;
        }

        /// <summary>
        /// Saving is allowed only when the resolution, aspect ratio and refresh rate lists all have
        /// items and a resolution is selected; the format list is not checked.
        /// </summary>
        private void ValidateSavePossible()
        {
            bool enabled = m_resolutionCB.Items.Count > 0;
            enabled &= m_aspectRatioCB.Items.Count > 0;
            enabled &= m_refreshRateCB.Items.Count > 0;
            enabled &= m_resolutionCB.SelectedItem != null;

            // Goes through the main form's static instance, so this page expects that form to
            // exist whenever a handler calls this.
            GSMainForm.Instance.SetSaveEnabled(enabled);


        }

        /// <summary>
        /// These controls only mark the page as modified; the handlers that also refilter or
        /// revalidate are wired in InitializeComponent.
        /// </summary>
        private void InitEvents()
        {
            m_shadowsCB.SelectedValueChanged += OnControl_SelectedValueModified;
            m_antialiasingCB.SelectedValueChanged += OnControl_SelectedValueModified;
            m_particleQualityCB.SelectedValueChanged += OnControl_SelectedValueModified;
            m_distortionCB.SelectedValueChanged += OnControl_SelectedValueModified;
            m_shaderQualityCB.SelectedValueChanged += OnControl_SelectedValueModified;
            m_fullScreenCheckbox.CheckedChanged += OnControl_SelectedValueModified;

        }

        /// <summary>
        /// Changing the ratio changes which resolutions fit, so the resolution list is rebuilt,
        /// which also revalidates saving.
        /// </summary>
        void OnAspectRatioCB_SelectedValueChanged(object sender, EventArgs e)
        {
            m_modified = true;
            RefreshResolutionsFiltersApplied();
        }

        private void OnFormatCB_SelectedValueChanged(object sender, EventArgs e)
        {
            m_modified = true;
            RefreshResolutionsFiltersApplied();
        }

        private void OnRefreshRateCB_SelectedValueChanged(object sender, EventArgs e)
        {
            m_modified = true;
            RefreshResolutionsFiltersApplied();
        }


        /// <summary>
        /// Only the selection changed, not the list, so no refiltering is needed, just the save
        /// check.
        /// </summary>
        private void m_resolutionCB_SelectedValueChanged(object sender, EventArgs e)
        {
            m_modified = true;
            ValidateSavePossible();
        }

        /// <summary>
        /// Marks the page modified without refiltering, because VSync does not affect the
        /// resolution list.
        /// </summary>
        private void OnVSyncCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            m_modified = true;
        }


        /// <summary>
        /// Revalidates saving on a DirectX change even though the save check does not read the
        /// DirectX box.
        /// </summary>
        private void comboBoxDirectX_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_modified = true;
            ValidateSavePossible();
        }

        /// <summary>
        /// Shared handler for settings that affect neither the resolution list nor whether saving
        /// is allowed.
        /// </summary>
        private void OnControl_SelectedValueModified(object sender, EventArgs e)
        {
            m_modified = true;
        }
        
    }
}
