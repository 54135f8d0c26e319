using System.ComponentModel;
using System.Windows.Forms;
using BravaFen.ConfigData;
using BravaFen.Properties;

namespace BravaFen.UI
{
    public class GSAudioUserControl : UserControl
    {
        private const string ALL_MUSIC_STYLES = "AllMusicStyles";
        private const string CUTE_MUSIC_STYLE = "MusicStyle_Cute";
        private const string PUNK_MUSIC_STYLE = "MusicStyle_Punk";

        public GSAudioConfig Config
        {
            get => m_config;
            set
            {
                if (m_config == value) return;
                m_config = value;
                UpdateControls();
            }
        }

        public bool Modified
        {
            get => m_modified;
            set => m_modified = value;
        }

        private CheckBox m_soundCheckbox;
        private GroupBox groupBox1;
        private Label label3;
        private TrackBar m_volumeTrackBar;
        private TrackBar m_effectsVolumeTrackBar;
        private Label label4;
        private TrackBar trackBarAmbientVolume;
        private Label label2;
        private TrackBar m_voiceVolumeTrackBar;
        private Label label5;
        private TrackBar m_verbositySlider;
        private Label label1;

        private GSAudioConfig m_config = null;
        private bool          m_modified;

        public GSAudioUserControl()
        {
            InitializeComponent();
            m_volumeTrackBar.ValueChanged += OnControl_ValueModified;
            m_effectsVolumeTrackBar.ValueChanged += OnControl_ValueModified;
            trackBarAmbientVolume.ValueChanged += OnControl_ValueModified;
            m_voiceVolumeTrackBar.ValueChanged += OnControl_ValueModified;
            m_verbositySlider.ValueChanged += OnControl_ValueModified;
        }

        public void InitializeControls()
        {
            InitControls();
            UpdateControls();
        }

        public void UpdateConfig()
        {
            if (m_config == null) return;
            m_config.MusicVolume = m_volumeTrackBar.Value / 100.0f;
            m_config.SoundEffectsVolume = m_effectsVolumeTrackBar.Value / 100.0f;
            m_config.AmbientVolume = trackBarAmbientVolume.Value / 100.0f;
            m_config.VoiceVolume = m_voiceVolumeTrackBar.Value / 100.0f;
            m_config.VerbosityVolume = m_verbositySlider.Value / 100.0f;
            m_config.SoundEnabled = !m_soundCheckbox.Checked;
            m_config.MusicStyle = GSAudioConfig.eMusicStyle.Both;
        }

        internal static string MusicStyleToLocalizedString(GSAudioConfig.eMusicStyle _style)
        {
            return GetLocalizedText(_style switch
            {
                                       GSAudioConfig.eMusicStyle.Cute  => CUTE_MUSIC_STYLE,
                                       GSAudioConfig.eMusicStyle.Punk  => PUNK_MUSIC_STYLE,
                                       _                               => ALL_MUSIC_STYLES,
                                   });
        }

        internal static GSAudioConfig.eMusicStyle LocalizedStringToMusicStyle(string _style)
        {
            var style = GSAudioConfig.eMusicStyle.Both;
            if (!string.IsNullOrEmpty(_style) && _style == GetLocalizedText(CUTE_MUSIC_STYLE))
            {
                style = GSAudioConfig.eMusicStyle.Cute;
            } else if (!string.IsNullOrEmpty(_style) && _style == GetLocalizedText(PUNK_MUSIC_STYLE))
            {
                style = GSAudioConfig.eMusicStyle.Punk;
            }
            return style;
        }

        private static string GetLocalizedText(string _strKey)
        {
            return Resources.ResourceManager.GetString(_strKey);
        }

        private void InitControls()
        {
            m_volumeTrackBar.Minimum = 0;
            m_volumeTrackBar.Maximum = 100;
            m_volumeTrackBar.Value = 50;
            m_volumeTrackBar.TickFrequency = 10;
            m_volumeTrackBar.SmallChange = 10;
            m_effectsVolumeTrackBar.Minimum = 0;
            m_effectsVolumeTrackBar.Maximum = 100;
            m_effectsVolumeTrackBar.Value = 50;
            m_effectsVolumeTrackBar.TickFrequency = 10;
            m_effectsVolumeTrackBar.SmallChange = 10;
            trackBarAmbientVolume.Minimum = 0;
            trackBarAmbientVolume.Maximum = 100;
            trackBarAmbientVolume.Value = 50;
            trackBarAmbientVolume.TickFrequency = 10;
            trackBarAmbientVolume.SmallChange = 10;
            m_voiceVolumeTrackBar.Minimum = 0;
            m_voiceVolumeTrackBar.Maximum = 100;
            m_voiceVolumeTrackBar.Value = 50;
            m_voiceVolumeTrackBar.TickFrequency = 10;
            m_voiceVolumeTrackBar.SmallChange = 10;
            m_verbositySlider.Minimum = 0;
            m_verbositySlider.Maximum = 100;
            m_verbositySlider.Value = 50;
            m_verbositySlider.TickFrequency = 10;
            m_verbositySlider.SmallChange = 10;
            EnableMusic(false);
        }

