/*
 * Polls one Steam controller on a Windows Forms timer and turns its digital actions into
 * per-action pressed and released events. GSUIInputActions is a singleton created on first use;
 * its constructor starts Steam, picks the first connected controller, selects the LauncherControls
 * action set and looks up a handle for each eInputActionsDigital member by its name. Each timer
 * tick pumps Steam, checks again which controller is first, and calls
 * InputActionController.Update. Update moves a five-state machine forward for each action and
 * raises that action's JUST_PRESSED or JUST_RELEASED event. Subscribers register handlers per
 * action on the controller returned by GetController.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Steamworks;

namespace BravaFen.UIController
{
    public class GSUIInputActions
    {
        static readonly int kMaxActionsDigital = Enum.GetNames(typeof(eInputActionsDigital)).Length;
        private static GSUIInputActions s_instance = null;

        /// <summary>
        /// Member names are passed to Steam as the digital action names, so they must match the
        /// action names in the controller configuration; renaming a member changes which action it
        /// looks up.
        /// </summary>
        public enum eInputActionsDigital
        {
            launcher_up,
            launcher_down,
            launcher_left,
            launcher_right,
            launcher_select,
            launcher_cancel,
            launcher_previous,
            launcher_next,
            launcher_previouspage,
            launcher_nextpage,
            launcher_closewindow,
            launcher_closeandsave
        }

        /// <summary>
        /// Moved forward once per tick by Update; while polling runs, each JUST_ state lasts
        /// exactly one tick before becoming PRESSED or RELEASED, or flipping to the other JUST_
        /// state.
        /// </summary>
        public enum eInputActionState
        {
            INACTIVE,
            RELEASED,
            JUST_PRESSED,
            PRESSED,
            JUST_RELEASED
        }

        public class InputActionController
        {
            /// <summary>
            /// Zero means no controller, which is exactly what IsConnected tests.
            /// </summary>
            private ControllerHandle_t m_handle;
            public ControllerHandle_t Handle { get { return m_handle; } }
            private ControllerActionSetHandle_t m_actionSetHandle;
            /// <summary>
            /// Scratch buffer shared by GetOriginName and GetOrigin; Steam fills it with origins,
            /// and only the first one is read.
            /// </summary>
            private EControllerActionOrigin[] m_originBuffer = new EControllerActionOrigin[8];
            private Dictionary<eInputActionsDigital, ControllerDigitalActionHandle_t> m_digitalActionHandles;
            private Dictionary<eInputActionsDigital, eInputActionState> m_digitalActionStates;

            /// <summary>
            /// Wraps an event so it can be kept in a dictionary and raised from outside the class;
            /// Raise reads the delegate into a local once, so the null check and the call see the
            /// same handler list.
            /// </summary>
            public class OnActionWrapper
            {
                public event EventHandler OnAction;

                public void Raise(object _sender, EventArgs _args)
                {
                    EventHandler handler = OnAction;
                    if (handler != null)
                    {
                        handler(_sender, _args);
                    }
                }
            }

            private Dictionary<eInputActionsDigital, OnActionWrapper> m_aEventsJustPressed;
            private Dictionary<eInputActionsDigital, OnActionWrapper> m_aEventsJustReleased;

            /// <summary>
            /// Fills every dictionary with one entry per action (state INACTIVE, handle zero, empty
            /// events), so the indexers used elsewhere never miss a key and handlers can be
            /// registered before any Steam handle is known.
            /// </summary>
            public InputActionController(ControllerHandle_t _handle)
            {
                m_handle = _handle;

                m_digitalActionStates = new Dictionary<eInputActionsDigital, eInputActionState>();
                m_digitalActionHandles = new Dictionary<eInputActionsDigital, ControllerDigitalActionHandle_t>();

                m_aEventsJustPressed = new Dictionary<eInputActionsDigital, OnActionWrapper>();
                m_aEventsJustReleased = new Dictionary<eInputActionsDigital, OnActionWrapper>();

                foreach (eInputActionsDigital i_action in Enum.GetValues(typeof(eInputActionsDigital)))
                {
                    m_digitalActionStates.Add(i_action, eInputActionState.INACTIVE);
                    m_digitalActionHandles.Add(i_action, new ControllerDigitalActionHandle_t(0));

                    m_aEventsJustPressed.Add(i_action, new OnActionWrapper());
                    m_aEventsJustReleased.Add(i_action, new OnActionWrapper());
                }
            }

            public void Update()
            {
                // The action set is activated on every tick before any read; with a zero set
                // handle nothing below runs, so no state changes and no event fires.
                SteamController.ActivateActionSet(m_handle, m_actionSetHandle);

                if (m_actionSetHandle.m_ControllerActionSetHandle != 0)
                {
                    foreach (eInputActionsDigital i_action in Enum.GetValues(typeof(eInputActionsDigital)))
                    {
                        // An action whose handle is zero is skipped, so its state stays as it was
                        // (INACTIVE after construction or Reset) and it raises nothing.
                        if (m_digitalActionHandles[i_action].m_ControllerDigitalActionHandle != 0)
                        {
                            ControllerDigitalActionData_t i_data = SteamController.GetDigitalActionData(m_handle, m_digitalActionHandles[i_action]);

                            // An action that Steam reports as inactive counts as not pressed.
                            bool b_current_state = (i_data.bActive == 1 && i_data.bState == 1);

                            // Example over five ticks of an active action that starts INACTIVE:
                            // the first tick, with the button up, gives RELEASED; a press gives
                            // JUST_PRESSED and the pressed event; holding gives PRESSED with no
                            // event; letting go gives JUST_RELEASED and the released event; the
                            // next idle tick gives RELEASED again.
                            if (m_digitalActionStates[i_action] == eInputActionState.RELEASED || m_digitalActionStates[i_action] == eInputActionState.JUST_RELEASED)
                            {
                                // With no press the state stays RELEASED, so the next press gives
                                // JUST_PRESSED on the tick that sees it.
                                m_digitalActionStates[i_action] = b_current_state ? eInputActionState.JUST_PRESSED : eInputActionState.RELEASED;
                            }
                            else if (m_digitalActionStates[i_action] == eInputActionState.PRESSED || m_digitalActionStates[i_action] == eInputActionState.JUST_PRESSED)
                            {
                                m_digitalActionStates[i_action] = b_current_state ? eInputActionState.PRESSED : eInputActionState.JUST_RELEASED;
                            }
                            else if (m_digitalActionStates[i_action] == eInputActionState.INACTIVE)
                            {
                                // Leaving INACTIVE needs the action to be active and up, so a
                                // button already held when polling starts, or after Reset, raises
                                // nothing until it is released and pressed again.
                                if (i_data.bActive == 1 && i_data.bState == 0)
                                {
                                    m_digitalActionStates[i_action] = eInputActionState.RELEASED;
                                }
                            }
                        }

                        // Events follow the state set above in the same tick; because the next
                        // tick always moves a JUST_ state on, each press or release raises its
                        // event once.
                        switch (m_digitalActionStates[i_action])
                        {
                            case eInputActionState.JUST_PRESSED: m_aEventsJustPressed[i_action].Raise(this, new EventArgs()); break;
                            case eInputActionState.JUST_RELEASED: m_aEventsJustReleased[i_action].Raise(this, new EventArgs()); break;
                        }
                    }
                }
            }

            public bool IsAnyButtonPressed()
            {
                foreach (eInputActionsDigital i_action in Enum.GetValues(typeof(eInputActionsDigital)))
                {
                    if (m_digitalActionHandles[i_action].m_ControllerDigitalActionHandle != 0)
                    {
                        // Only PRESSED counts, so a press is reported from its second polled tick
                        // onward and not on its JUST_PRESSED tick.
                        if (m_digitalActionStates[i_action] == eInputActionState.PRESSED)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            public void SetActionSet(string _strName)
            {
                // Stored here and activated at the start of each Update; if Steam returns a zero
                // handle, Update does nothing.
                m_actionSetHandle = SteamController.GetActionSetHandle(_strName);
            }

            public void AddDigitalAction(eInputActionsDigital _id)
            {
                m_digitalActionHandles[_id] = SteamController.GetDigitalActionHandle(Enum.GetName(typeof(eInputActionsDigital), _id));
            }

            public eInputActionState GetDigitalActionState(eInputActionsDigital _id)
            {
                return m_digitalActionStates[_id];
            }

            /// <summary>
            /// Switches to another controller handle and returns every state to INACTIVE; the
            /// action handles, the action set and the registered handlers are kept.
            /// </summary>
            public void Reset(ControllerHandle_t _ulControllerID)
            {
                m_handle = _ulControllerID;

                foreach (eInputActionsDigital digitalAction in Enum.GetValues(typeof(eInputActionsDigital)))
                {
                    m_digitalActionStates[digitalAction] = eInputActionState.INACTIVE;
                }
            }

            /// <summary>
            /// Handlers added here run on the JUST_PRESSED tick; the Released pair below works the
            /// same way for JUST_RELEASED.
            /// </summary>
            public void RegisterEventHandlerPressed(eInputActionsDigital _action, EventHandler _handler)
            {
                m_aEventsJustPressed[_action].OnAction += _handler;
            }

            public void UnregisterEventHandlerPressed(eInputActionsDigital _action, EventHandler _handler)
            {
                m_aEventsJustPressed[_action].OnAction -= _handler;
            }

            public void RegisterEventHandlerReleased(eInputActionsDigital _action, EventHandler _handler)
            {
                m_aEventsJustReleased[_action].OnAction += _handler;
            }

            public void UnregisterEventHandlerReleased(eInputActionsDigital _action, EventHandler _handler)
            {
                m_aEventsJustReleased[_action].OnAction -= _handler;
            }

            public string GetOriginName(eInputActionsDigital _action)
            {
                // Gives the glyph for the first bound origin, or an empty string when the action
                // has no origin in the current action set; GetOrigin below does the same lookup
                // and returns the raw origin or None.
                int i_countOrigins = SteamController.GetDigitalActionOrigins(m_handle, m_actionSetHandle, m_digitalActionHandles[_action], m_originBuffer);
                if (i_countOrigins > 0)
                {
                    return SteamController.GetGlyphForActionOrigin(m_originBuffer[0]);
                }
                return "";
            }

            public EControllerActionOrigin GetOrigin(eInputActionsDigital _action)
            {
                int i_countOrigins = SteamController.GetDigitalActionOrigins(m_handle, m_actionSetHandle, m_digitalActionHandles[_action], m_originBuffer);
                if (i_countOrigins > 0)
                {
                    return m_originBuffer[0];
                }
                return EControllerActionOrigin.k_EControllerActionOrigin_None;
            }

            public bool IsConnected()
            {
                return !(m_handle.m_ControllerHandle == 0);
            }
        }

        #region code

        /// <summary>
        /// Created once in Init with a zero handle and afterwards only Reset, never replaced, so
        /// GetController returns the same object for the whole run.
        /// </summary>
        private InputActionController m_controller;
        /// <summary>
        /// The Windows Forms timer's default 100 ms interval sets the polling rate, and its ticks
        /// run on the UI message loop, so the action events are raised there too.
        /// </summary>
        System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Filled by Steam on each check; only the first slot is used to choose the controller.
        /// </summary>
        private ControllerHandle_t[] m_controllerHandles = new ControllerHandle_t[16];

        protected GSUIInputActions()
        {
            Init();
        }

        /// <summary>
        /// The first read runs the constructor and so Init; later reads return the same instance.
        /// </summary>
        public static GSUIInputActions Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GSUIInputActions();
                }

                return s_instance;
            }
        }

        private void AquireController()
        {
            //first see if any new ones where added
            SteamController.GetConnectedControllers(m_controllerHandles);

            //if controllers changed, change default
            if (m_controller.Handle != m_controllerHandles[0])
            {
                // When the first slot differs from the current handle, the controller switches to
                // it and all of its states restart from INACTIVE.
                m_controller.Reset(m_controllerHandles[0]);
            }
        }

        private void Init()
        {
            // The tick handler is always attached, but the timer starts only if SteamAPI.Init
            // succeeds, so without Steam there is no polling and no event.
            m_timer.Tick += new EventHandler(Timer_OnTick);

            m_controller = new InputActionController(new ControllerHandle_t(0));

            if (SteamAPI.Init())
            {
                m_timer.Start();

                // If SteamAPI starts but the controller API does not, the timer still ticks; the
                // action set handle stays zero, so Update changes nothing.
                if (SteamController.Init())
                {
                    AquireController();

                    m_controller.SetActionSet("LauncherControls");

                    // A member for which Steam returns a zero handle is skipped by Update.
                    foreach (eInputActionsDigital digitalAction in Enum.GetValues(typeof(eInputActionsDigital)))
                    {
                        m_controller.AddDigitalAction(digitalAction);
                    }
                }
            }
        }

        public InputActionController GetController()
        {
            return m_controller;
        }

        private void Timer_OnTick(object _sender, EventArgs _args)
        {
            // Order matters: callbacks and RunFrame refresh Steam's data, then the controller is
            // picked again, and only then is action data read, so Update sees this tick's input
            // for the current controller.
            SteamAPI.RunCallbacks();

            SteamController.RunFrame();

            AquireController();

            m_controller.Update();
        }
        #endregion
    }
}
