namespace BravaFen.UI
{
    using System.Windows.Forms;
    using BravaFen.ConfigData;
    using System.Collections.Generic;

    /// <summary>
    /// Game controls layout and the views generated for it.
    /// </summary>
    public class GSControlLayout
    {
        private GSControlsConfig m_config = null;
        private Dictionary<GSControlsConfig.eGameControls, GSInputSetUserControl> m_views = new Dictionary<GSControlsConfig.eGameControls, GSInputSetUserControl>();
        private bool m_readOnly = false;
        private string m_name = "Layout(DefaultName)";
        private string m_filename = "";
        private bool m_isUserDefined = false;
        private string m_fullPath;

        public string FullPath
        {
            get { return m_fullPath; }
            set { m_fullPath = value; }
        }

        public GSControlsConfig Config
        {
            get { return m_config; }
            set 
            {
                // The same instance is ignored, so its views are not rebuilt. Any other value,
                // including null, clears the views and regenerates them, which discards the
                // existing panels.
                if (m_config == value)
                    return;
                m_config = value;
                Generate();
            }
        }

        /// <summary>
        /// Key: Control Identifier. E.g: Swirl, Jump, ... Value: Sub panel.
        /// </summary>
        public Dictionary<GSControlsConfig.eGameControls, GSInputSetUserControl> Views
        {
            get { return m_views; }
            set { m_views = value; }
        }

        /// <summary>
        /// Determine if the layout is read-only
        /// </summary>
        public bool ReadOnly
        {
            get { return m_readOnly; }
            set { m_readOnly = value; }
        }

        /// <summary>
        /// Name of the layout.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Filename of the layout.
        /// </summary>
        public string Filename
        {
            get { return m_filename; }
            set { m_filename = value; }
        }

        /// <summary>
        /// If the layout is user defined (not read only)
        /// </summary>
        public bool IsUserDefined
        {
            get { return m_isUserDefined; }
            set { m_isUserDefined = value; }
        }

        /// <summary>
        /// Initializes the game controls layout view from specified configuration.
        /// </summary>
        /// <param name="_config">Configuration to load.</param>
        /// <param name="_bReadOnly">If true, the layout cannot be edited.</param>
        public GSControlLayout(GSControlsConfig _config, bool _bReadOnly)
        {
            m_config = _config;
            m_readOnly = _bReadOnly;

            // Views are built once, here. The ReadOnly setter only stores the flag, so changing it
            // later leaves the Enabled state of existing panels unchanged until Generate runs
            // again.
            Generate();
        }

        /// <summary>
        /// Update current view with layout.
        /// </summary>
        /// <param name="_layout">Layout whose configuration is copied.</param>
        public void Apply(GSControlLayout _layout)
        {
            // The Config setter is bypassed, so there is no equality check. Generate is always
            // called, even if the result equals the current config.
            m_config = GSControlsConfig.FromConfig(_layout.Config);

            Generate();
        }

        /// <summary>
        /// Generates the various view for specified configuration.
        /// </summary>
        private void Generate()
        {
            // Cleared first so panels for actions missing from the new config do not remain. With
            // a null config the dictionary stays empty.
            m_views.Clear();
            if (m_config == null)
                return;
            foreach (var key in m_config.Controls.Keys)
            {
                GSInputSetUserControl input = new GSInputSetUserControl(m_config, key, m_config.Controls[key], m_readOnly);
                input.Enabled = !m_readOnly;
                m_views[key] = input;
            }

            // Runs only after every panel exists. Dash's panel is slaved to Swirl's only when both
            // actions are present in the config.
            if (m_views.ContainsKey(GSControlsConfig.eGameControls.Swirl) &&
                m_views.ContainsKey(GSControlsConfig.eGameControls.Dash))
            {
                m_views[GSControlsConfig.eGameControls.Swirl].SlavedInputSets.Add(m_views[GSControlsConfig.eGameControls.Dash]);
            }
        }
    }
}
