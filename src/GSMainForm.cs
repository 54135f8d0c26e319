/*
 * Runs the game's settings window: it loads input, graphics, audio, portrait and costume settings
 * from files under the user's documents folder into shared config objects, binds each to the user
 * control on its tab page, and writes them back on save. The constructor resolves file paths and
 * loads the configs before OnLoad fills the pages, and that order matters because loading reads
 * the paths and filling reads the loaded objects. Tab Selecting rebinds a page from its config
 * object, Deselecting offers to save just the page being left, and TrySaveSettings saves every
 * enabled page at once. With m_useSaveToXmlNode set, audio and input options are merged into an
 * XML profile entry by entry, while the layout name stays in inputconfig.ini. Keys stored in an
 * unlock file turn on the portrait and costume tabs, and gamepad input arrives through the
 * receiver methods, which turn it into key presses or tab changes depending on the focused control
 * and whether a message box is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BravaFen.ConfigData;
using BravaFen.UIController;
using System.IO;
using BravaFen.UI;
using System.Text;
using System.Xml;
using BravaFen.Keys;

namespace BravaFen
{ 
    public partial class GSMainForm : Form, IGSUIControlerMessageReceiver
    {
        /// <summary>
        /// Assigned by the constructor through Instance, so the last constructed form replaces any
        /// earlier one; the internal static accessor lets code elsewhere in the assembly reach the
        /// form without holding a reference.
        /// </summary>
        private static GSMainForm m_instance;

        /// <summary>
        /// Input options read from either inputconfig.ini or the profile XML before they are
        /// applied to the controls page. InputMode holds the enum name as text, e.g. "AUTO_TWO",
        /// and is parsed case-insensitively when applied; InputConfigFile is a layout file name,
        /// where user_input.xml stands for the user's own layout.
        /// </summary>
        protected struct InputConfigInfo
        {
            public string InputMode;
            public string InputConfigFile;
            public bool SwapStick;
            public bool ForceFeedback;
        };

        /// <summary>
        /// Game name used for the window title, for message box captions and as the per-user folder
        /// name under the documents folder; changing it changes where every user file is looked
        /// for.
        /// </summary>
        static string m_gameProjectName = "Bubsy";
        /// <summary>
        /// Relative paths like this one resolve against the process working directory, not the user
        /// folder; this file is the fallback when the user input file is missing and is always the
        /// source of GSControlsConfig.DefaultConfig.
        /// </summary>
        private const string DEFAULT_INPUT_FILE_PATH = @"..\data_common\Configuration\Input\Player.xml";
        private const string DEFAULT_INPUT_LAYOUTS_PATH = @"..\data_common\Configuration\Input";
        /// <summary>
        /// The names from here on are joined to m_ProjectGianaFolder in InitFilenames; e.g.
        /// inputconfig.ini becomes &lt;documents&gt;\&lt;game name&gt;\inputconfig.ini.
        /// </summary>
        private const string DEFAULT_INPUT_CONFIG_FILE_PATH = @"inputconfig.ini";
        /// <summary>
        /// Written as the InputConfig value when the user's own layout is saved instead of a
        /// predefined one; reading this name back makes the controls page select no predefined
        /// layout.
        /// </summary>
        private const string USER_INPUT_FILE_NAME = @"user_input.xml";
        private const string USER_INPUT_CONTROLLER_MAPPING_FILE_NAME = @"user_controller_mapping.xml";
        private const string DEFAULT_GRAPHICS_FILE_PATH = @"config.ini";
        private const string DEFAULT_AUDIO_FILE_PATH = @"audioconfig.ini";
        /// <summary>
        /// Subfolder created under the user folder at startup so portrait.xml has a folder to be
        /// saved into.
        /// </summary>
        private const string DEFAULT_PORTRAIT_PATH = @"portrait";
        private const string DEFAULT_PORTRAIT_FILE_PATH = @"portrait\portrait.xml";
        /// <summary>
        /// Plain "tag=value" lines holding portrait_key, costume_key and giana_costume; read by
        /// ReadTaggedValue and rewritten one line at a time by WriteInfoToUnlockFile.
        /// </summary>
        private const string DEFAULT_UNLOCK_FILE_PATH = @"unlockconfig.ini";
        internal const string USER_LOCALIZATION_FILE_PATH = @"locale.ini";

        /// <summary>
        /// Every entry is created under the user folder by InitFilenames when it does not exist
        /// yet.
        /// </summary>
        private string[] DEFAULT_USER_FOLDERS = new string[] { DEFAULT_PORTRAIT_PATH };

        /// <summary>
        /// XML profile used when m_useSaveToXmlNode is set; it holds audio settings and input
        /// options as child elements of ROOT/RootObject.
        /// </summary>
        private const string DEFAULT_CONFIG_FILE_NEW_FORMAT = "profile.dat";

        /// <summary>
        /// Passed unchanged with every key check, together with the security value below; the
        /// checks differ only in the feature bits they request.
        /// </summary>
        private const uint KICKSTARTER_KEY_MASK = 0xB548ADD8;
        private const uint KICKSTARTER_SECURITY_KEY = 0xB5002898;

        /// <summary>
        /// Single-bit feature flags; a key is accepted for a feature when it checks out for that
        /// bit alone or for the costumes|portrait pair, e.g. (1 &lt;&lt; 19) | (1 &lt;&lt; 10) =
        /// 0x80400.
        /// </summary>
        private const uint KICKSTARTER_KEY_UNLOCK_COSTUMES = (0x1 << 19);
        private const uint KICKSTARTER_KEY_UNLOCK_PORTRAIT = (0x1 << 10);
        private const uint KICKSTARTER_KEY_GIFT_VERSION = (0x1 << 6);

        /// <summary>
        /// Per-user folder &lt;documents&gt;\&lt;game name&gt;; empty until InitFilenames runs, so
        /// a path built from it before then would be relative.
        /// </summary>
        private string m_ProjectGianaFolder = "";

        /// <summary>
        /// Created in the constructor rather than by the designer and placed in groupBox1 beside
        /// the gamepad helper; InitFromBigPictureMode decides which of the two is visible.
        /// </summary>
        GSUIInputActionHelperUserControl m_uiInputActionHelperControl;
        private TabControl m_tabControl;
        private TabPage m_ControlsTabPage;
        private TabPage m_graphicsTabPage;
        private TabPage m_audioTabPage;
        private GSGraphicsUserControl m_graphicsUserControl;
        private GSControlsUserControl m_controlsUserControl;
        private Button m_saveButton;
        private GSAudioUserControl m_audioUserControl;
        private Button buttonCancel;
        private Button buttonSaveClose;
        private Button buttonRegisterKey;
        private TabPage m_portraitPage;
        private GSPortraitsConfigUserControl m_portraitConfigUserControl;
        private TabPage m_costumesPage;
        private GSCostumesUserControl m_costumesUserControl;
        private TabPage m_gameOptionsPage;
        private GSGameOptionsSelectionDlg m_gameOptionsUserControl;
        private GroupBox groupBox1;
        private GSUIGamepadControlHelperUserControl m_uiGamepadControlHelperUserControl1;
        
        internal static GSMainForm Instance
        {
            get
            {
                return m_instance;
            }
            set
            {
                m_instance = value;
            }
        }

        /// <summary>
        /// Shared config objects: filled by SafeLoadConfigs, bound to the pages on load and on tab
        /// selection, and written by the save paths. The private setters keep replacement inside
        /// this form.
        /// </summary>
        internal GSControlsConfig ControlsConfig
        {
            get;
            private set;
        }

        internal GSGraphicsConfig GraphicsConfig
        {
            get;
            private set;
        }

        internal GSAudioConfig AudioConfig
        {
            get;
            private set;
        }

        internal GSPortraitConfig PortraitConfig
        {
            get;
            private set;
        }

        internal GSCostumeConfig CostumesConfig
        {
            get;
            private set;
        }

        /// <summary>
        /// Full paths computed once by InitFilenames from m_ProjectGianaFolder; they are unset
        /// until the constructor has called it.
        /// </summary>
        internal string UserInputFile
        {
            get;
            private set;
        }

        internal string UserInputConfigFile
        {
            get;
            private set;
        }

        internal string UserGraphicsConfigFile
        {
            get;
            private set;
        }

        internal string UserAudioConfigFile
        {
            get;
            private set;
        }

        internal string UserPortraitConfigFile
        {
            get;
            private set;
        }

        internal string UserLanguageConfigFile
        {
            get;
            private set;
        }

        internal string ConfigFileNewFormat
        {
            get;
            private set;
        }

        internal static string DEFAULT_GAME_NAME
        {
            get { return m_gameProjectName; }
        }
        
        /// <summary>
        /// Portrait and costumes start disabled and are turned on by ActivatePortraitPage and
        /// ActivateCostumePage; while a flag is set its tab is removed and the save and tab-change
        /// paths skip that page.
        /// </summary>
        private bool m_disablePortrait = true;
        private bool m_disableCostumes = true;
        /// <summary>
        /// Set right before Close by Save &amp; Close and by Start, so OnClosing does not ask to
        /// save again; OnLoad clears it.
        /// </summary>
        private bool m_savedBeforeClosing = false;
        /// <summary>
        /// Chooses in AddControls between showing the key button with key-checked unlocks and
        /// showing a locked costume page without keys.
        /// </summary>
        private bool m_keyEnabled = false;
        /// <summary>
        /// True only while DisplayMessageBox is waiting on a modal box; the gamepad handlers check
        /// it so a press does not change tabs, save or close underneath the box.
        /// </summary>
        private bool m_messageBoxDisplayed = false;
        /// <summary>
        /// When false, OnLoad removes the game options tab and TrySaveSettings skips saving it.
        /// </summary>
        private bool m_displayGameOption = false;
        /// <summary>
        /// Selects the profile.dat format for audio and input options; when false, audio goes to
        /// audioconfig.ini and input options go to inputconfig.ini.
        /// </summary>
        private bool m_useSaveToXmlNode = true;

        /// <summary>
        /// Order matters: InitFilenames must run before SafeLoadConfigs, which reads the paths it
        /// sets, and the static GSControlsConfig and GSGraphicsConfig setup runs before any config
        /// is loaded. The tab handlers are attached last, so the designer's initial SelectedIndex
        /// does not run the Selecting logic before the configs exist.
        /// </summary>
        public GSMainForm()
        {
            InitializeComponent();
            
            // Added after InitializeComponent and laid out from the same resource manager under
            // its own key, as the designer does for its own controls.
            m_uiInputActionHelperControl = new GSUIInputActionHelperUserControl();
            groupBox1.Controls.Add(m_uiInputActionHelperControl);
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GSMainForm));
            resources.ApplyResources(m_uiInputActionHelperControl, "m_uiInputActionHelperControl");
            m_uiInputActionHelperControl.Name = "m_uiInputActionHelperControl";
            

            this.Text = DEFAULT_GAME_NAME + " Configuration";
            GSMainForm.Instance = this;

            InitFilenames();
            
            GSControlsConfig.Initialize();
            GSGraphicsConfig.InitializeResolutions();

            SafeLoadConfigs();

            m_tabControl.Deselecting += OnTabControl_DeSelecting;
            m_tabControl.Selecting += OnTabControl_Selecting;
        }

        /// <summary>
        /// Runs for every way of closing, including Save &amp; Close and the gamepad Back. The
        /// prompt appears when the graphics, audio, controls, portrait or costumes page reports
        /// Modified; No closes without saving, and a Cancel from this box or from TrySaveSettings
        /// keeps the form open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!m_savedBeforeClosing &&
                (m_graphicsUserControl.Modified || m_audioUserControl.Modified || m_controlsUserControl.Modified || m_portraitConfigUserControl.Modified || m_costumesUserControl.Modified))
            {
                DialogResult res = DisplayMessageBox(Properties.Resources.Save_Before_Close,
                                                    GSMainForm.DEFAULT_GAME_NAME,
                                                    MessageBoxButtons.YesNoCancel, 
                                                    MessageBoxIcon.Warning);
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (res == DialogResult.Yes)
                {
                    // Saves in closing mode, so the invalid-settings prompts ask whether to close
                    // anyway.
                    if (TrySaveSettings(true) == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Message boxes in this form are shown through here so m_messageBoxDisplayed brackets the
        /// modal call; the gamepad receiver methods still run while the box is open and use the
        /// flag to send keys to the box instead of acting on the form.
        /// </summary>
        private DialogResult DisplayMessageBox(string _text, string _caption, MessageBoxButtons _buttons, MessageBoxIcon _icon)
        {
            m_messageBoxDisplayed = true;
            DialogResult res = MessageBox.Show(_text, _caption, _buttons, _icon);
            m_messageBoxDisplayed = false;
            return res;
        }

        /// <summary>
        /// Delegates to the loaded graphics config; TrySaveSettings uses it to skip saving a video
        /// mode the config does not accept.
        /// </summary>
        private bool VideoModeIsValid(SBVideoMode _videoMode)
        {
            if (GraphicsConfig.IsValidVideoMode(_videoMode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills every page once the designer resources are applied. Each page gets its config, the
        /// game options, portrait and costume tabs are removed when disabled, and the Modified
        /// flags are cleared last so the values just loaded do not trigger the save prompts.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // All the UI resources have been loaded, so we can add the dynamic resources UI
            AddControls();

            // Cleared so OnClosing asks about unsaved edits until Save & Close or Start sets it
            // again.
            m_savedBeforeClosing = false;

            // Controls page
            m_controlsUserControl.Config = null;
            // Setting Config to null and then to the object is the pattern used everywhere a page
            // is rebound; keep both steps together when changing any of them.
            m_controlsUserControl.Config = ControlsConfig;
            m_controlsUserControl.InputLayoutsPath = DEFAULT_INPUT_LAYOUTS_PATH;
            m_controlsUserControl.UserInputLayoutPath = m_ProjectGianaFolder;
            // Must follow the Config assignment, since it selects a layout and sets the options on
            // the control just bound.
            ControlsUIInitializeFromInputConfigFile();
            // Graphics page
            m_graphicsUserControl.InitializeControls();
            // Applied to GraphicsConfig before binding, so the page shows the big-picture default
            // mode; this changes the shared object, which the next save writes out.
            if (GSLauncherForm.Instance.BigPictureModeEnabled)
            {
                GSGraphicsConfig.ApplyBigPictureDefaultVideoMode(GraphicsConfig);
            }
            m_graphicsUserControl.Config = GraphicsConfig;
            // Audio page
            m_audioUserControl.InitializeControls();
            m_audioUserControl.Config = AudioConfig;

            // Game Option
            m_gameOptionsUserControl.IniFilePath = "";
            // Cleared first and then set, matching the rebind pattern used for the config pages.
            m_gameOptionsUserControl.IniFilePath = UserLanguageConfigFile;
            m_gameOptionsUserControl.Modified = false;

            if (!m_displayGameOption)
            {
                m_tabControl.TabPages.Remove(m_gameOptionsPage);
            }

            // Portrait page
            if (m_disablePortrait) // If disabled we force to remove it
            {
                m_tabControl.TabPages.Remove(m_portraitPage);
            }
            else
            {
                m_portraitConfigUserControl.Config = null;
                m_portraitConfigUserControl.Config = PortraitConfig;
                m_portraitConfigUserControl.Modified = false;
            }

            // Costume page
            if (m_disableCostumes)
            {
                m_tabControl.TabPages.Remove(m_costumesPage);
            }
            else
            {
                m_costumesUserControl.Config = null;
                m_costumesUserControl.Config = CostumesConfig;
                m_costumesUserControl.Modified = false;
            }

            // Reset modified flag
            m_graphicsUserControl.Modified = false;
            m_controlsUserControl.Modified = false;
            m_audioUserControl.Modified = false;

            // Runs last because it sets the form height from groupBox1, whose visibility it
            // decides.
            InitFromBigPictureMode();
        }

        /// <summary>
        /// Places the page controls that are always present, then chooses the unlock path. With
        /// m_keyEnabled the register button is shown and unlocks come from keys in the unlock file;
        /// otherwise the button is hidden and, when costumes are enabled, the costume page is shown
        /// locked with the costume name taken from the unlock file.
        /// </summary>
        private void AddControls()
        {
            // Graphics page
            m_graphicsTabPage.Controls.Add(m_graphicsUserControl);
            m_graphicsUserControl.Dock = DockStyle.Fill;
            // Controls page
            m_ControlsTabPage.Controls.Add(m_controlsUserControl);
            m_controlsUserControl.Dock = DockStyle.Fill;
            // Audio page
            m_audioTabPage.Controls.Add(m_audioUserControl);
            m_audioUserControl.Dock = DockStyle.Fill;
            // Add game option user control
            m_gameOptionsPage.Controls.Add(m_gameOptionsUserControl);
            m_gameOptionsUserControl.Dock = DockStyle.Fill;

            if (m_keyEnabled)
            {
                buttonRegisterKey.Visible = true;
                buttonRegisterKey.Enabled = true;
                AddUnlockedControls();
            }
            else
            {
                buttonRegisterKey.Visible = false;
                buttonRegisterKey.Enabled = false;

                if (m_disableCostumes == false)
                {
                    // Replaces the object made in SafeLoadConfigs, so the only stored value
                    // carried into it is the costume name read below.
                    CostumesConfig = new GSCostumeConfig();

                    string unlockFile = Path.Combine(m_ProjectGianaFolder, DEFAULT_UNLOCK_FILE_PATH);
                    if (File.Exists(unlockFile))
                    {
                        string[] lines = File.ReadAllLines(unlockFile);
                        // A missing tag gives an empty string, which then becomes the selected
                        // costume.
                        CostumesConfig.SelectedCostume = ReadTaggedValue(lines, "giana_costume");
                    }
                    ActivateCostumePage(true, false);
                }
            }
        }

        /// <summary>
        /// Reads the unlock file once and tests each stored key on its own: portrait_key turns on
        /// the portrait tab, and costume_key turns on costumes and restores giana_costume. With no
        /// unlock file nothing is unlocked, but a costume page that is already enabled is still
        /// shown, locked.
        /// </summary>
        private void AddUnlockedControls()
        {
            string unlockFile = Path.Combine(m_ProjectGianaFolder, DEFAULT_UNLOCK_FILE_PATH);
            bool unlockedCostume = false;
            if (File.Exists(unlockFile))
            {
                GSKeyCheck check = new GSKeyCheck();
                string[] lines = File.ReadAllLines(unlockFile);
                // Portrait
                string key = ReadTaggedValue(lines, "portrait_key");
                // The combined-bit check lets a key issued for both features unlock portraits when
                // stored under this tag.
                if (string.IsNullOrEmpty(key) == false &&
                    (check.CheckKey(key, KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, KICKSTARTER_KEY_UNLOCK_PORTRAIT) ||
                    check.CheckKey(key, KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, KICKSTARTER_KEY_UNLOCK_COSTUMES | KICKSTARTER_KEY_UNLOCK_PORTRAIT))
                    )
                {
                    ActivatePortraitPage(true);
                }
                // Costume 
                key = ReadTaggedValue(lines, "costume_key");
                if (string.IsNullOrEmpty(key) == false &&
                    (check.CheckKey(key, KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, KICKSTARTER_KEY_UNLOCK_COSTUMES) ||
                    check.CheckKey(key, KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, KICKSTARTER_KEY_UNLOCK_COSTUMES | KICKSTARTER_KEY_UNLOCK_PORTRAIT))
                    )
                {
                    // Written into the CostumesConfig from SafeLoadConfigs before
                    // ActivateCostumePage binds it to the page.
                    CostumesConfig.SelectedCostume = ReadTaggedValue(lines, "giana_costume");
                    unlockedCostume = true;
                }
            }
            if (m_disableCostumes == false || unlockedCostume)
            {
                ActivateCostumePage(true, unlockedCostume);
            }
        }

        /// <summary>
        /// Returns the value of the first line that starts with "tag=", or "" when no line matches.
        /// The prefix match is exact and case-sensitive, and the "=" keeps "portrait_key" from
        /// matching a "portrait_keys=" line. The split drops empty pieces, so "tag=" yields one
        /// piece and the search goes on to later lines, while "tag=a=b" returns "a". The value is
        /// not trimmed here.
        /// </summary>
        private string ReadTaggedValue(string[] _lines, string _tag)
        {
            foreach (string str in _lines)
            {
                if (str.StartsWith(_tag + "="))
                {
                    string[] tmp = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (tmp.Length > 1)
                    {
                        return tmp[1];
                    }
                }
            }
            return "";
        }

        private bool IsKeySubmitRequired()
        {
            return true;
        }

        /// <summary>
        /// Pushes the saved input options into the controls page; callers bind Config first. In
        /// profile format the mode and flags come from profile.dat while the layout name still
        /// comes from inputconfig.ini. In ini format a missing inputconfig.ini is first written
        /// with defaults chosen by controller presence and then read back.
        /// </summary>
        private void ControlsUIInitializeFromInputConfigFile()
        {
            InputConfigInfo config = new InputConfigInfo();

            if (m_useSaveToXmlNode)
            {
                // Reading can create profile.dat with defaults when it is missing or lacks
                // ROOT/RootObject.
                XmlNode node = ReadConfigFileNewFormat(ConfigFileNewFormat);
                config = InputConfigFromXmlNode(node);
                string inputFile = ReadInputFile();
                // Overrides any input_input_config value taken from the XML.
                config.InputConfigFile = inputFile;

            }
            else
            {
                if (!File.Exists(UserInputConfigFile))
                {
                    // Default config file

                    // Check if controller is present (force alternate default config)
                    string inputConfigStr = "InputConfig";
                    string forceFeedbackStr = "ForceFeedback";
                    string inputModeStr = "InputMode";
                    string format = "{0}={1}";
                    List<string> config_content = new List<string>();                    

                    if (GSControlsConfig.HasController() || GSControlsConfig.HasControllerXBox360())
                    {
                        // With a controller the file gets InputConfig=input_DefaultLayout.xml,
                        // ForceFeedback=False and InputMode=AUTO_TWO; a bool formats as "False",
                        // which bool.TryParse reads back.
                        config_content.Add(string.Format(format, inputConfigStr, "input_DefaultLayout.xml"));
                    }
                    else
                    {
                        config_content.Add(string.Format(format, inputConfigStr, "input_KeyboardLayout1.xml"));
                    }
                    config_content.Add(string.Format(format, forceFeedbackStr, false));
                    config_content.Add(string.Format(format, inputModeStr, "AUTO_TWO"));
                    // A failed write is ignored; ReadOldInputConfigFile then finds no file and
                    // uses the same defaults in memory.
                    try
                    {
                        File.WriteAllLines(UserInputConfigFile, config_content.ToArray(), Encoding.UTF8); 
                    }
                    catch (Exception)
                    {
                    }

                }
                
                ReadOldInputConfigFile(ref config);
            }

            // user_input.xml is the name SaveInputConfig writes for the user's own layout, so it
            // maps to an empty selection rather than a predefined layout.
            if (config.InputConfigFile != USER_INPUT_FILE_NAME)
            {
                m_controlsUserControl.SelectLayout(config.InputConfigFile);
            }
            else
            {
                m_controlsUserControl.SelectLayout("");
            }

            m_controlsUserControl.ForceFeedbackEnabled = config.ForceFeedback;
            m_controlsUserControl.SwapStickEnabled = config.SwapStick;
   
            if (string.IsNullOrEmpty(config.InputMode))
            {
                m_controlsUserControl.InputGameMode = GSControlsConfig.eInputGameMode.AUTO_TWO;
            }
            else
            {
                try
                {
                    // ignoreCase is true, so "auto_two" parses to AUTO_TWO; a name that is not an
                    // enum member throws and lands in the catch, which falls back to AUTO_TWO.
                    m_controlsUserControl.InputGameMode = (GSControlsConfig.eInputGameMode)Enum.Parse(typeof(GSControlsConfig.eInputGameMode), config.InputMode, true);
                }
                catch (Exception)
                {
                    m_controlsUserControl.InputGameMode = GSControlsConfig.eInputGameMode.AUTO_TWO;
                }
            }
        }

        /// <summary>
        /// Layout name for the controls page: the trimmed InputConfig value from inputconfig.ini
        /// when it is present and not empty, otherwise the default chosen by controller presence.
        /// Only this one tag is read.
        /// </summary>
        private string ReadInputFile()
        {
            string inputName = "";
            if (GSControlsConfig.HasController() || GSControlsConfig.HasControllerXBox360())
            {
                inputName = "input_DefaultLayout.xml";
            }
            else
            {
                inputName = "input_KeyboardLayout1.xml";
            }

            if (File.Exists(UserInputConfigFile))
            {
                string config = "InputConfig";
                string[] lines = File.ReadAllLines(UserInputConfigFile);
                string value = ReadTaggedValue(lines, config);
                if (string.IsNullOrEmpty(value) == false)
                {
                    value = value.Trim();
                    inputName = value;
                }
            }
            return inputName;
        }

        /// <summary>
        /// Always sets all four fields. Missing or unparseable booleans stay false, and a missing
        /// or unknown mode stays AUTO_TWO.
        /// </summary>
        private void ReadOldInputConfigFile(ref InputConfigInfo config)
        {
            // Either controller check finding a controller gives input_DefaultLayout.xml;
            // otherwise the keyboard layout file is the default.
            string inputName = "";
            if (GSControlsConfig.HasController() || GSControlsConfig.HasControllerXBox360())
            {
                inputName = "input_DefaultLayout.xml";
            }
            else
            {
                inputName = "input_KeyboardLayout1.xml";
            }
            bool forceFeedbackEnabled = false;
            bool swapSticks = false;
            GSControlsConfig.eInputGameMode inputMode = GSControlsConfig.eInputGameMode.AUTO_TWO;

            if (File.Exists(UserInputConfigFile))
            {
                string inputConfigKeyWord = "InputConfig";
                string forceFeedback = "ForceFeedback";
                string swapSticksKeyWord = "SwapSticks";
                string inputModeKeyWord = "InputMode";

                string[] lines = File.ReadAllLines(UserInputConfigFile);
                string value = ReadTaggedValue(lines, inputConfigKeyWord);
                if (string.IsNullOrEmpty(value) == false)
                {
                    value = value.Trim();
                    inputName = value;
                }

                // Force feedback
                value = ReadTaggedValue(lines, forceFeedback);
                if (string.IsNullOrEmpty(value) == false)
                {
                    bool tmp = false;
                    // TryParse ignores case, so "False" and "true" both parse, while a value such
                    // as "yes" leaves the default false.
                    if (bool.TryParse(value, out tmp))
                    {
                        forceFeedbackEnabled = tmp;
                    }
                }

                // Swap Sticks
                value = ReadTaggedValue(lines, swapSticksKeyWord);
                if (string.IsNullOrEmpty(value) == false)
                {
                    bool tmp = false;
                    if (bool.TryParse(value, out tmp))
                    {
                        swapSticks = tmp;
                    }
                }

                // Input mode
                value = ReadTaggedValue(lines, inputModeKeyWord);
                if (string.IsNullOrEmpty(value) == false)
                {
                    GSControlsConfig.eInputGameMode parsedMode;
                    // The parsed mode is turned back into its enum name, so "auto_two" in the file
                    // comes out as "AUTO_TWO".
                    if (Enum.TryParse(value, true, out parsedMode))
                    {
                        inputMode = parsedMode;
                    }
                }
            }
            config.InputConfigFile = inputName;
            config.SwapStick = swapSticks;
            config.ForceFeedback = forceFeedbackEnabled;
            config.InputMode = (inputMode).ToString();

        }

        /// <summary>
        /// Shows the helper box only in big picture mode and, inside it, the action helper when a
        /// controller is connected and the gamepad helper otherwise. The height then ends 35 pixels
        /// below the box, or 35 below its top, which cuts it off; e.g. Top 400 and Height 80 give
        /// 515 with the box and 435 without.
        /// </summary>
        private void InitFromBigPictureMode()
        {
            m_uiGamepadControlHelperUserControl1.Visible = GSLauncherForm.Instance.BigPictureModeEnabled;
            groupBox1.Visible = GSLauncherForm.Instance.BigPictureModeEnabled;
            if (GSLauncherForm.Instance.BigPictureModeEnabled)
            {
                if (GSUIInputActions.Instance.GetController().IsConnected())
                {
                    m_uiGamepadControlHelperUserControl1.Visible = false;
                    m_uiInputActionHelperControl.Visible = true;
                }
                else
                {
                    m_uiGamepadControlHelperUserControl1.Visible = true;
                    m_uiInputActionHelperControl.Visible = false;
                }
            }
            int margin = 35;
            if (GSLauncherForm.Instance.BigPictureModeEnabled)
            {
                this.Height = groupBox1.Top + groupBox1.Height + margin;
            }
            else
            {
                this.Height = groupBox1.Top + margin;
            }
        }

        /// <summary>
        /// Save and Save &amp; Close are switched together; the register and cancel buttons are
        /// left as they are.
        /// </summary>
        internal void SetSaveEnabled(bool _enabled)
        {
            m_saveButton.Enabled = _enabled;
            buttonSaveClose.Enabled = _enabled;
        }

        /// <summary>
        /// Loads each config from the user's file when it exists and otherwise starts from a new
        /// object. Controls fall back to the default layout file and then to an empty config when
        /// parsing returns null, and portrait also falls back when its loader returns null. A
        /// missing graphics file gets a default video mode, with a warning when none can be found,
        /// and costumes always start new here.
        /// </summary>
        private void SafeLoadConfigs()
        {
            ControlsConfig = GSControlsConfig.FromXml(File.Exists(UserInputFile) ? UserInputFile : DEFAULT_INPUT_FILE_PATH);
            // The controller mapping from the user folder is loaded only when a controls config
            // was parsed.
            if (ControlsConfig != null)
            {
                // Load digital player control mapping
                ControlsConfig.LoadControllerMapping(Path.Combine(m_ProjectGianaFolder, USER_INPUT_CONTROLLER_MAPPING_FILE_NAME));
            }
            else
            {
                ControlsConfig = new GSControlsConfig();
            }

            // Always read from the working-directory default file, whichever file the user config
            // came from.
            GSControlsConfig.DefaultConfig = GSControlsConfig.FromXml(DEFAULT_INPUT_FILE_PATH);

            if (m_useSaveToXmlNode)
            {
                ManageNewFormatLoading();
            }
            else
            {
                if (File.Exists(UserAudioConfigFile))
                {
                    AudioConfig = GSAudioConfig.FromIniFile(UserAudioConfigFile);
                }
                else
                {
                    AudioConfig = new GSAudioConfig();
                }
            }

            if (File.Exists(UserGraphicsConfigFile))
            {
                GraphicsConfig = GSGraphicsConfig.FromIniFile(UserGraphicsConfigFile);
            }
            else
            {
                GraphicsConfig = new GSGraphicsConfig();
                // The warning box appears during construction, before the form is shown.
                if (GraphicsConfig.SetDefaultVideoMode() == false)
                {
                    DisplayMessageBox(Properties.Resources.Failed_Find_VideoMode,
                                                        "Video Mode",
                                                        MessageBoxButtons.OK,
                                                        MessageBoxIcon.Warning);
                }
            }

            // Portrait config
            if (File.Exists(UserPortraitConfigFile))
            {
                PortraitConfig = GSPortraitConfig.FromXml(UserPortraitConfigFile);
            }
            if (PortraitConfig == null)
            {
                PortraitConfig = new GSPortraitConfig();
            }

            // Costumes config
            CostumesConfig = new GSCostumeConfig();
        }

        /// <summary>
        /// One-time migration to profile.dat, run only when that file is absent. Audio comes from
        /// the old ini file, and input options from inputconfig.ini, both written into the new
        /// node. The old audio ini is deleted once the save succeeds; a failed save keeps it and
        /// the audio read from it. Otherwise audio is reloaded from profile.dat at the end.
        /// </summary>
        private void ManageNewFormatLoading()
        {
            //if new format file doesn't exist
            if (File.Exists(ConfigFileNewFormat) == false)
            {
                //Load from old files
                if (File.Exists(UserAudioConfigFile))
                {
                    AudioConfig = GSAudioConfig.FromIniFile(UserAudioConfigFile);
                }
                else
                {
                    AudioConfig = new GSAudioConfig();
                }
                InputConfigInfo inputConfigInfo = new InputConfigInfo();
                // Fills the struct straight from inputconfig.ini, with the same defaults the
                // controls page would use.
                ReadOldInputConfigFile(ref inputConfigInfo);

                //save new format, with the input options just read: the controls page is not set
                //up yet
                XmlNode node = ReadConfigFileNewFormat(ConfigFileNewFormat);
                SaveAudioConfigToXmlNode(node);
                // Booleans are lowercased to match the BOOL defaults written by
                // ReadConfigFileNewFormat, so False is stored as "false".
                AddXmlConfigItem(node, "input_input_mode", "STRING", inputConfigInfo.InputMode);
                AddXmlConfigItem(node, "input_force_feedback", "BOOL", inputConfigInfo.ForceFeedback.ToString().ToLower());
                AddXmlConfigItem(node, "input_swap_stick", "BOOL", inputConfigInfo.SwapStick.ToString().ToLower());
                AddXmlConfigItem(node, "input_input_config", "STRING", inputConfigInfo.InputConfigFile);
                try
                {
                    node.OwnerDocument.Save(ConfigFileNewFormat);
                }
                catch (Exception)
                {
                    // The old audio file stays for the next try, and the audio read from it is used.
                    return;
                }

                //Delete old audio config file
                if (File.Exists(UserAudioConfigFile))
                {
                    try
                    {
                        // A failed delete is ignored; on the next start profile.dat exists, this
                        // block is skipped and the old file is no longer read.
                        File.Delete(UserAudioConfigFile);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Also the path for an existing profile.dat: a fresh GSAudioConfig is filled from the
            // RootObject node, whose missing entries ReadConfigFileNewFormat has added in memory.
            XmlNode profileNode = ReadConfigFileNewFormat(ConfigFileNewFormat);
            AudioConfig = new GSAudioConfig();
            AudioConfig.FromXmlNode(profileNode);
        }

        /// <summary>
        /// Creates the per-user folder under the Personal special folder and each
        /// DEFAULT_USER_FOLDERS entry, then builds every user file path from it. An exception from
        /// directory creation leaves the constructor.
        /// </summary>
        private void InitFilenames()
        {
            m_ProjectGianaFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DEFAULT_GAME_NAME);
            if (!Directory.Exists(m_ProjectGianaFolder))
            {
                Directory.CreateDirectory(m_ProjectGianaFolder);
            }

            // Create 'portrait' folder if doesn't exist
            for (int i = 0; i < DEFAULT_USER_FOLDERS.Length; ++i)
            {
                string folderPath = System.IO.Path.Combine(m_ProjectGianaFolder, DEFAULT_USER_FOLDERS[i]);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
            }

            // Init full files paths
            UserInputFile = Path.Combine(m_ProjectGianaFolder, USER_INPUT_FILE_NAME);
            UserInputConfigFile = Path.Combine(m_ProjectGianaFolder, DEFAULT_INPUT_CONFIG_FILE_PATH);
            UserGraphicsConfigFile = Path.Combine(m_ProjectGianaFolder, DEFAULT_GRAPHICS_FILE_PATH);
            UserAudioConfigFile = Path.Combine(m_ProjectGianaFolder, DEFAULT_AUDIO_FILE_PATH);
            UserPortraitConfigFile = Path.Combine(m_ProjectGianaFolder, DEFAULT_PORTRAIT_FILE_PATH);
            UserLanguageConfigFile = Path.Combine(m_ProjectGianaFolder, USER_LOCALIZATION_FILE_PATH);
            ConfigFileNewFormat = Path.Combine(m_ProjectGianaFolder, DEFAULT_CONFIG_FILE_NEW_FORMAT);
        }

        /// <summary>
        /// Runs EnsureKeysAreAllValid for four key files, one per feature bit combination. The
        /// &amp;= on bool evaluates every call, so each file is checked and reported even after an
        /// earlier one fails, and the result is true only when all four pass.
        /// </summary>
        private bool CheckGeneratedKeys()
        {
            string keyDir = @"D:\Work\KeyGeneration";
            string keyFilePortrait = Path.Combine(keyDir, "PortraitKeys.txt");
            string keyFileCostumes = Path.Combine(keyDir, "CostumesKeys.txt");
            string keyFileGiftVersion = Path.Combine(keyDir, "GiftVersionKey.txt");
            string keyFilePortraitCostumesGift = Path.Combine(keyDir, "CostumesAndPortraitKeys.txt");
            bool success = true;
            success &= EnsureKeysAreAllValid(KICKSTARTER_KEY_UNLOCK_PORTRAIT, keyFilePortrait);
            success &= EnsureKeysAreAllValid(KICKSTARTER_KEY_UNLOCK_COSTUMES, keyFileCostumes);
            success &= EnsureKeysAreAllValid(KICKSTARTER_KEY_GIFT_VERSION, keyFileGiftVersion);
            success &= EnsureKeysAreAllValid(KICKSTARTER_KEY_UNLOCK_COSTUMES | KICKSTARTER_KEY_UNLOCK_PORTRAIT, keyFilePortraitCostumesGift);
            return success;
        }

        /// <summary>
        /// Returns false when the file is missing, or at the first line that fails CheckKey for the
        /// requested bits after naming that key in a message box; every line, blank ones included,
        /// is passed to CheckKey. When all pass it runs 1,000,000 more CheckKey calls on random
        /// numeric values and returns true whatever those calls answer.
        /// </summary>
        private bool EnsureKeysAreAllValid(uint _keyToTest, string _keyFilePath)
        {
            GSKeyCheck check = new GSKeyCheck();

            if (File.Exists(_keyFilePath))
            {
                string[] keys = File.ReadAllLines(_keyFilePath);
                foreach (string key in keys)
                {
                    if (check.CheckKey(key, KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, _keyToTest) == false)
                    {
                        DisplayMessageBox("Wrong key : " + key, DEFAULT_GAME_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }

                Random random = new Random();
                int keyValid = 0;
                int keyInValid = 0;
                for (int i = 0; i < 1000000; ++i)
                {
                    long r1 = random.Next(int.MaxValue);
                    long r2 = random.Next(int.MaxValue);
                    // Each factor is below int.MaxValue (2^31 - 1) and both are longs, so the
                    // product stays below 2^62, about 4.6e18, within the range of a long.
                    long product = r1 * r2;

                    if (check.CheckKey("", KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, _keyToTest, product))
                    {
                        ++keyValid;
                    }
                    ++keyInValid;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebinds the page being entered from its shared config object and clears Modified.
        /// Answering No when leaving a page means UpdateConfig never ran, so on return the page is
        /// rebuilt from the config object, which holds the last applied values. Portrait and
        /// costumes are skipped while disabled.
        /// </summary>
        private void OnTabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            TabPage page = e.TabPage;

            if (m_graphicsTabPage == page)
            {
                m_graphicsUserControl.Config = null;
                m_graphicsUserControl.Config = GraphicsConfig;
                m_graphicsUserControl.Modified = false;
            }
            else if (m_audioTabPage == page)
            {
                m_audioUserControl.Config = null;
                m_audioUserControl.Config = AudioConfig;
                m_audioUserControl.Modified = false;
            }
            else if (m_ControlsTabPage == page)
            {
                m_controlsUserControl.Config = null;
                m_controlsUserControl.Config = ControlsConfig;
                // Reapplies the stored input options, so option changes that were not saved are
                // replaced by the stored values.
                ControlsUIInitializeFromInputConfigFile();
                m_controlsUserControl.Modified = false;
            }
            else if (m_gameOptionsPage == page)
            {
                m_gameOptionsUserControl.IniFilePath = "";
                m_gameOptionsUserControl.IniFilePath = UserLanguageConfigFile;
                m_gameOptionsUserControl.Modified = false;
            }
            else if (m_portraitPage == page)
            {
                if (!m_disablePortrait)
                {
                    m_portraitConfigUserControl.Config = null;
                    m_portraitConfigUserControl.Config = PortraitConfig;
                    m_portraitConfigUserControl.Modified = false;
                }
            }
            else if (m_costumesPage == page)
            {
                if (!m_disableCostumes)
                {
                    m_costumesUserControl.Config = null;
                    m_costumesUserControl.Config = CostumesConfig;
                    m_costumesUserControl.Modified = false;
                }
            }
        }

        /// <summary>
        /// Fires for the page being left, before Selecting fires for the new one. When that page is
        /// Modified the user chooses: Cancel keeps the current tab, Yes writes only that page's
        /// settings, and No leaves without writing. Pages that are not Modified are left without a
        /// prompt.
        /// </summary>
        private void OnTabControl_DeSelecting(object sender, TabControlCancelEventArgs e)
        {
            TabPage page = e.TabPage;
            string text = Properties.Resources.TabChange_AskSave;

            if (m_graphicsTabPage == page && m_graphicsUserControl.Modified)
            {
                DialogResult res = TabPageChangingAskSaveSettings(text);
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (res == DialogResult.Yes)
                {
                    // UpdateConfig copies the page's values into GraphicsConfig before it is
                    // written.
                    m_graphicsUserControl.UpdateConfig();
                    GraphicsConfig.Save(UserGraphicsConfigFile);
                    m_graphicsUserControl.Modified = false;
                }
            }
            else if (m_audioTabPage == page && m_audioUserControl.Modified)
            {
                DialogResult res = TabPageChangingAskSaveSettings(text);
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (res == DialogResult.Yes)
                {
                    m_audioUserControl.UpdateConfig();
                    if (m_useSaveToXmlNode)
                    {
                        // The whole profile is read and rewritten, so other entries survive; a
                        // failed save is ignored, and Modified has already been cleared by
                        // SaveAudioConfigToXmlNode.
                        XmlNode node = ReadConfigFileNewFormat(ConfigFileNewFormat);
                        SaveAudioConfigToXmlNode(node);
                        try
                        {
                            node.OwnerDocument.Save(ConfigFileNewFormat);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        SaveAudioConfig();
                    }
                }
            }
            else if (m_ControlsTabPage == page && m_controlsUserControl.Modified)
            {
                DialogResult res = TabPageChangingAskSaveSettings(text);
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (res == DialogResult.Yes)
                {
                    m_controlsUserControl.UpdateConfig();
                    // Invalid custom settings with no predefined layout get a second prompt: Yes
                    // leaves the tab without saving and clears Modified, while No or Cancel keep
                    // the tab.
                    if (m_controlsUserControl.HasValidSettings == false && m_controlsUserControl.SelectedPredefinedLayout == null)
                    {
                        string message = Properties.Resources.TabChange_ControlsInvalid;
                        DialogResult result = DisplayMessageBox(message,
                                                                  DEFAULT_GAME_NAME,
                                                                  MessageBoxButtons.YesNoCancel,
                                                                  MessageBoxIcon.Warning);
                        if (result == DialogResult.Cancel || result == DialogResult.No)
                        {
                            e.Cancel = true;
                        }
                        // Otherwise ignore
                        else
                            m_controlsUserControl.Modified = false;
                    }
                    else
                    {
                        // The page's config becomes the shared one before saving, because
                        // SaveInputConfig and InputConfigToXmlNode write ControlsConfig.
                        ControlsConfig = m_controlsUserControl.Config;
                        if (m_useSaveToXmlNode)
                        {
                            XmlNode node = ReadConfigFileNewFormat(ConfigFileNewFormat);
                            InputConfigToXmlNode(node);
                            try
                            {
                                node.OwnerDocument.Save(ConfigFileNewFormat);
                            }
                            catch (Exception)
                            {
                            }
                            // In profile format this rewrites inputconfig.ini with just the
                            // InputConfig line, keeping the layout name where
                            // ControlsUIInitializeFromInputConfigFile reads it.
                            SaveInputConfig();
                        }
                        else
                        {
                            SaveInputConfig();
                        }

                        m_controlsUserControl.Modified = false;
                    }
                }
            }
            else if (m_gameOptionsPage == page && m_gameOptionsUserControl.Modified)
            {
                DialogResult res = TabPageChangingAskSaveSettings(text);
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (res == DialogResult.Yes)
                {
                    m_gameOptionsUserControl.Save();
                    m_gameOptionsUserControl.Modified = false;
                }
            }
            else if (m_portraitPage == page && m_portraitConfigUserControl.Modified)
            {
                if (!m_disablePortrait)
                {
                    DialogResult res = TabPageChangingAskSaveSettings(text);
                    if (res == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else if (res == DialogResult.Yes)
                    {
                        m_portraitConfigUserControl.UpdateConfig();
                        PortraitConfig.Save(UserPortraitConfigFile);
                        m_portraitConfigUserControl.Modified = false;
                    }
                }
            }
            else if (m_costumesPage == page && m_costumesUserControl.Modified)
            {
                if (!m_disableCostumes)
                {
                    DialogResult res = TabPageChangingAskSaveSettings(text);
                    if (res == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        return;
                    }
                    else if (res == DialogResult.Yes)
                    {
                        m_costumesUserControl.UpdateConfig();
                        // Only the costume name is stored, in the unlock file beside any keys
                        // already there.
                        WriteCostumInfo(CostumesConfig.SelectedCostume);
                        m_costumesUserControl.Modified = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shared Yes/No/Cancel prompt used by every page in the tab-change save question.
        /// </summary>
        private DialogResult TabPageChangingAskSaveSettings(string _text)
        {
            DialogResult res = DisplayMessageBox(_text,
                                                DEFAULT_GAME_NAME,
                                                MessageBoxButtons.YesNoCancel,
                                                MessageBoxIcon.Warning);
            return res;
        }

        /// <summary>
        /// Loops until the user stops, showing a new key dialog on each pass. Leaving the dialog
        /// with anything but OK ends the loop, and an empty or wrong key asks whether to try again.
        /// The key is tested for portraits and for costumes separately, so a combined key unlocks
        /// both, is written under both tags and gets the combined message.
        /// </summary>
        private void buttonRegisterKey_Click(object sender, System.EventArgs e)
        {
            bool retry = true;
            while (retry)
            {
                GSEnterKeyDlg dlg = new GSEnterKeyDlg();
                DialogResult enteredKey = dlg.ShowDialog();
                if (enteredKey == DialogResult.OK)
                {
                    bool bSuccess = false;
                    bool portrait_ok = false;
                    bool costume_ok = false;
                    string key = dlg.UserKey;
                    if (string.IsNullOrEmpty(key))
                    {
                        string entered = Properties.Resources.EnteredKeyEmpty;
                        DialogResult result = DisplayMessageBox(entered, DEFAULT_GAME_NAME, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    GSKeyCheck check = new GSKeyCheck();
                    // Portrait
                    if (check.CheckKey(key, KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, KICKSTARTER_KEY_UNLOCK_PORTRAIT) ||
                        check.CheckKey(key, KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, KICKSTARTER_KEY_UNLOCK_COSTUMES | KICKSTARTER_KEY_UNLOCK_PORTRAIT))
                    {
                        WritePortraitKeyToUnlockFile(key);
                        ActivatePortraitPage(true);
                        bSuccess = true;
                        portrait_ok = true;
                    }
                    // Costumes
                    if (check.CheckKey(key, KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, KICKSTARTER_KEY_UNLOCK_COSTUMES) ||
                        check.CheckKey(key, KICKSTARTER_KEY_MASK, KICKSTARTER_SECURITY_KEY, KICKSTARTER_KEY_UNLOCK_COSTUMES | KICKSTARTER_KEY_UNLOCK_PORTRAIT))
                    {
                        WriteCostumeKeyToUnlockFile(key);
                        // Passing unlock true reaches the control only when the page is being
                        // added now; see ActivateCostumePage.
                        ActivateCostumePage(true, true);
                        bSuccess = true;
                        costume_ok = true;
                    }

                    if (bSuccess)
                    {
                        string success = "";
                        if (portrait_ok && costume_ok)
                        {
                            success = Properties.Resources.PortraitCostumeUnlocked;
                        }
                        else if (portrait_ok)
                        {
                            success = Properties.Resources.PortraitUnlocked;
                        }
                        else if (costume_ok)
                        {
                            success = Properties.Resources.CostumeUnlocked;
                        }
                        DisplayMessageBox(success, DEFAULT_GAME_NAME, MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                    else
                    {
                        string wrong = Properties.Resources.WrongKey;
                        DialogResult result = DisplayMessageBox(wrong, DEFAULT_GAME_NAME, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                        {
                            continue;
                        }
                    }
                }
                // Reached after a success, after No on the wrong-key prompt, or when the dialog
                // was not confirmed, ending the loop.
                break;
            }
        }


        private void WriteCostumeKeyToUnlockFile(string _costumeKey)
        {
            WriteInfoToUnlockFile("costume_key", _costumeKey);
        }

        private void WriteCostumInfo(string _costumeName)
        {
            WriteInfoToUnlockFile("giana_costume", _costumeName);
        }

        private void WritePortraitKeyToUnlockFile(string _portrait_key)
        {
            WriteInfoToUnlockFile("portrait_key", _portrait_key);
        }

        /// <summary>
        /// Updates one tag in the unlock file and keeps the other lines in order: the first line
        /// starting with "tag=" is replaced, otherwise a new line is appended, creating the file
        /// when needed. E.g. writing costume_key=K to a file holding portrait_key=P gives
        /// portrait_key=P then costume_key=K. An exception from the write reaches the caller.
        /// </summary>
        private void WriteInfoToUnlockFile(string _lineTag, string _info)
        {
            List<string> content = new List<string>(); ;
            string unlockFile = Path.Combine(m_ProjectGianaFolder, DEFAULT_UNLOCK_FILE_PATH);
            bool bFound = false;
            if (File.Exists(unlockFile))
            {
                string[] lines = File.ReadAllLines(unlockFile);
                for (int i = 0; i < lines.Length; ++i)
                {
                    string str = lines[i];
                    if (str.StartsWith(_lineTag + "="))
                    {
                        lines[i] = string.Format(_lineTag + "={0}", _info);
                        bFound = true;
                        break;
                    }
                }
                content.AddRange(lines);
            }
            if (bFound == false)
            {
                content.Add(string.Format(_lineTag + "={0}", _info));
            }

            File.WriteAllLines(unlockFile, content.ToArray());
        }

        /// <summary>
        /// Saves in closing mode, and a Cancel keeps the form open; the flag is set before Close so
        /// OnClosing does not offer to save again.
        /// </summary>
        private void buttonSaveClose_Click(object sender, System.EventArgs e)
        {
            if (TrySaveSettings(true) == DialogResult.Cancel)
            {
                return;
            }
            m_savedBeforeClosing = true;
            Close();
        }

        /// <summary>
        /// Save without closing: the invalid-settings prompts offer OK/Cancel, and the return value
        /// is not needed here.
        /// </summary>
        private void OnSaveButton_Click(object sender, EventArgs e)
        {
            TrySaveSettings(false);
        }

        /// <summary>
        /// Returns Cancel only when the user cancels one of the prompts. Otherwise it returns OK
        /// even after a partial save, so Save &amp; Close still closes. UpdateConfig must run first
        /// so the config objects hold the values shown in the pages. The success message appears
        /// only when every step reported success; a failed profile.dat save is swallowed but
        /// clears that result.
        /// </summary>
        private DialogResult TrySaveSettings(bool _bClosing)
        {
            bool bResultSaveOK = true;
            // Update config from controls before saving
            m_graphicsUserControl.UpdateConfig();
            m_controlsUserControl.UpdateConfig();
            m_audioUserControl.UpdateConfig();
            if (!m_disablePortrait)
            {
                // The portrait UpdateConfig result counts toward the success message; the results
                // of the other UpdateConfig calls are not used.
                bResultSaveOK &= m_portraitConfigUserControl.UpdateConfig();
            }
            if (!m_disableCostumes)
            {
                m_costumesUserControl.UpdateConfig();
            }

            bool bSaveInputFile = true;
            bool bSaveGraphicsFile = true;
            // Taken before the validity check, so the shared config holds the page's values even
            // when the input files are skipped.
            ControlsConfig = m_controlsUserControl.Config;
            if (m_controlsUserControl.HasValidSettings == false && m_controlsUserControl.SelectedPredefinedLayout == null)
            {
                string message = Properties.Resources.Controls_Settings_Invalid_Not_Saved;
                MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
                // When closing, the prompt asks whether to close anyway, and No is treated like
                // Cancel. E.g. not closing with invalid controls and OK: the input files are
                // skipped, the rest is saved and no success message appears.
                if (_bClosing)
                {
                    message = Properties.Resources.Controls_Settings_Invalid_Ask_Close;
                    buttons = MessageBoxButtons.YesNoCancel;
                }
                DialogResult res = DisplayMessageBox(message,
                                                         DEFAULT_GAME_NAME ,
                                                         buttons, 
                                                         MessageBoxIcon.Warning);
                if (res == DialogResult.Cancel || res == DialogResult.No)
                {
                    return DialogResult.Cancel;
                }
                bSaveInputFile = false;
                bResultSaveOK = false;
            }

            // Tests the mode in GraphicsConfig after UpdateConfig, so the value chosen on the page
            // is the one checked.
            if (VideoModeIsValid(GraphicsConfig.VideoMode) == false)
            {
                string message = Properties.Resources.Video_Settings_Invalid_Not_Saved;
                MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
                if (_bClosing)
                {
                    message = Properties.Resources.Video_Settings_Invalid_Ask_Close;
                    buttons = MessageBoxButtons.YesNoCancel;
                }
                DialogResult res = DisplayMessageBox(message,
                                                        DEFAULT_GAME_NAME,
                                                        buttons, 
                                                        MessageBoxIcon.Warning);
                if (res == DialogResult.Cancel || res == DialogResult.No)
                {
                    return DialogResult.Cancel;
                }
                bSaveGraphicsFile = false;
                bResultSaveOK = false;
            }
            if (bSaveGraphicsFile)
            {
                bResultSaveOK &= GraphicsConfig.Save(UserGraphicsConfigFile);
                m_graphicsUserControl.Modified = false;
            }

            if (m_useSaveToXmlNode)
            {
                // One profile read carries both the input and the audio entries into a single
                // save, and other entries in the file are kept.
                XmlNode node = ReadConfigFileNewFormat(ConfigFileNewFormat);
                if (bSaveInputFile)
                {
                    InputConfigToXmlNode(node);
                    // Also rewrites inputconfig.ini with the layout name; its result reports
                    // whether the user layout file was saved.
                    bResultSaveOK &= SaveInputConfig();

                    m_controlsUserControl.Modified = false;
                }

                SaveAudioConfigToXmlNode(node);

                try
                {
                    node.OwnerDocument.Save(ConfigFileNewFormat);
                }
                catch (Exception)
                {
                    bResultSaveOK = false;
                }
            }
            else
            {
                if (bSaveInputFile)
                {
                    bResultSaveOK &= SaveInputConfig();
                    m_controlsUserControl.Modified = false;
                }

                bResultSaveOK &= SaveAudioConfig();
            }

            if (m_displayGameOption)
            {
                m_gameOptionsUserControl.Save();
                m_gameOptionsUserControl.Modified = false;
            }

            if (!m_disablePortrait)
            {
                PortraitConfig.Save(UserPortraitConfigFile);
                m_portraitConfigUserControl.Modified = false;
            }

            if (!m_disableCostumes)
            {
                WriteCostumInfo(CostumesConfig.SelectedCostume);
                m_costumesUserControl.Modified = false;
            }

            // The success box appears only when no step reported a failure.
            if (bResultSaveOK)
            {
                DisplayMessageBox(Properties.Resources.Settings_Saved_Successfull, DEFAULT_GAME_NAME, MessageBoxButtons.OK, MessageBoxIcon.None); 
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// Writes inputconfig.ini from the controls page. In ini format it holds InputMode,
        /// ForceFeedback and SwapSticks lines before InputConfig; in profile format only
        /// InputConfig, as the options live in profile.dat. A predefined layout is referenced by
        /// its file name; otherwise ControlsConfig is saved to user_input.xml and that name is
        /// written. Returns true for a predefined layout, else the result of the user file save.
        /// </summary>
        private bool SaveInputConfig()
        {
            bool bSaveInputFile = false;
            // Save input config
            string fileName = UserInputConfigFile;
            List<string> config_content = new List<string>();
            string line = "";
            

            if (m_useSaveToXmlNode == false)
            {
                line = string.Format("InputMode={0}", m_controlsUserControl.InputGameMode.ToString());
                config_content.Add(line);
                // Booleans format as True or False here, which ReadOldInputConfigFile reads back
                // with bool.TryParse.
                line = string.Format("ForceFeedback={0}", m_controlsUserControl.ForceFeedbackEnabled);
                config_content.Add(line);
                line = string.Format("SwapSticks={0}", m_controlsUserControl.SwapStickEnabled);
                config_content.Add(line);
            }

            GSControlLayout preLayout = m_controlsUserControl.SelectedPredefinedLayout;
            if (preLayout != null)
            {
                line = string.Format("InputConfig={0}", preLayout.Filename);
                bSaveInputFile = true;
            }
            else
            {
                // Save it
                bSaveInputFile = ControlsConfig.Save(UserInputFile);
                // Use the user file as the input config file
                line = string.Format("InputConfig={0}", USER_INPUT_FILE_NAME);
            }
            config_content.Add(line);

            // Written as UTF-8, replacing the whole file; an exception from the write reaches the
            // caller.
            File.WriteAllLines(fileName, config_content.ToArray(), Encoding.UTF8);

            // The mapping is saved only when ControlsConfig is set and HasController reports a
            // controller.
            if (ControlsConfig != null && GSControlsConfig.HasController())
            {
                // Save player control mapping
                GSControlsConfig.SaveControllerMapping(Path.Combine(m_ProjectGianaFolder, USER_INPUT_CONTROLLER_MAPPING_FILE_NAME));
            }
            return bSaveInputFile;
        }

        /// <summary>
        /// Calling it again changes nothing further: the control is added to the page once, and the
        /// page is appended to the end of the tab strip and bound to PortraitConfig only when it is
        /// not already there. Deactivating removes the page but leaves the control on it.
        /// </summary>
        private void ActivatePortraitPage(bool _activate)
        {
            if (_activate)
            {
                m_disablePortrait = false;
                if (!m_portraitPage.Controls.Contains(m_portraitConfigUserControl))
                {
                    m_portraitPage.Controls.Add(m_portraitConfigUserControl);
                    m_portraitConfigUserControl.Dock = DockStyle.Fill;
                }
                if (!m_tabControl.TabPages.Contains(m_portraitPage))
                {
                    m_tabControl.TabPages.Add(m_portraitPage);
                    m_portraitConfigUserControl.Config = null;
                    m_portraitConfigUserControl.Config = PortraitConfig;
                    m_portraitConfigUserControl.Modified = false;
                }
            }
            else
            {
                m_disablePortrait = true;
                if (m_tabControl.TabPages.Contains(m_portraitPage))
                {
                    m_tabControl.TabPages.Remove(m_portraitPage);
                }
            }
        }

        /// <summary>
        /// Same pattern as ActivatePortraitPage, with the flag set from the argument first.
        /// Unlocked is set only when the page is newly added, so a later call with a different
        /// _bUnlock while the page is shown leaves the control's Unlocked as it was.
        /// </summary>
        private void ActivateCostumePage(bool _bActivate, bool _bUnlock)
        {
            m_disableCostumes = !_bActivate;
            if (_bActivate)
            {
                if (!m_costumesPage.Controls.Contains(m_costumesUserControl))
                {
                    m_costumesPage.Controls.Add(m_costumesUserControl);
                    m_costumesUserControl.Dock = DockStyle.Fill;
                }
                if (!m_tabControl.TabPages.Contains(m_costumesPage))
                {
                    m_tabControl.TabPages.Add(m_costumesPage);
                    m_costumesUserControl.Config = null;
                    m_costumesUserControl.Config = CostumesConfig;
                    m_costumesUserControl.Modified = false;
                    m_costumesUserControl.Unlocked = _bUnlock;
                }
            }
            else
            {
                if (m_tabControl.TabPages.Contains(m_costumesPage))
                {
                    m_tabControl.TabPages.Remove(m_costumesPage);
                }
            }
        }

        /// <summary>
        /// Writes the four input entries from the page into the profile node, replacing existing
        /// ones. The user layout branch also saves ControlsConfig to user_input.xml at once, before
        /// the profile itself is saved.
        /// </summary>
        private void InputConfigToXmlNode(XmlNode _parentNode)
        {
            AddXmlConfigItem(_parentNode, "input_input_mode", "STRING", m_controlsUserControl.InputGameMode.ToString());
            AddXmlConfigItem(_parentNode, "input_force_feedback", "BOOL", m_controlsUserControl.ForceFeedbackEnabled.ToString().ToLower());
            AddXmlConfigItem(_parentNode, "input_swap_stick", "BOOL", m_controlsUserControl.SwapStickEnabled.ToString().ToLower());
            // Save input config
            GSControlLayout preLayout = m_controlsUserControl.SelectedPredefinedLayout;
            if (preLayout != null)
            {
                AddXmlConfigItem(_parentNode, "input_input_config", "STRING", preLayout.Filename);
            }
            else
            {
                // Save it
                ControlsConfig.Save(UserInputFile);
                // Use the user file as the input config file
                AddXmlConfigItem(_parentNode, "input_input_config", "STRING", USER_INPUT_FILE_NAME);
            }
        }

        /// <summary>
        /// Scans only the direct children of the RootObject node, and a repeated entry overrides
        /// earlier ones. The mode defaults to AUTO_TWO and stays a string for the later Enum.Parse.
        /// A BOOL value that does not parse, e.g. "yes", sets its flag to false, since TryParse
        /// leaves tmp false; with no input_input_config entry, InputConfigFile stays null.
        /// </summary>
        private InputConfigInfo InputConfigFromXmlNode(XmlNode _parentNode)
        {
            InputConfigInfo config = new InputConfigInfo();
            config.InputMode = (GSControlsConfig.eInputGameMode.AUTO_TWO).ToString();
            
            foreach (XmlNode node in _parentNode)
            {
                if (node.Name == "input_input_mode")
                {
                    config.InputMode = (GSControlsConfig.eInputGameMode.AUTO_TWO).ToString();
                    XmlAttribute attribute = node.Attributes.GetNamedItem("value") as XmlAttribute;
                   
                    if (attribute != null)
                    {
                        config.InputMode = attribute.Value;
                    }
                }
                else if (node.Name == "input_force_feedback")
                {
                    XmlAttribute attribute = node.Attributes.GetNamedItem("value") as XmlAttribute;
                    if (attribute != null)
                    {
                        bool tmp = false;
                        if (bool.TryParse(attribute.Value, out tmp))
                        {
                        }
                        config.ForceFeedback = tmp;
                    }
                }
                else if (node.Name == "input_swap_stick")
                {
                    XmlAttribute attribute = node.Attributes.GetNamedItem("value") as XmlAttribute;
                    if (attribute != null)
                    {
                        bool tmp = false;
                        if (bool.TryParse(attribute.Value, out tmp))
                        {
                        }
                        config.SwapStick = tmp;
                    }
                }
                else if (node.Name == "input_input_config")
                {
                    // An entry without a value attribute gets the default chosen by controller
                    // presence.
                    string inputName = "";
                    if (GSControlsConfig.HasController() || GSControlsConfig.HasControllerXBox360())
                    {
                        inputName = "input_DefaultLayout.xml";
                    }
                    else
                    {
                        inputName = "input_KeyboardLayout1.xml";
                    }
                    XmlAttribute attribute = node.Attributes.GetNamedItem("value") as XmlAttribute;
                    if (attribute != null)
                    {
                        inputName = attribute.Value;
                    }
                    config.InputConfigFile = inputName;
                }
            }
            return config;
        }

        /// <summary>
        /// Adds or replaces an element named _name with type and value attributes. The first
        /// existing child of that name is replaced in place by a fresh element, so its position is
        /// kept but any other attributes or children it had are dropped; e.g. Version written with
        /// "2" replaces the Version element holding "1".
        /// </summary>
        private void AddXmlConfigItem(XmlNode _parentNode, string _name, string _type, string _value)
        {
            // Find existing node
            XmlNode existingNode = FindNode(_parentNode, _name);
            XmlNode node = _parentNode.OwnerDocument.CreateElement(_name);
            if (existingNode != null)
            {
                _parentNode.ReplaceChild(node, existingNode);
            }
            else
            {
                _parentNode.AppendChild(node);
            }
            XmlAttribute typeAttribute = _parentNode.OwnerDocument.CreateAttribute("type");
            typeAttribute.Value = _type;
            node.Attributes.Append(typeAttribute);
            // The variable is reused for the value attribute; each attribute is a new object
            // created by the owning document.
            typeAttribute = _parentNode.OwnerDocument.CreateAttribute("value");
            typeAttribute.Value = _value;
            node.Attributes.Append(typeAttribute);
        }

        /// <summary>
        /// Writes audioconfig.ini and clears the audio page's Modified flag whatever the result.
        /// </summary>
        private bool SaveAudioConfig()
        {
            bool bRes = AudioConfig.Save(UserAudioConfigFile);
            m_audioUserControl.Modified = false;

            return bRes;
        }

        /// <summary>
        /// Adds the audio entries to the given profile node without writing the file; the caller
        /// saves node.OwnerDocument.
        /// </summary>
        private void SaveAudioConfigToXmlNode(XmlNode _parentNode)
        {
            AudioConfig.SaveToXmlNode(_parentNode);
            m_audioUserControl.Modified = false;
        }

        /// <summary>
        /// Returns the RootObject node of profile.dat, always attached to an XmlDocument so callers
        /// can save through OwnerDocument. For an existing file with ROOT/RootObject, missing
        /// header and input entries are added in memory only and reach disk with the caller's next
        /// save. A missing file, or one without that structure, is replaced by a fresh document
        /// with defaults and saved at once, with save errors ignored. A file that is not
        /// well-formed XML makes Load throw, and nothing here catches it.
        /// </summary>
        private XmlNode ReadConfigFileNewFormat(string _filename)
        {
            XmlDocument document = new XmlDocument();
            if (File.Exists(_filename))
            {
                document.Load(_filename);

                XmlNode node = FindNode(document, "ROOT");
                if (node != null)
                {
                    XmlNode rootObjectNode = FindNode(node, "RootObject");
                    if (rootObjectNode != null)
                    {
                        //add new entries step by step 
                        //if data already exist skip
                        //if data doesn't exist add defaults values (should match default values of config class)

                        //if expr isn't saved in files keep class defaults

                        XmlNode tmpNode = FindNode(rootObjectNode, "bIsReference");
                        // These defaults mirror the fresh-document block below; a new entry has to
                        // be added in both places.
                        if (tmpNode == null)
                        {
                            AddXmlConfigItem(rootObjectNode, "bIsReference", "BOOL", "false");
                        }
                        tmpNode = FindNode(rootObjectNode, "__ObjType");
                        if (tmpNode == null)
                        {
                            AddXmlConfigItem(rootObjectNode, "__ObjType", "INT", "-1");
                        }
                        tmpNode = FindNode(rootObjectNode, "__TypeName");
                        if (tmpNode == null)
                        {
                            AddXmlConfigItem(rootObjectNode, "__TypeName", "STRING", "GSProfileDataProxy");
                        }
                        tmpNode = FindNode(rootObjectNode, "Version");
                        if (tmpNode == null)
                        {
                            AddXmlConfigItem(rootObjectNode, "Version", "INT", "1");
                        }

                        tmpNode = FindNode(rootObjectNode, "input_invert_vertical_look");
                        if (tmpNode == null)
                        {
                            AddXmlConfigItem(rootObjectNode, "input_invert_vertical_look", "BOOL", "false");
                        }
                        tmpNode = FindNode(rootObjectNode, "input_dash_key");
                        if (tmpNode == null)
                        {
                            AddXmlConfigItem(rootObjectNode, "input_dash_key", "UINT", "2");
                        }
                        tmpNode = FindNode(rootObjectNode, "input_jump_key");
                        if (tmpNode == null)
                        {
                            AddXmlConfigItem(rootObjectNode, "input_jump_key", "UINT", "0");
                        }
                        tmpNode = FindNode(rootObjectNode, "input_swirl_key");
                        if (tmpNode == null)
                        {
                            AddXmlConfigItem(rootObjectNode, "input_swirl_key", "UINT", "3");
                        }
                        tmpNode = FindNode(rootObjectNode, "input_twist_key");
                        if (tmpNode == null)
                        {
                            AddXmlConfigItem(rootObjectNode, "input_twist_key", "UINT", "7");
                        }

                        return rootObjectNode;
                    }
                }
            }
            // Clears whatever Load read, so a file with a different structure is overwritten by
            // the save below.
            document.RemoveAll();
            XmlNode root = document.CreateElement("ROOT");
            document.AppendChild(root);
            XmlNode configNode = document.CreateElement("RootObject");
            root.AppendChild(configNode);
            AddXmlConfigItem(configNode, "bIsReference", "BOOL", "false");
            AddXmlConfigItem(configNode, "__ObjType", "INT", "-1");
            AddXmlConfigItem(configNode, "__TypeName", "STRING", "GSProfileDataProxy");
            AddXmlConfigItem(configNode, "Version", "INT", "1");

            AddXmlConfigItem(configNode, "input_invert_vertical_look", "BOOL", "false");
            AddXmlConfigItem(configNode, "input_dash_key", "UINT", "2");
            AddXmlConfigItem(configNode, "input_jump_key", "UINT", "0");
            AddXmlConfigItem(configNode, "input_swirl_key", "UINT", "3");
            AddXmlConfigItem(configNode, "input_twist_key", "UINT", "7");
            try
            {
                document.Save(_filename);
            }
            catch (Exception)
            {
            }
            return configNode;
        }

        /// <summary>
        /// Linear search of direct children only, with an exact, case-sensitive name match; returns
        /// the first match or null. Passing the document finds its top element, e.g. ROOT.
        /// </summary>
        private XmlNode FindNode(XmlNode _parentNode, string _name)
        {
            foreach (XmlNode node in _parentNode.ChildNodes)
            {
                if (node.Name == _name)
                {
                    return node;
                }
            }
            return null;
        }

        #region IGSUIControlerMessageReceiver
        /// <summary>
        /// SendKeys goes to the active window, so Tab moves focus in whatever is active, including
        /// an open message box.
        /// </summary>
        public void NextControl()
        {
            SendKeys.Send("{TAB}");
        }

        public void PreviousControl()
        {
            SendKeys.Send("+{TAB}");
        }

        /// <summary>
        /// While a message box is open, Tab moves between its buttons; otherwise the selection
        /// wraps to the next tab, e.g. 4 tabs at index 3 give (3 + 1) % 4 = 0. SelectTab raises
        /// Deselecting, so the save prompt can still appear.
        /// </summary>
        public void NextPage()
        {
            if (m_messageBoxDisplayed)
            {
                SendKeys.Send("{TAB}");
            }
            else
            {
                m_tabControl.SelectTab((m_tabControl.SelectedIndex + 1) % m_tabControl.TabCount);
            }
        }

        /// <summary>
        /// Adding TabCount before the modulo keeps the index non-negative: index 0 of 4 gives (0 -
        /// 1 + 4) % 4 = 3.
        /// </summary>
        public void PreviousPage()
        {
            if (m_messageBoxDisplayed)
            {
                SendKeys.Send("+{TAB}");
            }
            else
            {
                m_tabControl.SelectTab((m_tabControl.SelectedIndex - 1 + m_tabControl.TabCount) % m_tabControl.TabCount);
            }
        }

        /// <summary>
        /// Acts on the innermost focused control found by GetControlWithFocus: it toggles a combo
        /// box drop-down, a check box or a radio button, and sends Enter for anything else or when
        /// no focused control is found.
        /// </summary>
        public void PressedOK()
        {
            Control controlWithFocus = GetControlWithFocus(this.Controls);
            if (controlWithFocus != null)
            {
                if (controlWithFocus is ComboBox)
                {
                    ComboBox combo = controlWithFocus as ComboBox;
                    combo.DroppedDown = !combo.DroppedDown;
                }
                else if (controlWithFocus is CheckBox)
                {
                    CheckBox check = controlWithFocus as CheckBox;
                    check.Checked = !check.Checked;
                }
                else if (controlWithFocus is RadioButton)
                {
                    RadioButton radiobutton = controlWithFocus as RadioButton;
                    radiobutton.Checked = !radiobutton.Checked;
                }
                else
                    SendKeys.Send("{ENTER}");
            }
            else
            {
                SendKeys.Send("{ENTER}");
            }
        }

        /// <summary>
        /// Sends Escape to the active window, such as an open message box.
        /// </summary>
        public void PressedCancel()
        {
            SendKeys.Send("{ESC}");
        }

        /// <summary>
        /// Vertical moves step focus with Tab for track bars, closed combo boxes, text boxes and
        /// the tab strip, leaving arrow keys for value changes and open lists. An open combo box
        /// gets Down to move its selection, and other controls, or no focused control, get a plain
        /// Down arrow.
        /// </summary>
        public void MoveDownSelection()
        {
            Control controlWithFocus = GetControlWithFocus(this.Controls);
            if (controlWithFocus != null)
            {
                if (controlWithFocus is TrackBar)
                {
                    SendKeys.Send("{TAB}");
                }
                else if (controlWithFocus is ComboBox)
                {
                    ComboBox combo = controlWithFocus as ComboBox;
                    if (combo.DroppedDown)
                    {
                        SendKeys.Send("{DOWN}");
                    }
                    else
                    {
                        SendKeys.Send("{TAB}");
                    }
                }
                else if (controlWithFocus is TextBox)
                {
                    SendKeys.Send("{TAB}");
                }
                else if (controlWithFocus is TabControl)
                {
                    SendKeys.Send("{TAB}"); // no up down arrow
                }
                else
                {
                    SendKeys.Send("{DOWN}");
                }
            }
            else
            {
                SendKeys.Send("{DOWN}");
            }
        }

        /// <summary>
        /// Mirror of MoveDownSelection, using Shift+Tab and Up in the same cases.
        /// </summary>
        public void MoveUpSelection()
        {
            Control controlWithFocus = GetControlWithFocus(this.Controls);
            if (controlWithFocus != null)
            {
                if (controlWithFocus is TrackBar)
                {
                    SendKeys.Send("+{TAB}");
                }
                else if (controlWithFocus is ComboBox)
                {
                    ComboBox combo = controlWithFocus as ComboBox;
                    if (combo.DroppedDown)
                    {
                        SendKeys.Send("{UP}");
                    }
                    else
                    {
                        SendKeys.Send("+{TAB}");
                    }
                }
                else if (controlWithFocus is TabControl)
                {
                    SendKeys.Send("+{TAB}"); // no up down arrow
                }
                else if (controlWithFocus is TextBox)
                {
                    SendKeys.Send("+{TAB}"); // don't want to enter multi lines text
                }
                else
                {
                    SendKeys.Send("{UP}");
                }
            }
            else
            {
                SendKeys.Send("{UP}");
            }
        }

        /// <summary>
        /// Track bars are not among the Tab cases here, so they receive Right and the stick changes
        /// a slider's value; closed combo boxes, text boxes and the tab strip move focus with Tab
        /// instead.
        /// </summary>
        public void MoveRightSelection()
        {
            Control controlWithFocus = GetControlWithFocus(this.Controls);
            if (controlWithFocus != null)
            {
                if (controlWithFocus is ComboBox)
                {
                    ComboBox combo = controlWithFocus as ComboBox;
                    if (combo.DroppedDown)
                    {
                        SendKeys.Send("{RIGHT}");
                    }
                    else
                    {
                        SendKeys.Send("{TAB}");
                    }
                }
                else if (controlWithFocus is TextBox)
                {
                    SendKeys.Send("{TAB}");
                }
                else if (controlWithFocus is TabControl)
                {
                    SendKeys.Send("{TAB}"); // no right-left arrow
                }
                else
                {
                    SendKeys.Send("{RIGHT}");
                }
            }
            else
            {
                SendKeys.Send("{RIGHT}");
            }
        }

        /// <summary>
        /// Mirror of MoveRightSelection, using Shift+Tab and Left in the same cases.
        /// </summary>
        public void MoveLeftSelection()
        {
            Control controlWithFocus = GetControlWithFocus(this.Controls);
            if (controlWithFocus != null)
            {
                if (controlWithFocus is ComboBox)
                {
                    ComboBox combo = controlWithFocus as ComboBox;
                    if (combo.DroppedDown)
                    {
                        SendKeys.Send("{LEFT}");
                    }
                    else
                    {
                        SendKeys.Send("+{TAB}");
                    }
                }
                else if (controlWithFocus is TextBox)
                {
                    SendKeys.Send("+{TAB}");
                }
                else if (controlWithFocus is TabControl)
                {
                    SendKeys.Send("+{TAB}"); // no right-left arrow
                }
                else
                {
                    SendKeys.Send("{LEFT}");
                }
            }
            else
            {
                SendKeys.Send("{LEFT}");
            }
        }

        /// <summary>
        /// Gamepad equivalent of Save &amp; Close; it is ignored while a message box is open so a
        /// press cannot start a save underneath the box.
        /// </summary>
        public void PressedStart()
        {
            if (m_messageBoxDisplayed)
            {
                return;
            }
            if (TrySaveSettings(true) == DialogResult.Cancel)
            {
                return;
            }
            m_savedBeforeClosing = true;
            Close();
        }

        /// <summary>
        /// Closes through OnClosing, which still asks about unsaved pages.
        /// </summary>
        public void PressedBack()
        {
            if (m_messageBoxDisplayed)
            {
                return;
            }
            Close();
        }

        /// <summary>
        /// Follows the ContainsFocus chain down from the form and returns the first control on it
        /// that is itself focused. Returns null when nothing in the collection holds focus, or when
        /// the chain ends in a container none of whose children report focus.
        /// </summary>
        private Control GetControlWithFocus(Control.ControlCollection _controls)
        {
            foreach (Control control in _controls)
            {
                if (control.ContainsFocus)
                {
                    if (control.Focused)
                    {
                        return control;
                    }
                    return GetControlWithFocus(control.Controls);
                }
            }
            return null;
        }

        /// <summary>
        /// Center in the parent's coordinates with integer halves: Location (10, 20) and size 101
        /// by 50 give (60, 45).
        /// </summary>
        private Point GetControlCenter(Control _control)
        {
            Point center = new Point(_control.Location.X + _control.Width / 2, _control.Location.Y + _control.Height / 2);
            return center;
        }
        #endregion
    }
}
