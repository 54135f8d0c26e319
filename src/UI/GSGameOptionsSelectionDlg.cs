/*
 * A user control that lets the user pick the game language from a combo box listing en-US and
 * de-DE by display name. The first selection comes from the "locale=" line of the ini file at
 * IniFilePath. If that file does not exist, it comes from the game's registry install key or the
 * current culture. The result then falls back through parent cultures to one in the list, or to
 * en-US. Save writes the chosen culture back as a single locale line. Modified records selection
 * changes after the initial one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Resources;
using Microsoft.Win32;

namespace BravaFen.UI
{
    public partial class GSGameOptionsSelectionDlg : UserControl
    {
        /// <summary>
        /// Maps each combo box entry, a name from GetCultureDisplayName, to its specific culture.
        /// InitLanguages fills this and the combo box with the same keys, and GetSelectedCulture
        /// relies on that.
        /// </summary>
        private Dictionary<string, CultureInfo> m_cultures = new Dictionary<string, CultureInfo>();
        private string m_iniFilePath = "";
        private bool m_modified = false;
        private bool m_internalVersion = true;

        public GSGameOptionsSelectionDlg()
        {
            InitializeComponent();
            Text = GSMainForm.DEFAULT_GAME_NAME + " - " + Properties.Resources.Language_Selection;

            // With an empty path File.Exists is false, so the first selection comes from the
            // registry or the current cultures.
            m_iniFilePath = "";

            InitLanguages();

            SelectInitialCulture(m_iniFilePath);
        }

        private void SelectInitialCulture(string _iniFilePath)
        {
            CultureInfo culture = GetCurrentInitialCulture(_iniFilePath, new List<CultureInfo>(m_cultures.Values));

            string strInitCulture = GetCultureDisplayName(culture);
            // The name always matches an item, because the chosen culture is either in the list or
            // en-US. Setting it raises SelectedIndexChanged, which sets Modified; this is not a
            // change by the user, so Modified is cleared again.
            comboBoxLanguage.SelectedItem = strInitCulture;
            m_modified = false;
        }

        private void InitLanguages()
        {
            // Both are cleared so that a rebuild from the IniFilePath setter does not add the same
            // names twice, which would make Dictionary.Add throw.
            m_cultures.Clear();
            comboBoxLanguage.Items.Clear();

            CultureInfo cultureUS = new CultureInfo("en-US");
            AddCulture(cultureUS);
            CultureInfo cultureDE = new CultureInfo("de-DE");
            AddCulture(cultureDE);

            List<string> cultureNamesToAdd = new List<string>();
            cultureNamesToAdd.AddRange(m_cultures.Keys);

            comboBoxLanguage.Items.AddRange(cultureNamesToAdd.ToArray());

        }

        /// <summary>
        /// A specific culture such as en-US gets its parent neutral culture's name, the display
        /// name of en. A neutral culture, whose parent is the invariant culture, keeps its own
        /// name.
        /// </summary>
        internal static string GetCultureDisplayName(CultureInfo _culture)
        {
            string strResult = _culture.DisplayName;
            if (_culture.Parent != CultureInfo.InvariantCulture)	// neutral
            {
                strResult = _culture.Parent.DisplayName;
            }

            return strResult;
        }

        /// <summary>
        /// Two cultures with the same display name, such as en-US and en-GB, cannot both be added,
        /// because Add throws ArgumentException on a duplicate key.
        /// </summary>
        private void AddCulture(CultureInfo _culture)
        {
            m_cultures.Add(GetCultureDisplayName(_culture), _culture);
        }

        /// <summary>
        /// get last selection or if no file available, search for the game installation.
        /// </summary>
        internal static CultureInfo GetCurrentInitialCulture(string _iniFilePath, List<CultureInfo> _cultures)
        {
            CultureInfo res = Thread.CurrentThread.CurrentCulture;
            if (File.Exists(_iniFilePath))
            {
                // search current locale
                string[] strLines = File.ReadAllLines(_iniFilePath);
                foreach (string line in strLines)
                {
                    if (line.StartsWith("locale="))
                    {
                        // Empty parts are dropped, so "locale=" alone gives one part and is
                        // skipped, and the search goes on to later lines. "locale=de_DE" gives
                        // "de_DE".
                        string[] strValues = line.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        if (strValues.Length > 1)
                        {
                            string foundCulture = strValues[1];
                            foundCulture = SavedCultureNameToCultureName(foundCulture);

                            CultureInfo culture = CultureInfo.InvariantCulture;
                            try
                            {
                                // An unknown name makes GetCultureInfo throw. The invariant
                                // culture then marks the value as unusable, so res keeps the
                                // thread culture.
                                culture = CultureInfo.GetCultureInfo(foundCulture);
                            }
                            catch (Exception)
                            {
                                culture = CultureInfo.InvariantCulture;
                            }
                            if (culture != CultureInfo.InvariantCulture)
                            {
                                res = culture;
                            }
                            // Only the first locale line with a value is used, even if its culture
                            // could not be resolved.
                            break;
                        }
                    }
                }

            }
            else
            { // select language of the game installation
                // In this branch the UI culture, not the thread culture, is the default, and a
                // registry Locale value overrides it.
                CultureInfo culture = CultureInfo.CurrentUICulture;

                string installKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Giana Sisters - Twisted Dreams";

                RegistryKey subKey = null;
                string strLanguage = "";
                if (Registry.LocalMachine != null)
                {
                    subKey = Registry.LocalMachine.OpenSubKey(installKey);
                }
                if (subKey != null)
                {
                    // A missing value, or one that is not a string, gives null and counts as no
                    // language.
                    strLanguage = subKey.GetValue("Locale", null) as string;
                    subKey.Close();
                }

                if (!string.IsNullOrEmpty(strLanguage))
                {
                    // get language from registry
                    try
                    {
                        strLanguage = SavedCultureNameToCultureName(strLanguage);
                        culture = CultureInfo.GetCultureInfo(strLanguage);
                    }
                    catch (Exception)
                    {
                        culture = CultureInfo.InvariantCulture;
                    }
                }
                else
                {
                }
                if (culture != CultureInfo.InvariantCulture)
                {
                    res = culture;
                }
            }


            // Climbs the parent chain until it reaches a culture in the list. The invariant
            // culture's parent is itself, so the loop ends. Example: fr-FR goes to fr, then to
            // invariant, then to en-US. de-AT also ends at en-US, because its parent de is not in
            // the list.
            while ((res != CultureInfo.InvariantCulture) && !_cultures.Contains(res))
            {
                res = res.Parent;
            }

            if (res == CultureInfo.InvariantCulture)
            {
                res = CultureInfo.GetCultureInfo("en-US");
            }

            return res;
        }

        /// <summary>
        /// Saved names use underscores, so de_DE becomes de-DE. CultureNameToSavedCultureName is
        /// the inverse used for writing.
        /// </summary>
        internal static string SavedCultureNameToCultureName(string _strCulture)
        {
            _strCulture = _strCulture.Replace('_', '-');
            return _strCulture;
        }

        internal static string CultureNameToSavedCultureName(string _cultureName)
        {
            _cultureName = _cultureName.Replace('-', '_');
            return _cultureName;
        }

        /// <summary>
        /// This is the main save function.
        /// </summary>
        public void Save()
        {
            // IniFilePath must be set before Save, because with the default empty path the file
            // write throws. Save leaves Modified unchanged.
            CultureInfo culture = GetSelectedCulture();

            string filePath = m_iniFilePath;

            SaveLanguage(culture, filePath);

            if (m_internalVersion)
            {
            }
        }

        /// <summary>
        /// This saves currently selected language to the ini file.
        /// </summary>
        internal static void SaveLanguage(CultureInfo _selectedCulture, string _filePath)
        {
            // The whole file is replaced by one line. For example, de-DE is written as
            // locale=de_DE, which GetCurrentInitialCulture reads back.
            string strCulture = _selectedCulture.Name;
            strCulture = CultureNameToSavedCultureName(strCulture);
            string strLocale = "locale=" + strCulture;

            File.WriteAllLines(_filePath, new string[] { strLocale });
        }

        private CultureInfo GetSelectedCulture()
        {
            // The DropDownList style and the initial selection keep SelectedItem one of the
            // dictionary's keys. With nothing selected, the lookup would get null and throw.
            string selectedDisplayName = comboBoxLanguage.SelectedItem as string;

            CultureInfo culture = m_cultures[selectedDisplayName];
            return culture;
        }

        private void comboBoxLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Code-driven selections also raise this event, so SelectInitialCulture clears the
            // flag afterwards.
            m_modified = true;
        }

        /// <summary>
        /// Hidden from the designer's property grid. Setting a new path rebuilds the list and
        /// reselects from that file, which resets Modified. Setting the same path does nothing.
        /// </summary>
        [Browsable(false)]
        public String IniFilePath
        {
            get { return m_iniFilePath; }
            set
            {
                if (m_iniFilePath == value)	// nothing changed
                {
                }
                else
                {
                    m_iniFilePath = value;
                    InitLanguages();
                    SelectInitialCulture(m_iniFilePath);
                }
            }
        }

        public bool Modified
        {
            get { return m_modified; }
            set { m_modified = value; }
        }

    }
}
