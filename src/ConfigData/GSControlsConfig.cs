/*
 * Holds one control layout: for each game action, a list of alternative inputs (keyboard keys,
 * controller buttons or analog axes), each with a trigger value and an editable flag, plus a
 * controller button and axis index mapping. FromXml and FromXmlNode read a document whose root is
 * "Inputs". They collect Input, ElementSet, Controller and Layout children in one pass, then
 * resolve each Input's Set references against the collected element sets. Save rebuilds a fresh
 * document from the current inputs, generating one element set per distinct input. Static helpers
 * call a native DLL to poll live button and axis state and to read or change how controller
 * buttons and axes map to indices. Initialize starts both the native input layer and
 * GSInputConverter.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;

namespace BravaFen.ConfigData
{
    /// <summary>
    /// Instances own their dictionaries. The native mapping and the static DefaultConfig are shared
    /// by the whole process.
    /// </summary>
    public class GSControlsConfig
    {
        /// <summary>
        /// Called only through Initialize here.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitDirectInput();

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UpdateInputsState(IntPtr _handle);

        /// <summary>
        /// Fills the array with one byte per button, up to _iMaxCount entries. GetPressedButtons
        /// sizes the array so that index i equals the eButton value i.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetInGameButtonsState(byte[] _aButtonsState, int _iMaxCount);

        /// <summary>
        /// Fills one float per analog control, indexed like eAnalogControl.
        /// GetPressedAnalogControls passes ANALOGCONTROL_END as the count.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetInGameAnalogsControlState(float[] _afAnalogValues, int _iMaxCount);

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetInGameKeysState(byte[] _aubKeys, int _iMaxCount);

        /// <summary>
        /// Used as a quick gate before the per-button query in GetPressedButtons.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ButtonPressed();

        /// <summary>
        /// Receives the same threshold that GetPressedAnalogControls later applies per axis.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AnalogControlPressed(float _fTriggerThreshold);

        /// <summary>
        /// Decides whether SaveToXmlNode writes a Controller section at all.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool HasController();

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetControllerName();

        /// <summary>
        /// Takes an eButton cast to int. SaveControllerMapping writes the result as the
        /// button_index attribute.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMappedButtonIndex(int _button);

        /// <summary>
        /// Fed from m_controllerButtonsMapping by ApplyControlMapping, including entries of -1.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void MapButtonToButtonIndex(int _button, int _buttonIndex);

        /// <summary>
        /// Takes an eAnalogControl cast to int. Its result is written as axis_index.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMappedAxisIndex(int _axis);

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void MapAxisToAxisIndex(int _axis, int _axisIndex);

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetInputDefaultButtonIndex(int _button);

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetInputDefaultAxisIndex(int _axis);

        /// <summary>
        /// When true, the trigger buttons get index -1, both when a mapping is read and when it is
        /// saved.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsTriggerAnAxis();

        /// <summary>
        /// When true, the four DPad buttons get index -1, both when a mapping is read and when it
        /// is saved.
        /// </summary>
        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsDPadAPOV();

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool HasControllerXBox360();

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool UpdateControllerStatus();

        /// <summary>
        /// Values are positions in the native analog state array. ANALOGCONTROL_END is the array
        /// length (11), so new members must go before it and in the native order.
        /// </summary>
        public enum eAnalogControl
        {
            ANALOGCONTROL_LEFT_TRIGGER = 0,
            ANALOGCONTROL_RIGHT_TRIGGER,
            ANALOGCONTROL_LEFT_THUMB_X,
            ANALOGCONTROL_LEFT_THUMB_Y,
            ANALOGCONTROL_RIGHT_THUMB_X,
            ANALOGCONTROL_RIGHT_THUMB_Y,
            ANALOGCONTROL_MOUSE_X,
            ANALOGCONTROL_MOUSE_Y,
            ANALOGCONTROL_MOUSE_WHEEL,
            ANALOGCONTROL_ABS_MOUSE_X,
            ANALOGCONTROL_ABS_MOUSE_Y,
            ANALOGCONTROL_END
        }

        /// <summary>
        /// Values are positions in the native button state array. BUTTON_END (19) is the buffer
        /// length used by GetPressedButtons.
        /// </summary>
        public enum eButton
        {
            BUTTON_A = 0,
            BUTTON_B,
            BUTTON_X,
            BUTTON_Y,
            BUTTON_LEFT_SHOULDER,
            BUTTON_LEFT_TRIGGER,
            BUTTON_RIGHT_SHOULDER,
            BUTTON_RIGHT_TRIGGER,
            BUTTON_LEFT_THUMB,
            BUTTON_RIGHT_THUMB,
            BUTTON_START,
            BUTTON_BACK,
            BUTTON_DPAD_UP,
            BUTTON_DPAD_DOWN,
            BUTTON_DPAD_LEFT,
            BUTTON_DPAD_RIGHT,
            BUTTON_LMB,
            BUTTON_RMB,
            BUTTON_WHEEL,
            BUTTON_END
        }

        /// <summary>
        /// None is the result for unknown control names. It never has a display name or an input
        /// set.
        /// </summary>
        public enum eGameControls
        {
            Left,
            Right,
            Up,
            Jump,
            Crouch,
            Swirl,
            Dash,
            CameraLeft,
            CameraRight,
            CameraUp,
            CameraDown,
            Pause,
            Back,
            None
        }

        /// <summary>
        /// Stored in the Layout node's device_type attribute as "keyboard", "game_controller" or
        /// "both".
        /// </summary>
        public enum eInputDevice
        {
            Keyboard,
            GameController,
            Both
        }

        //keep in sync with SBInput on games
        public enum eSBInput
        {
            /// <summary>
            /// Members are numbered sequentially from 0, so inserting one shifts every later value.
            /// </summary>
            SB_KEY_NONE = 0,
            SB_KEY_ESCAPE,
            SB_KEY_1,
            SB_KEY_2,
            SB_KEY_3,
            SB_KEY_4,
            SB_KEY_5,
            SB_KEY_6,
            SB_KEY_7,
            SB_KEY_8,
            SB_KEY_9,
            SB_KEY_0,
            SB_KEY_MINUS,
            SB_KEY_EQUALS,
            SB_KEY_BACK,
            SB_KEY_TAB,
            SB_KEY_Q,
            SB_KEY_W,
            SB_KEY_E,
            SB_KEY_R,
            SB_KEY_T,
            SB_KEY_Y,
            SB_KEY_U,
            SB_KEY_I,
            SB_KEY_O,
            SB_KEY_P,
            SB_KEY_LBRACKET,
            SB_KEY_RBRACKET,
            SB_KEY_RETURN,
            SB_KEY_LCONTROL,
            SB_KEY_A,
            SB_KEY_S,
            SB_KEY_D,
            SB_KEY_F,
            SB_KEY_G,
            SB_KEY_H,
            SB_KEY_J,
            SB_KEY_K,
            SB_KEY_L,
            SB_KEY_SEMICOLON,
            SB_KEY_APOSTROPHE,
            SB_KEY_GRAVE,
            SB_KEY_LSHIFT,
            SB_KEY_BACKSLASH,
            SB_KEY_Z,
            SB_KEY_X,
            SB_KEY_C,
            SB_KEY_V,
            SB_KEY_B,
            SB_KEY_N,
            SB_KEY_M,
            SB_KEY_COMMA,
            SB_KEY_PERIOD,
            SB_KEY_SLASH,
            SB_KEY_RSHIFT,
            SB_KEY_MULTIPLY,
            SB_KEY_LMENU,
            SB_KEY_SPACE,
            SB_KEY_CAPITAL,
            SB_KEY_F1,
            SB_KEY_F2,
            SB_KEY_F3,
            SB_KEY_F4,
            SB_KEY_F5,
            SB_KEY_F6,
            SB_KEY_F7,
            SB_KEY_F8,
            SB_KEY_F9,
            SB_KEY_F10,
            SB_KEY_NUMLOCK,
            SB_KEY_SCROLL,
            SB_KEY_NUMPAD7,
            SB_KEY_NUMPAD8,
            SB_KEY_NUMPAD9,
            SB_KEY_SUBTRACT,
            SB_KEY_NUMPAD4,
            SB_KEY_NUMPAD5,
            SB_KEY_NUMPAD6,
            SB_KEY_ADD,
            SB_KEY_NUMPAD1,
            SB_KEY_NUMPAD2,
            SB_KEY_NUMPAD3,
            SB_KEY_NUMPAD0,
            SB_KEY_DECIMAL,
            SB_KEY_OEM_102,
            SB_KEY_F11,
            SB_KEY_F12,

            SB_KEY_F13,
            SB_KEY_F14,
            SB_KEY_F15,
            SB_KEY_KANA,
            SB_KEY_ABNT_C1,
            SB_KEY_CONVERT,
            SB_KEY_NOCONVERT,
            SB_KEY_YEN,
            SB_KEY_ABNT_C2,
            SB_KEY_NUMPADEQUALS,
            SB_KEY_PREVTRACK,
            SB_KEY_AT,
            SB_KEY_COLON,
            SB_KEY_UNDERLINE,
            SB_KEY_KANJI,
            SB_KEY_STOP,
            SB_KEY_AX,
            SB_KEY_UNLABELED,
            SB_KEY_NEXTTRACK,
            SB_KEY_NUMPADENTER,
            SB_KEY_RCONTROL,
            SB_KEY_MUTE,
            SB_KEY_CALCULATOR,
            SB_KEY_PLAYPAUSE,
            SB_KEY_MEDIASTOP,
            SB_KEY_VOLUMEDOWN,
            SB_KEY_VOLUMEUP,
            SB_KEY_WEBHOME,
            SB_KEY_NUMPADCOMMA,
            SB_KEY_DIVIDE,
            SB_KEY_SYSRQ,
            SB_KEY_RMENU,
            SB_KEY_PAUSE,
            SB_KEY_HOME,
            SB_KEY_UP,
            SB_KEY_PRIOR,
            SB_KEY_LEFT,
            SB_KEY_RIGHT,
            SB_KEY_END,
            SB_KEY_DOWN,
            SB_KEY_NEXT,
            SB_KEY_INSERT,
            SB_KEY_DELETE,
            SB_KEY_LWIN,
            SB_KEY_RWIN,
            SB_KEY_APPS,
            SB_KEY_POWER,
            SB_KEY_SLEEP,
            SB_KEY_WAKE,
            SB_KEY_WEBSEARCH,
            SB_KEY_WEBFAVORITES,
            SB_KEY_WEBREFRESH,
            SB_KEY_WEBSTOP,
            SB_KEY_WEBFORWARD,
            SB_KEY_WEBBACK,
            SB_KEY_MYCOMPUTER,
            SB_KEY_MAIL,
            SB_KEY_MEDIASELECT,
            SB_KEY_BACKSPACE,
            SB_KEY_NUMPADSTAR,
            SB_KEY_LALT,
            SB_KEY_CAPSLOCK,
            SB_KEY_NUMPADMINUS,
            SB_KEY_NUMPADPLUS,
            SB_KEY_NUMPADPERIOD,
            SB_KEY_NUMPADSLASH,
            SB_KEY_RALT,
            SB_KEY_UPARROW,
            SB_KEY_PGUP,
            SB_KEY_LEFTARROW,
            SB_KEY_RIGHTARROW,
            SB_KEY_DOWNARROW,
            SB_KEY_PGDN,

            SB_KEY_END_MARKER
        };

        public enum eInputGameMode
        {
            AUTO_TWO,
            MANUAL_TWO,
            MANUAL_ONE
        };



        /// <summary>
        /// Every instance starts with the built-in defaults. FromXml depends on this, because
        /// SetFromXmlData only loads the controls that already have a key in m_controlInputSets.
        /// </summary>
        public GSControlsConfig()
        {
            // These strings are the Input "name" attribute values in the XML, so "MoveLeft" in a
            // file resolves to eGameControls.Left. GetControlName does the reverse lookup when
            // saving.
            m_displayControl["MoveLeft"] = eGameControls.Left;
            m_displayControl["MoveRight"] = eGameControls.Right;
            m_displayControl["MoveUp"] = eGameControls.Up;
            m_displayControl["Jump"] = eGameControls.Jump;
            m_displayControl["Crouch"] = eGameControls.Crouch;
            m_displayControl["Swirl"] = eGameControls.Swirl;
            m_displayControl["Dash"] = eGameControls.Dash;
            m_displayControl["CameraLeft"] = eGameControls.CameraLeft;
            m_displayControl["CameraRight"] = eGameControls.CameraRight;
            m_displayControl["CameraUp"] = eGameControls.CameraUp;
            m_displayControl["CameraDown"] = eGameControls.CameraDown;
            m_displayControl["Pause"] = eGameControls.Pause;
            m_displayControl["Back"] = eGameControls.Back;

            // The indexed writes below assume this constructor leaves at least one slot in Inputs
            // and Triggers. Otherwise the [0] assignments would throw.
            m_defaultControls[eGameControls.Left]       = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.Right]      = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.Up]         = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.Jump]       = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.Crouch]     = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.Swirl]      = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.Dash]       = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.CameraLeft] = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.CameraRight]= new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.CameraUp]   = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.CameraDown] = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.Pause]      = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);
            m_defaultControls[eGameControls.Back]       = new GSControlInputSet(DEFAULT_INPUT_NUM_ALTERNATIVES);

            // Only the first alternative of each control gets a keyboard default. The remaining
            // slots stay as the GSControlInputSet constructor left them.
            Dictionary<eGameControls, object> inputsMap = new Dictionary<eGameControls, object>();
            inputsMap.Add(eGameControls.Left, eSBInput.SB_KEY_LEFT);
            inputsMap.Add(eGameControls.Right, eSBInput.SB_KEY_RIGHT);
            inputsMap.Add(eGameControls.Up, eSBInput.SB_KEY_UP);
            inputsMap.Add(eGameControls.Jump, eSBInput.SB_KEY_S);
            inputsMap.Add(eGameControls.Crouch, eSBInput.SB_KEY_DOWN);
            inputsMap.Add(eGameControls.Swirl, eSBInput.SB_KEY_A);
            inputsMap.Add(eGameControls.Dash, eSBInput.SB_KEY_D);
            inputsMap.Add(eGameControls.CameraLeft, eSBInput.SB_KEY_J);
            inputsMap.Add(eGameControls.CameraRight, eSBInput.SB_KEY_L);
            inputsMap.Add(eGameControls.CameraUp, eSBInput.SB_KEY_I);
            inputsMap.Add(eGameControls.CameraDown, eSBInput.SB_KEY_K);
            inputsMap.Add(eGameControls.Pause, eSBInput.SB_KEY_RETURN);
            inputsMap.Add(eGameControls.Back, eSBInput.SB_KEY_BACK);

            foreach (eGameControls eCtrl in inputsMap.Keys)
            {
                m_defaultControls[eCtrl].Inputs[0] = inputsMap[eCtrl];
                // Every default keyboard input uses trigger 0.5, the same value as
                // DEFAULT_ANALOG_TRIGGER_THRESHOLD.
                m_defaultControls[eCtrl].Triggers[0] = 0.5f;
            }

            // Fills m_controlInputSets from the defaults. Without this step the current layout
            // would have no controls, and loading would populate nothing.
            ResetToDefault();
        }

        //accessors
        public Dictionary<eGameControls, GSControlInputSet> Controls
        {
            // Returns the live dictionary, so changes by callers go straight into what Save
            // writes.
            get { return m_controlInputSets; }
            set { m_controlInputSets = value; }
        }

        public Dictionary<string, eGameControls> DisplayControl
        {
            get { return m_displayControl; }
            set { m_displayControl = value; }
        }

        public Dictionary<eGameControls, GSControlInputSet> DefaultControls
        {
            get { return m_defaultControls; }
            set { m_defaultControls = value; }
        }

        public List<GSElementSet> ElementSet
        {
            // Loading appends to this list and Save clears it. Lookups by set name always take the
            // first match.
            get { return m_elementSet; }
            set { m_elementSet = value; }
        }

        public static GSControlsConfig DefaultConfig
        {
            // Process-wide slot. Nothing in this class assigns it apart from this setter.
            get { return s_defaultConfig; }
            set { s_defaultConfig = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public eInputDevice InputDevice
        {
            get { return m_inputDevice; }
            set { m_inputDevice = value; }
        }

        public bool SwirldDashOneButtonEnabled
        {
            // Persisted as swirl_dash_mode="one_button". The attribute is omitted when this is
            // false.
            get { return m_SwirldDashOneButtonSupported; }
            set { m_SwirldDashOneButtonSupported = value; }
        }
        
        //static utils
        public static GSControlsConfig FromXml(string _filename)
        {
            GSControlsConfig controlsConfig = new GSControlsConfig();

            XmlDocument doc = new XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities referenced by
            // the file.
            doc.XmlResolver = null;
            
            try
            {
                doc.Load(_filename);
            }
            catch (Exception)
            {
                return null;
            }
            
            // The loaded document is kept, so a later SaveToXmlNode can rewrite the Input nodes
            // already in it.
            controlsConfig.m_document = doc;

            XmlNode rootNode = doc.DocumentElement;
            if (rootNode == null || rootNode.Name != "Inputs")
            {
                return null;
            }

            // Only a root named "Inputs" reaches here.
            FromXmlNode(controlsConfig, rootNode);
            return controlsConfig;
        }

        /// <summary>
        /// Only direct children of the root are examined, and their order does not matter. Input
        /// nodes are only remembered during the walk and are resolved by SetFromXmlData after every
        /// ElementSet has been collected. If two Input nodes name the same control, the later one
        /// wins; later Layout and Controller nodes likewise overwrite earlier ones.
        /// </summary>
        public static void FromXmlNode(GSControlsConfig _config, XmlNode _rootNode)
        {
            XmlNode xmlNode = _rootNode.FirstChild;
            while (xmlNode != null)
            {
                //input node
                if (xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name == "Input")
                {
                    _config.RegisterControlXmlNode(xmlNode);
                }
                else if (xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name == "ElementSet") //element nodes
                {
                    // Element sets that GSElementSet.FromXml rejects (null) are skipped. Accepted
                    // ones are appended to any sets already in the list.
                    GSElementSet elementSet = GSElementSet.FromXml(xmlNode);
                    if (elementSet != null)
                    {
                        _config.ElementSet.Add(elementSet);
                    }
                }
                else if (xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name == "Controller")
                {
                    _config.SetControllerMapping(xmlNode);
                }
                else if (xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name == "Layout")
                {
                    // A missing or empty name keeps the current name ("Undefined" on a fresh
                    // instance).
                    string strName = SafeGetXmlAttributeValue(xmlNode.Attributes.GetNamedItem("name"));
                    if (!string.IsNullOrEmpty(strName))
                    {
                        _config.m_name = strName;
                    }

                    string strDeviceType = SafeGetXmlAttributeValue(xmlNode.Attributes.GetNamedItem("device_type"));
                    // A missing attribute and any unrecognised value both yield Both. For example,
                    // device_type="gamepad" becomes Both.
                    eInputDevice eDeviceType = eInputDevice.Both;
                    if (!string.IsNullOrEmpty(strDeviceType))
                    {
                        if (strDeviceType == "game_controller")
                        {
                            eDeviceType = eInputDevice.GameController;
                        }
                        else if (strDeviceType == "keyboard")
                        {
                            eDeviceType = eInputDevice.Keyboard;
                        }
                        else
                        {
                            eDeviceType = eInputDevice.Both;
                        }
                    }       
                    _config.m_inputDevice = eDeviceType;


                    string strSwirlDashMode = SafeGetXmlAttributeValue(xmlNode.Attributes.GetNamedItem("swirl_dash_mode"));

                    // Only the exact string "one_button" enables the mode. Any other value, or no
                    // attribute, turns it off.
                    if (strSwirlDashMode != null && strSwirlDashMode == "one_button")
                    {
                        _config.m_SwirldDashOneButtonSupported = true;
                    }
                    else
                    {
                        _config.m_SwirldDashOneButtonSupported = false;
                    }
                }
                
                xmlNode = xmlNode.NextSibling;
            }

            // Runs after the whole sibling walk so that Set names can refer to ElementSet nodes
            // that appear later in the file.
            _config.SetFromXmlData();
        }

        /// <summary>
        /// Replaces, rather than merges, both stored mappings: they are cleared first, so any
        /// button or axis absent from this node has no entry afterwards. Nothing is sent to the
        /// native layer here; ApplyControlMapping does that.
        /// </summary>
        private void SetControllerMapping(XmlNode _parentNode)
        {
            m_controllerButtonsMapping.Clear();
            m_controllerAxisMapping.Clear();

            XmlNode xmlNode = _parentNode.FirstChild;
            while (xmlNode != null)
            {
                if (xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name == "Button")
                {
                    string buttonName = SafeGetXmlAttributeValue(xmlNode.Attributes.GetNamedItem("name"));
                    string strButtonIndex = SafeGetXmlAttributeValue(xmlNode.Attributes.GetNamedItem("button_index"));
                    // Names the converter cannot resolve return null and are skipped without an
                    // error.
                    object result = GSInputConverter.GetButtonInputFromString(buttonName);
                    if (result != null)
                    {
                        eButton eB = (eButton)result;
                        int buttonIndex = -1;
                        // A missing or non-numeric index is stored as -1. For example,
                        // button_index="" gives -1.
                        if (!int.TryParse(strButtonIndex, out buttonIndex)) buttonIndex = -1;
                        m_controllerButtonsMapping[eB] = buttonIndex;
                    }
                }
                else if (xmlNode.NodeType == XmlNodeType.Element && xmlNode.Name == "Axis")
                {
                    string axisName = SafeGetXmlAttributeValue(xmlNode.Attributes.GetNamedItem("name"));
                    string strAxisIndex = SafeGetXmlAttributeValue(xmlNode.Attributes.GetNamedItem("axis_index"));
                    float fDirection;
                    // The direction produced by the converter is not used for the axis mapping.
                    object result = GSInputConverter.GetAnalogInputFromString(axisName, out fDirection);
                    if (result != null)
                    {
                        eAnalogControl eA = (eAnalogControl)result;
                        int axisIndex = -1;
                        if (!int.TryParse(strAxisIndex, out axisIndex)) axisIndex = -1;
                        m_controllerAxisMapping[eA] = axisIndex;
                    }
                }

                xmlNode = xmlNode.NextSibling;
            }


            // The native layer's current view of the controller overrides the file for triggers
            // and DPad buttons. The -1 values are added even when the file listed no such buttons.
            if (IsTriggerAnAxis())
            {
                m_controllerButtonsMapping[eButton.BUTTON_LEFT_TRIGGER] = -1;
                m_controllerButtonsMapping[eButton.BUTTON_RIGHT_TRIGGER] = -1;
            }

            if (IsDPadAPOV())
            {
                m_controllerButtonsMapping[eButton.BUTTON_DPAD_DOWN] = -1;
                m_controllerButtonsMapping[eButton.BUTTON_DPAD_UP] = -1;
                m_controllerButtonsMapping[eButton.BUTTON_DPAD_LEFT] = -1;
                m_controllerButtonsMapping[eButton.BUTTON_DPAD_RIGHT] = -1;
            }
        }

        /// <summary>
        /// The name is looked up in m_displayControl. A missing attribute arrives as "", maps to
        /// None and is ignored. FromXmlNode does not use the return value.
        /// </summary>
        private bool RegisterControlXmlNode(XmlNode _xmlNode)
        {
            string strControlName = SafeGetXmlAttributeValue(_xmlNode.Attributes.GetNamedItem("name"));

            eGameControls eControlName = GetGameControlFromName(strControlName);
            
            if (eControlName != eGameControls.None)
            {
                m_controlXmlNodes[eControlName] = _xmlNode;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns "" instead of null so that callers can pass the result straight to
        /// IsNullOrEmpty, TryParse or dictionary lookups.
        /// </summary>
        public static string SafeGetXmlAttributeValue(XmlNode _attribute)
        {
            if (_attribute == null || _attribute.Value == null)
            {
                return "";
            }

            return _attribute.Value;
        }

        /// <summary>
        /// Every control already present gets a brand-new set, so a control with no Input node in
        /// the file ends up with no inputs rather than its defaults.
        /// </summary>
        private void SetFromXmlData()
        {
            // Copying the keys first keeps the loop independent of the writes into the dictionary.
            List<eGameControls> allKeys = new List<eGameControls>(m_controlInputSets.Keys);
            foreach (eGameControls eCtrl in allKeys)
            {
                m_controlInputSets[eCtrl] = new GSControlInputSet();

                if ( m_controlXmlNodes.ContainsKey(eCtrl) )
                {
                    GSControlInputSet inputSet = m_controlInputSets[eCtrl];
                    InitializeInputSetFromXmlNode(inputSet, m_controlXmlNodes[eCtrl]);
                }
            }
        }

        /// <summary>
        /// Inputs, Triggers and CanModify are filled as parallel lists, so index i in each
        /// describes the same alternative. Clear runs before AddRange so stale entries cannot shift
        /// that alignment.
        /// </summary>
        private void InitializeInputSetFromXmlNode(GSControlInputSet _inputSet, XmlNode _controlXmlNode)
        {
            List<float> triggerValues = new List<float>();
            List<bool> editableValues = new List<bool>();
            List<object> inputValues = GetControlXmlNodeInputValues(_controlXmlNode, triggerValues, editableValues);

            _inputSet.Clear();
            _inputSet.Inputs.AddRange(inputValues);
            _inputSet.Triggers.AddRange(triggerValues);
            _inputSet.CanModify.AddRange(editableValues);
        }

        /// <summary>
        /// Each Set child names an element set. The input comes from that set's first active
        /// element, converted from its Button string, and its trigger from the element's Trigger.
        /// Sets that are unknown, have no active element or do not convert are dropped, so a
        /// control can load with fewer alternatives than the file lists.
        /// </summary>
        private List<object> GetControlXmlNodeInputValues(XmlNode _xmlNode, List<float> _triggerValues, List<bool> _editableValues)
        {
            List<object> inputValues = new List<object>();
            // The output lists are cleared here, so callers may pass non-empty lists.
            _triggerValues.Clear();
            _editableValues.Clear();

            if (_xmlNode == null)
            {
                return inputValues;
            }

            // itinerate through sets
            XmlNode childNode = _xmlNode.FirstChild;
            while (childNode != null)
            {
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "Set")
                {
                    string strSetName = SafeGetXmlAttributeValue(childNode.Attributes.GetNamedItem("name"));

                    GSElementSet elementSet = FindElementSetWithName(strSetName);

                    GSElementSet.SBElement element = null;
                    if (elementSet != null)
                    {
                        element = elementSet.GetFirstActiveElement();
                    }

                    object input = null;
                    float fTrigger = 1.0f;
                    if (element != null)
                    {
                        input = GSInputConverter.GetControlInputFromString(element.Button);
                        fTrigger = element.Trigger;
                    }

                    // Contains compares boxed enum values, so the same key listed twice is kept
                    // once. An eButton and an eSBInput with equal numbers still count as
                    // different.
                    if (input != null && !inputValues.Contains(input)) //ignore duplicates
                    {
                        inputValues.Add(input);
                        _triggerValues.Add(fTrigger);

                        string strReadOnly = SafeGetXmlAttributeValue(childNode.Attributes.GetNamedItem("read_only"));
                        bool bReadOnly = false;
                        if (!string.IsNullOrEmpty(strReadOnly))
                        {
                            // bool.TryParse accepts "True" or "true". Any other text leaves
                            // bReadOnly false, which makes the alternative editable.
                            bool.TryParse(strReadOnly, out bReadOnly);
                        }
                        _editableValues.Add(!bReadOnly);
                    }
                }

                childNode = childNode.NextSibling;
            }

            return inputValues;
        }

        /// <summary>
        /// Element sets and node links from a previous load are discarded. The written file
        /// therefore holds only the sets generated from the current inputs, and every Input node is
        /// created anew. Returns false only when writing the file fails.
        /// </summary>
        public bool Save(string _filename)
        {
            ElementSet.Clear();
            m_controlXmlNodes.Clear();

            // A fresh document is needed because SaveToXmlNode and its helpers create every node
            // through m_document.
            m_document = new XmlDocument();
            XmlNode inputNodes = m_document.CreateElement("Inputs");
            m_document.AppendChild(inputNodes);
            
            SaveToXmlNode(inputNodes);

            try
            {
                m_document.Save(_filename);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires m_document to be set, either by Save or by FromXml, because every node is
        /// created from it. Element sets are written under the document's root element, and the
        /// Controller section is written only when the native layer reports a controller.
        /// </summary>
        public void SaveToXmlNode(XmlNode _rootNode)
        {
            SaveLayoutInfo(_rootNode);
            SaveControlsToXmlNodes(_rootNode);

            foreach (GSElementSet elementSet in m_elementSet)
            {
                elementSet.UpdateXml(m_document.DocumentElement);
            }

            if (HasController())
            {
                SaveControllerMapping(_rootNode);
            }
        }

        /// <summary>
        /// The name attribute is always written; on a fresh instance it is "Undefined". The swirl
        /// attribute appears only when enabled, which the reader treats as off when absent.
        /// </summary>
        public void SaveLayoutInfo(XmlNode rootNode)
        {
            XmlNode layoutNode = m_document.CreateElement("Layout");
            rootNode.AppendChild(layoutNode);

            XmlAttribute layoutAttribute = m_document.CreateAttribute("name");
            layoutAttribute.Value = Name;
            layoutNode.Attributes.Append(layoutAttribute);

            layoutAttribute = m_document.CreateAttribute("device_type");
            switch (m_inputDevice)
            {
                case eInputDevice.Keyboard:
                    layoutAttribute.Value = "keyboard";
                    break;
                case eInputDevice.GameController:
                    layoutAttribute.Value = "game_controller";
                    break;
                case eInputDevice.Both:
                    layoutAttribute.Value = "both";
                    break;
            }
            layoutNode.Attributes.Append(layoutAttribute);

            if (m_SwirldDashOneButtonSupported)
            {
                layoutAttribute = m_document.CreateAttribute("swirl_dash_mode");
                layoutAttribute.Value = "one_button";
                layoutNode.Attributes.Append(layoutAttribute);
            }

        }

        /// <summary>
        /// Reuses the Input node remembered for a control when there is one, so a document loaded
        /// by FromXml is updated in place. Otherwise a new node is appended to the root. RemoveAll
        /// drops the old attributes and Set children before they are rewritten.
        /// </summary>
        private void SaveControlsToXmlNodes(XmlNode _rootNode)
        {
            foreach ( eGameControls eControl in m_controlInputSets.Keys )
            {
                if (!m_controlXmlNodes.ContainsKey(eControl))
                {
                    XmlNode controlNode = m_document.CreateElement("Input");
                    _rootNode.AppendChild(controlNode);
                    m_controlXmlNodes[eControl] = controlNode;
                }

                XmlNode inputNode = m_controlXmlNodes[eControl];
                inputNode.RemoveAll();

                XmlAttribute attribute = m_document.CreateAttribute("name");
                // A control with no display name is written as name="". Such a node is skipped on
                // the next load.
                attribute.Value = GetControlName(eControl);
                inputNode.Attributes.Append(attribute);
                attribute = m_document.CreateAttribute("typematic");
                attribute.Value = "false";
                inputNode.Attributes.Append(attribute);
                
                SetControlInputsToXmlNode(inputNode, eControl, m_controlInputSets[eControl]);
            }
        }

        /// <summary>
        /// Writes one Set per non-null input. Null slots, such as those left by EnsureIsUnique, are
        /// skipped. Once two inputs have been written, later editable inputs are dropped but
        /// read-only ones are still kept. For example, with [read-only K, A, B, read-only C], the
        /// written sets are K, A and C. Triggers and CanModify must be at least as long as Inputs.
        /// </summary>
        private void SetControlInputsToXmlNode(XmlNode _controlNode, eGameControls _gameControl, GSControlInputSet _inputSet)
        {
            int inputsCnt = 0;
            if (_inputSet != null)
            {
                inputsCnt = _inputSet.Inputs.Count;
            }

            int actualAlternativeRelative = 0;
            for (int i = 0; i < inputsCnt; ++i)
            {
                object newInput = _inputSet.Inputs[i];

                if (newInput == null)
                {
                    continue;
                }
                else if (actualAlternativeRelative >= DEFAULT_INPUT_NUM_ALTERNATIVES && _inputSet.CanModify[i])
                {
                    continue;
                }

                actualAlternativeRelative++;
               
                XmlNode setNode = m_document.CreateElement("Set");
                _controlNode.AppendChild(setNode);

                XmlAttribute attribute = m_document.CreateAttribute("name");
                setNode.Attributes.Append(attribute);

                // The set name is the prefix plus the enum member name, for example
                // "UserSettings_SB_KEY_S".
                string strSetName = USER_SETTINGS_PREFIX + newInput.ToString();
                // A negative trigger on an axis marks the opposite direction. For example,
                // LEFT_THUMB_X with trigger -0.5 becomes
                // "UserSettings_-ANALOGCONTROL_LEFT_THUMB_X", so it does not collide with the
                // positive direction.
                if (newInput.GetType() == typeof(eAnalogControl) && _inputSet.Triggers[i] < 0)
                {
                    strSetName = USER_SETTINGS_PREFIX + "-" + newInput.ToString();
                }

                setNode.Attributes["name"].Value = strSetName;


                // Element sets are shared by name. When two controls use the same input, the
                // trigger stored is the one from whichever was saved first.
                GSElementSet elementSet = FindElementSetWithName(strSetName);
                if (elementSet == null)
                {
                    elementSet = CreateElementSet(strSetName, newInput, _inputSet.Triggers[i]);
                    m_elementSet.Add(elementSet);
                }


                attribute = m_document.CreateAttribute("read_only");
                setNode.Attributes.Append(attribute);

                bool bReadOnly = !_inputSet.CanModify[i];
                // bool.ToString gives "True" or "False", which bool.TryParse reads back on load.
                setNode.Attributes["read_only"].Value = bReadOnly.ToString();
            }
        }

        /// <summary>
        /// Linear search that returns the first set whose Name matches exactly, or null when none
        /// does.
        /// </summary>
        private GSElementSet FindElementSetWithName(string _name)
        {
            foreach (GSElementSet elementSet in m_elementSet)
            {
                if (elementSet.Name == _name)
                {
                    return elementSet;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a set with one active element. ElementType follows the runtime type of the boxed
        /// input; an input of any other type leaves ElementType at the SBElement default.
        /// </summary>
        private GSElementSet CreateElementSet(string _name, object _input, float _fTrigger)
        {
            GSElementSet elementSet = new GSElementSet();
            elementSet.Name = _name;

            GSElementSet.SBElement element = new GSElementSet.SBElement();
            element.Active = true;

            Type inputType = _input.GetType();
            if (inputType == typeof(eButton))
            {
                element.ElementType = GSElementSet.ElementType.button;
            }
            if (inputType == typeof(eSBInput))
            {
                element.ElementType = GSElementSet.ElementType.key;
            }
            if (inputType == typeof(eAnalogControl))
            {
                element.ElementType = GSElementSet.ElementType.analog;
            }
            element.Button = GSInputConverter.GetInputString(_input);
            element.Trigger = _fTrigger;

            elementSet.Elements.Add(element);

            return elementSet;
        }

        /// <summary>
        /// Writes a standalone file containing only the Controller section, taken from the native
        /// layer's current mapping and not from this class's dictionaries. Exceptions from Save are
        /// not caught here.
        /// </summary>
        public static void SaveControllerMapping(string _filename)
        {
            XmlDocument doc = new XmlDocument();
            
            XmlNode inputNodes = doc.CreateElement("Inputs");
            doc.AppendChild(inputNodes);

            SaveControllerMapping(inputNodes);

            doc.Save(_filename);
        }

        /// <summary>
        /// Writes 16 Button nodes (every eButton except the three mouse entries and BUTTON_END) and
        /// 4 Axis nodes for the thumbstick X and Y axes. All indices are read from the native
        /// layer.
        /// </summary>
        private static void SaveControllerMapping(XmlNode _parentNode)
        {
            XmlNode controllerNode = _parentNode.OwnerDocument.CreateElement("Controller");
            _parentNode.AppendChild(controllerNode);

            Array allButtonsArray = Enum.GetValues(typeof(eButton));
            foreach (eButton eInput in allButtonsArray)
            {
                switch (eInput)
                {
                    case eButton.BUTTON_LMB:
                    case eButton.BUTTON_RMB:
                    case eButton.BUTTON_WHEEL:
                    case eButton.BUTTON_END:
                        continue;
                    default:
                        break;
                }

                XmlNode buttonNode = _parentNode.OwnerDocument.CreateElement("Button");
                controllerNode.AppendChild(buttonNode);

                XmlAttribute attribute = _parentNode.OwnerDocument.CreateAttribute("name");
                attribute.Value = GSInputConverter.GetInputString(eInput);
                buttonNode.Attributes.Append(attribute);

                attribute = _parentNode.OwnerDocument.CreateAttribute("button_index");
                int nButton = GetMappedButtonIndex((int)eInput);
                // Applies the same trigger and DPad overrides as SetControllerMapping, so a saved
                // file matches what loading would produce.
                switch (eInput)
                {
                    case eButton.BUTTON_LEFT_TRIGGER:
                    case eButton.BUTTON_RIGHT_TRIGGER:
                        if (IsTriggerAnAxis())
                        {
                            nButton = -1;
                        }
                        break;
                    case eButton.BUTTON_DPAD_UP:
                    case eButton.BUTTON_DPAD_DOWN:
                    case eButton.BUTTON_DPAD_LEFT:
                    case eButton.BUTTON_DPAD_RIGHT:
                        if (IsDPadAPOV())
                        {
                            nButton = -1;
                        }
                        break;
                }
                attribute.Value = nButton.ToString();
                buttonNode.Attributes.Append(attribute);
            }

            Array allAxisArray = Enum.GetValues(typeof(eAnalogControl));
            foreach (eAnalogControl eInput in allAxisArray)
            {
                switch (eInput)
                {
                    case eAnalogControl.ANALOGCONTROL_LEFT_TRIGGER:
                    case eAnalogControl.ANALOGCONTROL_RIGHT_TRIGGER:
                    case eAnalogControl.ANALOGCONTROL_MOUSE_X:
                    case eAnalogControl.ANALOGCONTROL_MOUSE_Y:
                    case eAnalogControl.ANALOGCONTROL_MOUSE_WHEEL:
                    case eAnalogControl.ANALOGCONTROL_ABS_MOUSE_X:
                    case eAnalogControl.ANALOGCONTROL_ABS_MOUSE_Y:
                    case eAnalogControl.ANALOGCONTROL_END:
                        continue;
                    default:
                        break;
                }

                XmlNode axisNode = _parentNode.OwnerDocument.CreateElement("Axis");
                controllerNode.AppendChild(axisNode);

                XmlAttribute attribute = _parentNode.OwnerDocument.CreateAttribute("name");
                attribute.Value = GSInputConverter.GetInputString(eInput);
                axisNode.Attributes.Append(attribute);


                attribute = _parentNode.OwnerDocument.CreateAttribute("axis_index");
                int nAxis = GetMappedAxisIndex((int)eInput);
                attribute.Value = nAxis.ToString();
                axisNode.Attributes.Append(attribute);
            }
        }

        /// <summary>
        /// Starts the native input layer and then GSInputConverter.
        /// </summary>
        public static void Initialize()
        {
            InitDirectInput();
            GSInputConverter.Initialize();
        }

        /// <summary>
        /// Overwrites an existing slot only: the control must already have a set, and index _num
        /// must already exist in both Inputs and Triggers. CanModify is left untouched, and
        /// conflicts with other controls are handled separately by EnsureIsUnique.
        /// </summary>
        public void SetControlValue(eGameControls _control, string _strValue, int _num)
        {
            float fValue;

            object input = GSInputConverter.GetControlInputFromString(_strValue, out fValue);
            m_controlInputSets[_control].Inputs[_num] = input;
            m_controlInputSets[_control].Triggers[_num] = fValue;
        }

        
        /// <summary>
        /// The list is cleared first, so it is empty whenever ButtonPressed reports nothing. A
        /// nonzero byte at index i adds (eButton)i; for example, a nonzero byte at index 0 adds
        /// BUTTON_A.
        /// </summary>
        public static void GetPressedButtons(List<object> _pressedInputs)
        {
            _pressedInputs.Clear();
            
            bool bButtonPressed = ButtonPressed();
            if (bButtonPressed)
            {
                int iMaxCount = (int)eButton.BUTTON_END;
                byte[] aButtonsState = new byte[iMaxCount];
                GetInGameButtonsState(aButtonsState, iMaxCount);
                for (int i = 0; i < iMaxCount; ++i)
                {
                    if (aButtonsState[i] != 0)
                    {
                        _pressedInputs.Add((eButton)i);
                    }
                }
            }
        }

        /// <summary>
        /// Fills two parallel lists, each pressed axis next to its signed value. The absolute-value
        /// test counts both directions: -0.8 at index 2 adds LEFT_THUMB_X with -0.8, while 0.3 is
        /// ignored against the 0.5 threshold.
        /// </summary>
        public static void GetPressedAnalogControls(List<object> _pressedInputs, List<float> _analogValues)
        {
     
            _pressedInputs.Clear();
            _analogValues.Clear();
            bool analogControlPressed = AnalogControlPressed(DEFAULT_ANALOG_TRIGGER_THRESHOLD);
            if (analogControlPressed)
            {
                int iMaxCount = (int)eAnalogControl.ANALOGCONTROL_END;
                float[] aAnalogState = new float[iMaxCount];
                GetInGameAnalogsControlState(aAnalogState, iMaxCount);
                for (int i = 0; i < iMaxCount; ++i)
                {
                    if (Math.Abs(aAnalogState[i]) >= DEFAULT_ANALOG_TRIGGER_THRESHOLD)
                    {
                        _pressedInputs.Add((eAnalogControl)i);
                        _analogValues.Add(aAnalogState[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each control's set with Duplicate() of its default. Controls that have no
        /// default entry keep their current set.
        /// </summary>
        public void ResetToDefault()
        {
            foreach (eGameControls ctrl in m_defaultControls.Keys)
            {
                m_controlInputSets[ctrl] = m_defaultControls[ctrl].Duplicate();
            }
        }

        /// <summary>
        /// Does nothing if the control is unknown or the chosen slot has no input defined.
        /// Otherwise the same input is cleared from every other control and from other slots of
        /// this control. Clearing writes null instead of removing the entry, so later indices stay
        /// aligned with Triggers and CanModify. Only the single index FindInput returns per set is
        /// cleared.
        /// </summary>
        public void EnsureIsUnique(eGameControls _control, int _numAlternative)
        {
            if (!m_controlInputSets.ContainsKey(_control) || !m_controlInputSets[_control].IsInputDefined(_numAlternative))
            {
                return;
            }

            object input = m_controlInputSets[_control].Inputs[_numAlternative];
            // Copying the keys keeps the iteration separate from the set updates made inside the
            // loop.
            List<eGameControls> allKeys = new List<eGameControls>(m_controlInputSets.Keys);
            foreach (eGameControls eCtrl in allKeys)
            {
                GSControlInputSet inputSet = m_controlInputSets[eCtrl];
                if (inputSet != null)
                {
                    int foundAtIndex = inputSet.FindInput(input);
                    bool SkipElement = eCtrl == _control && foundAtIndex == _numAlternative;
                    if (foundAtIndex >= 0 && !SkipElement)
                    {
                        inputSet.Inputs[foundAtIndex] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reverse lookup through the display names. It returns the first name mapped to the
        /// control, or "" if none is.
        /// </summary>
        public string GetControlName(eGameControls _gameControl)
        {
            foreach (string controlName in m_displayControl.Keys)
            {
                if (m_displayControl[controlName]== _gameControl)
                {
                    return controlName;
                }
            }

            return "";
        }

        /// <summary>
        /// Unknown names, including the "" produced for a missing attribute, return None.
        /// </summary>
        public eGameControls GetGameControlFromName(string _controlName)
        {
            if (!m_displayControl.ContainsKey(_controlName))
            {
                return eGameControls.None;
            }

            return m_displayControl[_controlName];
        }

        /// <summary>
        /// Only the input sets are copied. Name, device, element sets, swirl mode and controller
        /// mappings keep the values a new instance gets. The new instance's defaults are cleared
        /// first, so controls absent from the source are absent from the copy too.
        /// </summary>
        public static GSControlsConfig FromConfig(GSControlsConfig _controlsConfig)
        {
            GSControlsConfig retConfig = new GSControlsConfig();
            retConfig.m_controlInputSets.Clear();

            foreach (eGameControls eCtrl in _controlsConfig.m_controlInputSets.Keys)
            {
                retConfig.m_controlInputSets[eCtrl] = _controlsConfig.m_controlInputSets[eCtrl].Duplicate();
            }

            return retConfig;
        }

        /// <summary>
        /// Sends every stored button and axis index to the native layer, including -1 entries. It
        /// has no effect until a Controller node has been read by FromXml or LoadControllerMapping.
        /// </summary>
        public void ApplyControlMapping()
        {
            foreach (eButton eB in m_controllerButtonsMapping.Keys)
            {
                MapButtonToButtonIndex((int)eB, m_controllerButtonsMapping[eB]);
            }

            foreach (eAnalogControl eA in m_controllerAxisMapping.Keys)
            {
                MapAxisToAxisIndex((int)eA, m_controllerAxisMapping[eA]);
            }
        }

        /// <summary>
        /// A missing file returns silently. Parse errors from Load are not caught, unlike in
        /// FromXml. The root's name is not checked, and only the first Controller child is read.
        /// The result is stored but not applied until ApplyControlMapping runs.
        /// </summary>
        public void LoadControllerMapping(string _filename)
        {
            if (!System.IO.File.Exists(_filename))
            {
                return;
            }

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(_filename);

            XmlNode xmlNode = xmldoc.DocumentElement;
            if (xmlNode == null)
            {
                return;
            }

            XmlNode childNode = xmlNode.FirstChild;
            while (childNode != null)
            {
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name == "Controller")
                {
                    SetControllerMapping(childNode);
                    return;
                }

                childNode = childNode.NextSibling;
            }
        }
        

        /// <summary>
        /// Prefix of every element set name that Save generates from the current inputs.
        /// </summary>
        internal static string USER_SETTINGS_PREFIX = "UserSettings_";

        /// <summary>
        /// Sets the slot count for each default input set and limits how many editable alternatives
        /// SetControlInputsToXmlNode writes per control.
        /// </summary>
        internal static int DEFAULT_INPUT_NUM_ALTERNATIVES = 2;

        /// <summary>
        /// Serves both as the gate passed to AnalogControlPressed and as the per-axis cut-off in
        /// GetPressedAnalogControls.
        /// </summary>
        internal static float DEFAULT_ANALOG_TRIGGER_THRESHOLD = 0.5f;

        private static GSControlsConfig s_defaultConfig = null;

        /// <summary>
        /// The current layout. Its keys decide which controls SetFromXmlData loads and
        /// SaveControlsToXmlNodes writes.
        /// </summary>
        private Dictionary<eGameControls, GSControlInputSet> m_controlInputSets = new Dictionary<eGameControls, GSControlInputSet>();
        
        /// <summary>
        /// Built in the constructor. ResetToDefault copies from it, and it is never changed by
        /// loading.
        /// </summary>
        private Dictionary<eGameControls, GSControlInputSet> m_defaultControls = new Dictionary<eGameControls, GSControlInputSet>();
       
        /// <summary>
        /// Maps an XML control name to its game control. It is used in both directions, for reading
        /// and for writing the name attribute.
        /// </summary>
        private Dictionary<string, eGameControls> m_displayControl = new Dictionary<string, eGameControls>();
        
        //xml document mapping
        private Dictionary<eGameControls, XmlNode> m_controlXmlNodes = new Dictionary<eGameControls, XmlNode>();

        /// <summary>
        /// Set by FromXml or by Save. Every node the save helpers create comes from this document.
        /// </summary>
        private XmlDocument m_document = null;

        /// <summary>
        /// Element sets collected on load or generated on save. Set references in Input nodes are
        /// resolved against this list by name.
        /// </summary>
        private List<GSElementSet> m_elementSet = new List<GSElementSet>();

        /// <summary>
        /// Button index per eButton as read from a Controller node; -1 means no index.
        /// </summary>
        private Dictionary<eButton, int> m_controllerButtonsMapping = new Dictionary<eButton, int>();

        /// <summary>
        /// Axis index per eAnalogControl as read from a Controller node; -1 means no index.
        /// </summary>
        private Dictionary<eAnalogControl, int> m_controllerAxisMapping = new Dictionary<eAnalogControl, int>();

        /// <summary>
        /// Written as the Layout name and replaced on load only by a non-empty name attribute.
        /// </summary>
        private string m_name = "Undefined";

        /// <summary>
        /// Replaced on every load that contains a Layout node.
        /// </summary>
        private eInputDevice m_inputDevice = eInputDevice.Both;

        private bool m_SwirldDashOneButtonSupported = false;
    }

}