        private void EnableMusic(bool _enabled)
        {
            m_volumeTrackBar.Enabled = _enabled;
            m_effectsVolumeTrackBar.Enabled = _enabled;
            trackBarAmbientVolume.Enabled = _enabled;
            m_voiceVolumeTrackBar.Enabled = _enabled;
        }

        private void UpdateControls()
        {
            if (m_config == null)
            {
                m_soundCheckbox.Checked = true;
                EnableMusic(false);
                return;
            }

            m_soundCheckbox.Checked = !m_config.SoundEnabled;
            EnableMusic(m_config.SoundEnabled);

            m_volumeTrackBar.Value = (int) (m_config.MusicVolume * 100.0f);
            m_effectsVolumeTrackBar.Value = (int) (m_config.SoundEffectsVolume * 100.0f);
            trackBarAmbientVolume.Value = (int) (m_config.AmbientVolume * 100.0f);
            m_voiceVolumeTrackBar.Value = (int) (m_config.VoiceVolume * 100.0f);
            m_verbositySlider.Value = (int) (m_config.VerbosityVolume * 100.0f);
            string strMusicStyle = MusicStyleToLocalizedString(m_config.MusicStyle);
        }

        private void OnControl_ValueModified(object sender, System.EventArgs e)
        {
            m_modified = true;
        }

        private void OnSoundCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            bool enableControls = !m_soundCheckbox.Checked;
            EnableMusic(enableControls);
            m_modified = true;
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSAudioUserControl));
            this.m_soundCheckbox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_verbositySlider = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.m_voiceVolumeTrackBar = new System.Windows.Forms.TrackBar();
            this.label5 = new System.Windows.Forms.Label();
            this.trackBarAmbientVolume = new System.Windows.Forms.TrackBar();
            this.label2 = new System.Windows.Forms.Label();
            this.m_effectsVolumeTrackBar = new System.Windows.Forms.TrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.m_volumeTrackBar = new System.Windows.Forms.TrackBar();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_verbositySlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_voiceVolumeTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAmbientVolume)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_effectsVolumeTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_volumeTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // m_soundCheckbox
            // 
            resources.ApplyResources(this.m_soundCheckbox, "m_soundCheckbox");
            this.m_soundCheckbox.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.m_soundCheckbox.Name = "m_soundCheckbox";
            this.m_soundCheckbox.UseVisualStyleBackColor = true;
            this.m_soundCheckbox.CheckedChanged += new System.EventHandler(this.OnSoundCheckbox_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_verbositySlider);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.m_voiceVolumeTrackBar);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.trackBarAmbientVolume);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.m_effectsVolumeTrackBar);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.m_volumeTrackBar);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.m_soundCheckbox);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_verbositySlider
            // 
            resources.ApplyResources(this.m_verbositySlider, "m_verbositySlider");
            this.m_verbositySlider.Name = "m_verbositySlider";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label1.Name = "label1";
            // 
            // m_voiceVolumeTrackBar
            // 
            resources.ApplyResources(this.m_voiceVolumeTrackBar, "m_voiceVolumeTrackBar");
            this.m_voiceVolumeTrackBar.Name = "m_voiceVolumeTrackBar";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label5.Name = "label5";
            // 
            // trackBarAmbientVolume
            // 
            resources.ApplyResources(this.trackBarAmbientVolume, "trackBarAmbientVolume");
            this.trackBarAmbientVolume.Name = "trackBarAmbientVolume";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label2.Name = "label2";
            // 
            // m_effectsVolumeTrackBar
            // 
            resources.ApplyResources(this.m_effectsVolumeTrackBar, "m_effectsVolumeTrackBar");
            this.m_effectsVolumeTrackBar.Name = "m_effectsVolumeTrackBar";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label4.Name = "label4";
            // 
            // m_volumeTrackBar
            // 
            resources.ApplyResources(this.m_volumeTrackBar, "m_volumeTrackBar");
            this.m_volumeTrackBar.Name = "m_volumeTrackBar";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label3.Name = "label3";
            // 
            // GSAudioUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Resources.Audio_backg;
            this.Controls.Add(this.groupBox1);
            this.Name = "GSAudioUserControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_verbositySlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_voiceVolumeTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAmbientVolume)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_effectsVolumeTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_volumeTrackBar)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
