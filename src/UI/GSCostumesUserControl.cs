/*
 * Lets the user pick a costume from a drop-down list and previews its picture. Costume names are
 * mapped to display text and a bitmap once, at construction. Assigning Config rebuilds the list
 * from the config's costumes, plus its locked costumes when Unlocked is set, keeps only names
 * whose content is found on disk, and preselects the configured costume. Selection changes update
 * the preview and set Modified, and UpdateConfig writes the selected costume name back into the
 * config. The list is built only when Config is assigned, so Unlocked must be set before that
 * assignment to take effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BravaFen.UI
{
    partial class GSCostumesUserControl : UserControl
    {
        /// <summary>
        /// Hidden from the designer's property grid. Assigning it repopulates the combo box at
        /// once, so the control reflects whichever config was set last.
        /// </summary>
        [Browsable(false)]
        public BravaFen.ConfigData.GSCostumeConfig Config
        {
            set
            {
                m_config = value;
                UpdateControls();
            }
            get { return m_config; }
        }

        /// <summary>
        /// Every selection change sets this to true, including the changes UpdateControls makes
        /// while filling the list, so it can read true right after Config is assigned.
        /// </summary>
        public bool Modified
        {
            set { m_modified = value; }
            get { return m_modified; }
        }

        /// <summary>
        /// Only UpdateAvailableCostumes reads this, so changing it has no visible effect until
        /// Config is assigned again.
        /// </summary>
        public bool Unlocked
        {
            set { m_unlocked = value; }
            get { return m_unlocked; }
        }

        //-------------
        // Private
        //-------------
        BravaFen.ConfigData.GSCostumeConfig m_config = new BravaFen.ConfigData.GSCostumeConfig();
        bool m_modified = false;
        /// <summary>
        /// Keyed by internal costume name. InitializeMapping fills it, and the selection handler
        /// reads it for the preview image.
        /// </summary>
        Dictionary<string, System.Drawing.Bitmap> m_costumesPicture = new Dictionary<string, System.Drawing.Bitmap>();
        /// <summary>
        /// Maps internal name to display text. The combo box holds the display text, so a selection
        /// is mapped back through a reverse search of this dictionary.
        /// </summary>
        Dictionary<string, string> m_costumeDisplayStringMapping = new Dictionary<string, string>();
        /// <summary>
        /// The names offered in the combo box, in config order, rebuilt on every UpdateControls.
        /// </summary>
        System.Collections.Generic.List<string> m_availableCostumes = new System.Collections.Generic.List<string>();
        bool m_unlocked = false;


        //---------------------------------------------------------------------------------
        // Constructor
        //---------------------------------------------------------------------------------
        public GSCostumesUserControl()
        {
            InitializeComponent();
            // The mappings must exist before Config is first assigned, because UpdateControls
            // looks up the display text for each available name.
            InitializeMapping();
        }

        //---------------------------------------------------------------------------------
        // Update config
        //---------------------------------------------------------------------------------
        public void UpdateConfig()
        {
            // Nothing is written when no costume is selected. GetSelectedCostume then returns an
            // empty string, and the config keeps its previous SelectedCostume.
            if (m_config != null)
            {
                string selectedCostumeName = GetSelectedCostume();
                if (!string.IsNullOrEmpty(selectedCostumeName))
                {
                    m_config.SelectedCostume = selectedCostumeName;
                }
            }
        }

        //---------------------------------------------------------------------------------
        // InitializeMapping
        //---------------------------------------------------------------------------------
        private void InitializeMapping()
        {
            // Clearing first matters because AddCostume uses Dictionary.Add, which throws on a key
            // that is already present.
            m_costumesPicture.Clear();
            m_costumeDisplayStringMapping.Clear();

            // The second argument is the text shown in the list and the third is the preview
            // bitmap, both taken from the project resources.
            AddCostume("Original", Properties.Resources.Original, Properties.Resources.Skin_Classic);
            AddCostume("RobotPuppet", Properties.Resources.RobotPuppet, Properties.Resources.Skin_Puppets);
            AddCostume("SwapSwap", Properties.Resources.SwapSwap, Properties.Resources.Skin_Twisted_Sisters);
            AddCostume("AngelDevil", Properties.Resources.AngelDevil, Properties.Resources.Skin_Angel_Evil);
            AddCostume("KickstarterLORVOZA", Properties.Resources.KickstarterLORVOZA, Properties.Resources.Skin_Backer);
            AddCostume("LinkCrow", Properties.Resources.LinkCrow, Properties.Resources.Skin_Adventure);
        }

        //---------------------------------------------------------------------------------
        // Update controls
        //---------------------------------------------------------------------------------
        private void UpdateControls()
        {
            UpdateAvailableCostumes();

            // The items are rebuilt from scratch, in the order of m_availableCostumes.
            comboBoxCostumes.Items.Clear();
            foreach (string costumeName in m_availableCostumes)
            {
                comboBoxCostumes.Items.Add(m_costumeDisplayStringMapping[costumeName]);
            }

            if (m_config != null)
            {
                // The configured costume is selected only if it is known and also present in the
                // rebuilt list. Otherwise the fallback below applies.
                if (m_costumeDisplayStringMapping.ContainsKey(m_config.SelectedCostume))
                {
                    string displayText = m_costumeDisplayStringMapping[m_config.SelectedCostume];
                    if (comboBoxCostumes.Items.Contains(displayText))
                    {
                        // Setting the selection raises SelectedIndexChanged, which updates the
                        // preview and sets Modified.
                        comboBoxCostumes.SelectedItem = displayText;
                    }
                }
            }

            // If the skin could not be set properly, then set the first one available
            if ((comboBoxCostumes.SelectedItem == null) && (comboBoxCostumes.Items.Count > 0))
            {
                // For example, when the config names a locked costume while Unlocked is false, the
                // first available entry is shown instead.
                comboBoxCostumes.SelectedIndex = 0;
            }
        }

        //---------------------------------------------------------------------------------
        // Update available costumes
        //---------------------------------------------------------------------------------
        private void UpdateAvailableCostumes()
        {
            m_availableCostumes.Clear();
            if (m_config != null)
            {
                // Copied into a new list, so appending the locked costumes leaves the config's own
                // Costumes collection unchanged.
                List<string> availableCostumes = new List<string>(m_config.Costumes);
                if (m_unlocked)
                {
                    availableCostumes.AddRange(m_config.LockedCostumes);
                }

                // Names whose content is not found on disk are dropped. Duplicates between the two
                // source lists are kept as they come.
                foreach (string costumeName in availableCostumes)
                {
                    if (CostumeIsPresent(costumeName))
                    {
                        m_availableCostumes.Add(costumeName);
                    }
                }
            }
        }

        //---------------------------------------------------------------------------------
        // CostumeIsPresent
        //---------------------------------------------------------------------------------
        private bool CostumeIsPresent(string _costume)
        {
            // The "Original" costume needs no added content and always counts as present.
            if (_costume == "Original")
                return true;

            // The lookup is relative to the process's current directory. If that is X\bin, the
            // file checked for RobotPuppet is X\added_content\RobotPuppet.pak.
            string rootDir = System.IO.Directory.GetParent(Environment.CurrentDirectory).FullName;
            string addedContentDir = System.IO.Path.Combine(rootDir, "added_content");
            string expectedFullPath = System.IO.Path.Combine(addedContentDir, _costume + ".pak");
            if (System.IO.File.Exists(expectedFullPath))
            {
                return true;
            }

            return false;
        }

        //---------------------------------------------------------------------------------
        // AddCostume
        //---------------------------------------------------------------------------------
        void AddCostume(string _costumeName, string _costumeDisplayedText, Bitmap _bitmap)
        {
            // Both dictionaries use the same key, so every registered costume name has both
            // display text and a picture.
            m_costumeDisplayStringMapping.Add(_costumeName, _costumeDisplayedText);
            m_costumesPicture.Add(_costumeName, _bitmap);
        }


        //---------------------------------------------------------------------------------
        // Get the costume selected by the user
        //---------------------------------------------------------------------------------
        private string GetSelectedCostume()
        {
            // A null selection passes through as null text, which matches no display entry and
            // yields an empty name.
            string displayedText = comboBoxCostumes.SelectedItem as string;
            return GetCostumeNameFromDisplayedText(displayedText);
        }

        //---------------------------------------------------------------------------------
        // Get the costume name from displayed text
        //---------------------------------------------------------------------------------
        private string GetCostumeNameFromDisplayedText(string _displayedText)
        {
            // Reverse lookup by value. If two names shared the same display text, the first one in
            // the dictionary's enumeration would win.
            foreach (string costumeKeyName in m_costumeDisplayStringMapping.Keys)
            {
                if (m_costumeDisplayStringMapping[costumeKeyName] == _displayedText)
                {
                    return costumeKeyName;
                }
            }

            // The empty string means "no costume", and both UpdateConfig and the preview treat it
            // as nothing selected.
            return "";
        }


        //---------------------------------------------------------------------------------
        // Costumes have changed
        //---------------------------------------------------------------------------------
        private void comboBoxCostumes_SelectedIndexChanged(object sender, EventArgs e)
        {
            Modified = true;

            string currentCostumeName = GetSelectedCostume();
            Bitmap costumeBitmap = null;
            // An empty or unknown name leaves the bitmap null, which clears the preview.
            if (m_costumesPicture.ContainsKey(currentCostumeName))
            {
                costumeBitmap = m_costumesPicture[currentCostumeName];
            }

            m_pictureBox.BackgroundImage = costumeBitmap;
            // Stretch scales the bitmap to fill the picture box bounds.
            m_pictureBox.BackgroundImageLayout = ImageLayout.Stretch;
        }
    }
}
