/*
 * Polls controller input every 50 ms on a Windows Forms timer and turns it into one-shot UI
 * navigation events. Each UIControl maps to a list of inputs: eButton values, or analog strings
 * built by GSInputConverter from an axis and a direction sign. On every tick the class reads the
 * current buttons and analog values through GSControlsConfig, moves each control through INACTIVE,
 * FIRST_ACTIVE and ACTIVE, and then raises an event only for controls that went from released to
 * held, so a held input fires once. The single instance is created on first access to Instance,
 * and polling starts at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BravaFen.ConfigData;
using BravaFen.UI;

namespace BravaFen.UIController {
    public class GSUIController {
        #region Attributes
        /// <summary>
        /// Created lazily by Instance; because the constructor is protected, outside code reaches
        /// the object only through Instance.
        /// </summary>
        private static GSUIController s_instance = null;

        /// <summary>
        /// A Windows Forms timer, so its ticks, and the events raised from them, run on the thread
        /// that owns the message loop.
        /// </summary>
        private Timer m_timer = new Timer();

        protected enum UIControl {
            NextControl,
            PreviousControl,
            NextPage,
            PreviousPage,
            PressedOK,
            PressedCancel,
            MoveDownSelection,
            MoveUpSelection,
            MoveLeftSelection,
            MoveRightSelection,
            PressedStart,
            PressedBack
        }

        /// <summary>
        /// FIRST_ACTIVE marks the tick on which an input became held. RaiseEvents fires for that
        /// state and then moves it to ACTIVE.
        /// </summary>
        protected enum UIControlState {
            FIRST_ACTIVE,
            ACTIVE,
            INACTIVE
        }

        /// <summary>
        /// Its keys decide which controls are processed: states are initialised, updated and raised
        /// only for the controls listed here.
        /// </summary>
        private Dictionary<UIControl, List<object>> m_controlDefinitions = new Dictionary<UIControl, List<object>>();
        private Dictionary<UIControl, UIControlState> m_controlStates = new Dictionary<UIControl, UIControlState>();
        private Dictionary<UIControl, EventHandler> m_controlEvents = new Dictionary<UIControl, EventHandler>();

        public event EventHandler NextControl;
        public event EventHandler PreviousControl;
        public event EventHandler NextPage;
        public event EventHandler PreviousPage;
        public event EventHandler PressedOK;
        public event EventHandler PressedCancel;
        public event EventHandler MoveDownSelection;
        public event EventHandler MoveUpSelection;
        public event EventHandler MoveLeftSelection;
        public event EventHandler MoveRightSelection;
        public event EventHandler PressedStart;
        public event EventHandler PressedBack;

        /// <summary>
        /// When false, states still update on every tick but no events fire. A press made while
        /// events are disabled is not replayed, because the next update turns FIRST_ACTIVE into
        /// ACTIVE.
        /// </summary>
        private Boolean m_raiseEventsEnabled = true;

        public static GSUIController Instance
        {
            get
            {
                //Check the existence of the instance and create it if not already done
                if (s_instance == null) {
                    s_instance = new GSUIController();
                }
                return s_instance;
            }
        }

        public Boolean RaiseEventsEnabled
        {
            get
            {
                return m_raiseEventsEnabled;
            }
            set
            {
                m_raiseEventsEnabled = value;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Starting the timer here means polling begins as soon as Instance is first read, before
        /// any handler may have subscribed.
        /// </summary>
        protected GSUIController() {
            InitControls();

            //Set Timer & Start
            m_timer.Interval = 50;
            // An interval of 50 ms gives about 20 polls per second, which is the finest timing a
            // press can be seen with.
            m_timer.Tick += new EventHandler(OnTimer_Tick);
            m_timer.Start();
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        public void Start() {
            m_timer.Start();
        }
        public void Stop() {
            m_timer.Stop();
        }

        /// <summary>
        /// Does nothing until GSLauncherForm.Instance exists, because its window handle is needed
        /// for the input update.
        /// </summary>
        private void OnTimer_Tick(object sender, EventArgs e) {
            if (GSLauncherForm.Instance == null) {
                return;
            }

            GSControlsConfig.UpdateInputsState(GSLauncherForm.Instance.Handle);

            List<object> buttonPressed = new List<object>();
            // The lists stay empty when nothing is pressed, so every control then finds no input
            // and goes INACTIVE.
            if (GSControlsConfig.ButtonPressed()) {
                GSControlsConfig.GetPressedButtons(buttonPressed);
            }
            List<object> analogControlPressed = new List<object>();
            List<float> values = new List<float>();
            // analogControlPressed and values are parallel lists: values[i] belongs to
            // analogControlPressed[i]. The threshold is checked again per value in
            // UpdateSingleControlState, where the sign is also tested.
            if (GSControlsConfig.AnalogControlPressed(GSControlsConfig.DEFAULT_ANALOG_TRIGGER_THRESHOLD)) {
                GSControlsConfig.GetPressedAnalogControls(analogControlPressed, values);
            }
            UpdateControlsState(buttonPressed, analogControlPressed, values);

            // Events are raised only after every control's state has been updated for this tick.
            RaiseEvents();
        }

        #region Initializations
        /// <summary>
        /// Definitions must be set up before states, because InitControlStates walks the definition
        /// keys.
        /// </summary>
        private void InitControls() {
            InitControlDefinitions();
            InitControlEvents();
            InitControlStates();
        }

        private void InitControlDefinitions() {
            SetControlDefinition(UIControl.NextControl,
                new object[] {
                GSControlsConfig.eButton.BUTTON_RIGHT_SHOULDER});
            SetControlDefinition(UIControl.PreviousControl,
                new object[] {
                GSControlsConfig.eButton.BUTTON_LEFT_SHOULDER});
            SetControlDefinition(UIControl.NextPage,
                new object[] {
                GSControlsConfig.eButton.BUTTON_RIGHT_TRIGGER});
            SetControlDefinition(UIControl.PreviousPage,
                new object[] {
                GSControlsConfig.eButton.BUTTON_LEFT_TRIGGER});
            SetControlDefinition(UIControl.PressedOK,
                new object[] {
                GSControlsConfig.eButton.BUTTON_A});
            SetControlDefinition(UIControl.PressedCancel,
                new object[] {
                GSControlsConfig.eButton.BUTTON_Y});
            // Down is bound to the D-pad and to the left stick's Y axis with direction -1, so a
            // negative Y value means down here; UpdateSingleControlState recovers the axis and the
            // sign from the string.
            SetControlDefinition(UIControl.MoveDownSelection,
                new object[] {
                GSControlsConfig.eButton.BUTTON_DPAD_DOWN,
                GSInputConverter.GetAnalogInputString(
                        GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_Y, -1f)});
            SetControlDefinition(UIControl.MoveUpSelection,
                new object[] {
                GSControlsConfig.eButton.BUTTON_DPAD_UP,
                GSInputConverter.GetAnalogInputString(
                        GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_Y, 1f)});
            SetControlDefinition(UIControl.MoveLeftSelection,
                new object[] {
                GSControlsConfig.eButton.BUTTON_DPAD_LEFT,
                GSInputConverter.GetAnalogInputString(
                        GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_X, -1f)});
            SetControlDefinition(UIControl.MoveRightSelection,
                new object[] {
                    GSControlsConfig.eButton.BUTTON_DPAD_RIGHT,
                    GSInputConverter.GetAnalogInputString(
                        GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_X, 1f)});
            SetControlDefinition(UIControl.PressedStart,
                new object[] {
                GSControlsConfig.eButton.BUTTON_START});
            SetControlDefinition(UIControl.PressedBack,
                new object[] {
                GSControlsConfig.eButton.BUTTON_BACK});
        }

        /// <summary>
        /// Replaces any earlier list for the same control, so a second call for a key discards the
        /// first mapping.
        /// </summary>
        private void SetControlDefinition(UIControl _uIControl, object[] _buttons) {
            m_controlDefinitions[_uIControl] = new List<object>(_buttons);
        }

        /// <summary>
        /// Starting INACTIVE means an input already held on the first tick still goes to
        /// FIRST_ACTIVE and fires once.
        /// </summary>
        private void InitControlStates() {
            foreach (UIControl uIControl in m_controlDefinitions.Keys) {
                m_controlStates[uIControl] = UIControlState.INACTIVE;
            }
        }

        private void InitControlEvents() {
            m_controlEvents[UIControl.NextControl] = NextControl;
            m_controlEvents[UIControl.PreviousControl] = PreviousControl;
            m_controlEvents[UIControl.NextPage] = NextPage;
            m_controlEvents[UIControl.PreviousPage] = PreviousPage;
            m_controlEvents[UIControl.PressedOK] = PressedOK;
            m_controlEvents[UIControl.PressedCancel] = PressedCancel;
            m_controlEvents[UIControl.MoveDownSelection] = MoveDownSelection;
            m_controlEvents[UIControl.MoveUpSelection] = MoveUpSelection;
            m_controlEvents[UIControl.MoveLeftSelection] = MoveLeftSelection;
            m_controlEvents[UIControl.MoveRightSelection] = MoveRightSelection;
            m_controlEvents[UIControl.PressedStart] = PressedStart;
            m_controlEvents[UIControl.PressedBack] = PressedBack;
        }
        #endregion

        #region State management
        private void UpdateControlsState(List<object> _buttonPressed, List<object> _analogControlPressed, List<float> _values) {
            foreach (UIControl uIControl in m_controlDefinitions.Keys) {
                UpdateSingleControlState(uIControl, _buttonPressed, _analogControlPressed, _values);
            }
        }

        /// <summary>
        /// A control is active when any of its inputs is held. A button counts when it is in the
        /// pressed list. An analog string counts when its axis is pressed and some value for that
        /// axis is above the threshold in size and has the same sign as the string's direction. For
        /// down (direction -1), a Y value of -0.8 gives -0.8 * -1 = 0.8 &gt; 0, which is a match if
        /// 0.8 exceeds the threshold, while +0.8 gives a negative product and matches only up.
        /// </summary>
        private void UpdateSingleControlState(UIControl _uiControl, List<object> _buttonPressed, List<object> _analogControlPressed, List<float> _values) {
            List<object> controlDef = m_controlDefinitions[_uiControl];
            bool active = false;
            foreach (object obj in controlDef) {
                // Contains uses Equals, which for boxed enums compares both type and value, so a
                // match needs the same enum type and value in the pressed list.
                if (_buttonPressed.Contains(obj)) {
                    active = true;
                    break;
                }
                if (obj is string) {
                    string stringInput = obj as string;
                    float direction = 0f;
                    object analogInput = GSInputConverter.GetAnalogInputFromString(stringInput, out direction);
                    if (_analogControlPressed.Contains(analogInput)) {
                        // The whole parallel list is scanned because values[i] belongs to entry i;
                        // the break inside leaves only this for loop.
                        for (int i = 0; i < _analogControlPressed.Count; ++i) {
                            GSControlsConfig.eAnalogControl analogControl = (GSControlsConfig.eAnalogControl)analogInput;
                            GSControlsConfig.eAnalogControl pressedControl = (GSControlsConfig.eAnalogControl)_analogControlPressed[i];
                            if (analogControl == pressedControl) {
                                if (Math.Abs(_values[i]) > GSControlsConfig.DEFAULT_ANALOG_TRIGGER_THRESHOLD && _values[i] * direction > 0f) {
                                    active = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Needed because the inner break leaves only the for loop, not the loop over the
                // definitions.
                if (active) {
                    break;
                }
            }
            // A press moves INACTIVE to FIRST_ACTIVE, holding moves FIRST_ACTIVE or ACTIVE to
            // ACTIVE, and releasing returns any state to INACTIVE. A FIRST_ACTIVE that RaiseEvents
            // did not consume still becomes ACTIVE on the next tick.
            if (active) {
                switch (m_controlStates[_uiControl]) {
                    case UIControlState.INACTIVE:
                        m_controlStates[_uiControl] = UIControlState.FIRST_ACTIVE;
                        break;
                    case UIControlState.FIRST_ACTIVE:
                    case UIControlState.ACTIVE:
                        m_controlStates[_uiControl] = UIControlState.ACTIVE;
                        break;
                }
            } else {
                m_controlStates[_uiControl] = UIControlState.INACTIVE;
            }
        }

        /// <summary>
        /// Fires only for FIRST_ACTIVE, and marks the control ACTIVE before calling the handler, so
        /// the press counts as consumed even if the handler throws. The null checks skip events
        /// that have no subscribers, and the state still advances in that case.
        /// </summary>
        private void RaiseEvents() {
            if (!m_raiseEventsEnabled)
                return;

            foreach (UIControl uiControl in m_controlDefinitions.Keys) {
                if (m_controlStates[uiControl] == UIControlState.FIRST_ACTIVE) {
                    m_controlStates[uiControl] = UIControlState.ACTIVE;
                    EventArgs e = new EventArgs();
                    switch (uiControl) {
                        case UIControl.NextControl:
                            if (NextControl != null)
                                NextControl(this, e);
                            break;
                        case UIControl.PreviousControl:
                            if (PreviousControl != null)
                                PreviousControl(this, e);
                            break;
                        case UIControl.NextPage:
                            if (NextPage != null)
                                NextPage(this, e);
                            break;
                        case UIControl.PreviousPage:
                            if (PreviousPage != null)
                                PreviousPage(this, e);
                            break;
                        case UIControl.PressedOK:
                            if (PressedOK != null)
                                PressedOK(this, e);
                            break;
                        case UIControl.PressedCancel:
                            if (PressedCancel != null)
                                PressedCancel(this, e);
                            break;
                        case UIControl.MoveDownSelection:
                            if (MoveDownSelection != null)
                                MoveDownSelection(this, e);
                            break;
                        case UIControl.MoveUpSelection:
                            if (MoveUpSelection != null)
                                MoveUpSelection(this, e);
                            break;
                        case UIControl.MoveLeftSelection:
                            if (MoveLeftSelection != null)
                                MoveLeftSelection(this, e);
                            break;
                        case UIControl.MoveRightSelection:
                            if (MoveRightSelection != null)
                                MoveRightSelection(this, e);
                            break;
                        case UIControl.PressedStart:
                            if (PressedStart != null) {
                                PressedStart(this, e);
                            }
                            break;
                        case UIControl.PressedBack:
                            if (PressedBack != null) {
                                PressedBack(this, e);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
