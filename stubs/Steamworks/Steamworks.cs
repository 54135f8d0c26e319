// Stand-in for the Steamworks API (the Steam client is a host program that is not present here,
// and no package of this API is served). It answers as a running Steam client with no controller
// connected. Which controllers are connected, which actions are held and which origin each action
// is bound to is plain state in SteamController that a test may set.
using System.Collections.Generic;

namespace Steamworks
{
    public struct ControllerHandle_t
    {
        public ulong m_ControllerHandle;

        public ControllerHandle_t(ulong value) { m_ControllerHandle = value; }

        public static bool operator ==(ControllerHandle_t x, ControllerHandle_t y) { return x.m_ControllerHandle == y.m_ControllerHandle; }
        public static bool operator !=(ControllerHandle_t x, ControllerHandle_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is ControllerHandle_t && this == (ControllerHandle_t)other; }
        public override int GetHashCode() { return m_ControllerHandle.GetHashCode(); }
    }

    public struct ControllerActionSetHandle_t
    {
        public ulong m_ControllerActionSetHandle;

        public ControllerActionSetHandle_t(ulong value) { m_ControllerActionSetHandle = value; }
    }

    public struct ControllerDigitalActionHandle_t
    {
        public ulong m_ControllerDigitalActionHandle;

        public ControllerDigitalActionHandle_t(ulong value) { m_ControllerDigitalActionHandle = value; }
    }

    public struct ControllerDigitalActionData_t
    {
        public byte bState;
        public byte bActive;
    }

    /// <summary>
    /// The origins that have a glyph among the launcher's resources (ControllerActionOrigin_...).
    /// </summary>
    public enum EControllerActionOrigin
    {
        /// <summary>
        /// The members are listed here in name order, so their numeric values differ from the
        /// Steamworks enum and only their names line up with it.
        /// </summary>
        k_EControllerActionOrigin_None, k_EControllerActionOrigin_A, k_EControllerActionOrigin_B,
        k_EControllerActionOrigin_Back, k_EControllerActionOrigin_Gyro_Move, k_EControllerActionOrigin_Gyro_Pitch,
        k_EControllerActionOrigin_Gyro_Roll, k_EControllerActionOrigin_Gyro_Yaw, k_EControllerActionOrigin_LeftBumper,
        k_EControllerActionOrigin_LeftGrip, k_EControllerActionOrigin_LeftPad_Click,
        k_EControllerActionOrigin_LeftPad_DPadEast, k_EControllerActionOrigin_LeftPad_DPadNorth,
        k_EControllerActionOrigin_LeftPad_DPadSouth, k_EControllerActionOrigin_LeftPad_DPadWest,
        k_EControllerActionOrigin_LeftPad_Swipe, k_EControllerActionOrigin_LeftPad_Touch,
        k_EControllerActionOrigin_LeftStick_Click, k_EControllerActionOrigin_LeftStick_DPadEast,
        k_EControllerActionOrigin_LeftStick_DPadNorth, k_EControllerActionOrigin_LeftStick_DPadSouth,
        k_EControllerActionOrigin_LeftStick_DPadWest, k_EControllerActionOrigin_LeftStick_Move,
        k_EControllerActionOrigin_LeftTrigger_Click, k_EControllerActionOrigin_LeftTrigger_Pull,
        k_EControllerActionOrigin_PS4_CenterPad_Click, k_EControllerActionOrigin_PS4_CenterPad_DPadEast,
        k_EControllerActionOrigin_PS4_CenterPad_DPadNorth, k_EControllerActionOrigin_PS4_CenterPad_DPadSouth,
        k_EControllerActionOrigin_PS4_CenterPad_DPadWest, k_EControllerActionOrigin_PS4_CenterPad_Swipe,
        k_EControllerActionOrigin_PS4_CenterPad_Touch, k_EControllerActionOrigin_PS4_Circle,
        k_EControllerActionOrigin_PS4_DPad_East, k_EControllerActionOrigin_PS4_DPad_North,
        k_EControllerActionOrigin_PS4_DPad_South, k_EControllerActionOrigin_PS4_DPad_West,
        k_EControllerActionOrigin_PS4_Gyro_Move, k_EControllerActionOrigin_PS4_Gyro_Pitch,
        k_EControllerActionOrigin_PS4_Gyro_Roll, k_EControllerActionOrigin_PS4_Gyro_Yaw,
        k_EControllerActionOrigin_PS4_LeftBumper, k_EControllerActionOrigin_PS4_LeftPad_Click,
        k_EControllerActionOrigin_PS4_LeftPad_DPadEast, k_EControllerActionOrigin_PS4_LeftPad_DPadNorth,
        k_EControllerActionOrigin_PS4_LeftPad_DPadSouth, k_EControllerActionOrigin_PS4_LeftPad_DPadWest,
        k_EControllerActionOrigin_PS4_LeftPad_Swipe, k_EControllerActionOrigin_PS4_LeftPad_Touch,
        k_EControllerActionOrigin_PS4_LeftStick_Click, k_EControllerActionOrigin_PS4_LeftStick_DPadEast,
        k_EControllerActionOrigin_PS4_LeftStick_DPadNorth, k_EControllerActionOrigin_PS4_LeftStick_DPadSouth,
        k_EControllerActionOrigin_PS4_LeftStick_DPadWest, k_EControllerActionOrigin_PS4_LeftStick_Move,
        k_EControllerActionOrigin_PS4_LeftTrigger_Click, k_EControllerActionOrigin_PS4_LeftTrigger_Pull,
        k_EControllerActionOrigin_PS4_Options, k_EControllerActionOrigin_PS4_RightBumper,
        k_EControllerActionOrigin_PS4_RightPad_Click, k_EControllerActionOrigin_PS4_RightPad_DPadEast,
        k_EControllerActionOrigin_PS4_RightPad_DPadNorth, k_EControllerActionOrigin_PS4_RightPad_DPadSouth,
        k_EControllerActionOrigin_PS4_RightPad_DPadWest, k_EControllerActionOrigin_PS4_RightPad_Swipe,
        k_EControllerActionOrigin_PS4_RightPad_Touch, k_EControllerActionOrigin_PS4_RightStick_Click,
        k_EControllerActionOrigin_PS4_RightStick_DPadEast, k_EControllerActionOrigin_PS4_RightStick_DPadNorth,
        k_EControllerActionOrigin_PS4_RightStick_DPadSouth, k_EControllerActionOrigin_PS4_RightStick_DPadWest,
        k_EControllerActionOrigin_PS4_RightStick_Move, k_EControllerActionOrigin_PS4_RightTrigger_Click,
        k_EControllerActionOrigin_PS4_RightTrigger_Pull, k_EControllerActionOrigin_PS4_Share,
        k_EControllerActionOrigin_PS4_Square, k_EControllerActionOrigin_PS4_Triangle, k_EControllerActionOrigin_PS4_X,
        k_EControllerActionOrigin_RightBumper, k_EControllerActionOrigin_RightGrip,
        k_EControllerActionOrigin_RightPad_Click, k_EControllerActionOrigin_RightPad_DPadEast,
        k_EControllerActionOrigin_RightPad_DPadNorth, k_EControllerActionOrigin_RightPad_DPadSouth,
        k_EControllerActionOrigin_RightPad_DPadWest, k_EControllerActionOrigin_RightPad_Swipe,
        k_EControllerActionOrigin_RightPad_Touch, k_EControllerActionOrigin_RightTrigger_Click,
        k_EControllerActionOrigin_RightTrigger_Pull, k_EControllerActionOrigin_Start, k_EControllerActionOrigin_X,
        k_EControllerActionOrigin_XBox360_A, k_EControllerActionOrigin_XBox360_B,
        k_EControllerActionOrigin_XBox360_Back, k_EControllerActionOrigin_XBox360_DPad_East,
        k_EControllerActionOrigin_XBox360_DPad_North, k_EControllerActionOrigin_XBox360_DPad_South,
        k_EControllerActionOrigin_XBox360_DPad_West, k_EControllerActionOrigin_XBox360_LeftBumper,
        k_EControllerActionOrigin_XBox360_LeftStick_Click, k_EControllerActionOrigin_XBox360_LeftStick_DPadEast,
        k_EControllerActionOrigin_XBox360_LeftStick_DPadNorth, k_EControllerActionOrigin_XBox360_LeftStick_DPadSouth,
        k_EControllerActionOrigin_XBox360_LeftStick_DPadWest, k_EControllerActionOrigin_XBox360_LeftStick_Move,
        k_EControllerActionOrigin_XBox360_LeftTrigger_Click, k_EControllerActionOrigin_XBox360_LeftTrigger_Pull,
        k_EControllerActionOrigin_XBox360_RightBumper, k_EControllerActionOrigin_XBox360_RightStick_Click,
        k_EControllerActionOrigin_XBox360_RightStick_DPadEast, k_EControllerActionOrigin_XBox360_RightStick_DPadNorth,
        k_EControllerActionOrigin_XBox360_RightStick_DPadSouth, k_EControllerActionOrigin_XBox360_RightStick_DPadWest,
        k_EControllerActionOrigin_XBox360_RightStick_Move, k_EControllerActionOrigin_XBox360_RightTrigger_Click,
        k_EControllerActionOrigin_XBox360_RightTrigger_Pull, k_EControllerActionOrigin_XBox360_Start,
        k_EControllerActionOrigin_XBox360_X, k_EControllerActionOrigin_XBox360_Y, k_EControllerActionOrigin_XBoxOne_A,
        k_EControllerActionOrigin_XBoxOne_B, k_EControllerActionOrigin_XBoxOne_DPad_East,
        k_EControllerActionOrigin_XBoxOne_DPad_North, k_EControllerActionOrigin_XBoxOne_DPad_South,
        k_EControllerActionOrigin_XBoxOne_DPad_West, k_EControllerActionOrigin_XBoxOne_LeftBumper,
        k_EControllerActionOrigin_XBoxOne_LeftStick_Click, k_EControllerActionOrigin_XBoxOne_LeftStick_DPadEast,
        k_EControllerActionOrigin_XBoxOne_LeftStick_DPadNorth, k_EControllerActionOrigin_XBoxOne_LeftStick_DPadSouth,
        k_EControllerActionOrigin_XBoxOne_LeftStick_DPadWest, k_EControllerActionOrigin_XBoxOne_LeftStick_Move,
        k_EControllerActionOrigin_XBoxOne_LeftTrigger_Click, k_EControllerActionOrigin_XBoxOne_LeftTrigger_Pull,
        k_EControllerActionOrigin_XBoxOne_Menu, k_EControllerActionOrigin_XBoxOne_RightBumper,
        k_EControllerActionOrigin_XBoxOne_RightStick_Click, k_EControllerActionOrigin_XBoxOne_RightStick_DPadEast,
        k_EControllerActionOrigin_XBoxOne_RightStick_DPadNorth,
        k_EControllerActionOrigin_XBoxOne_RightStick_DPadSouth, k_EControllerActionOrigin_XBoxOne_RightStick_DPadWest,
        k_EControllerActionOrigin_XBoxOne_RightStick_Move, k_EControllerActionOrigin_XBoxOne_RightTrigger_Click,
        k_EControllerActionOrigin_XBoxOne_RightTrigger_Pull, k_EControllerActionOrigin_XBoxOne_View,
        k_EControllerActionOrigin_XBoxOne_X, k_EControllerActionOrigin_XBoxOne_Y, k_EControllerActionOrigin_Y
    }

    public static class SteamAPI
    {
        public static bool Init() { return true; }

        /// <summary>
        /// Does nothing, unlike Steamworks, where it dispatches pending callbacks, so no callback
        /// ever fires in this stub.
        /// </summary>
        public static void RunCallbacks() { }
    }

    public static class SteamController
    {
        /// <summary>Controllers reported as connected, in order.</summary>
        public static readonly List<ControllerHandle_t> ConnectedControllers = new List<ControllerHandle_t>();
        /// <summary>Names of the digital actions held down on the connected controllers.</summary>
        public static readonly HashSet<string> HeldActions = new HashSet<string>();
        /// <summary>The origin each digital action name is bound to.</summary>
        public static readonly Dictionary<string, EControllerActionOrigin> ActionOrigins = new Dictionary<string, EControllerActionOrigin>();

        // Action set and action names get handles 1, 2, ... in the order they are first asked for.
        private static readonly List<string> s_handleNames = new List<string>();

        public static bool Init() { return true; }

        /// <summary>
        /// Does nothing here, while Steam refreshes controller state on each frame. The stub reads
        /// its static lists directly, so a test's change is seen by the very next call.
        /// </summary>
        public static void RunFrame() { }

        public static int GetConnectedControllers(ControllerHandle_t[] handlesOut)
        {
            for (int i = 0; i < handlesOut.Length; i++)
            {
                handlesOut[i] = i < ConnectedControllers.Count ? ConnectedControllers[i] : new ControllerHandle_t(0);
            }
            return System.Math.Min(ConnectedControllers.Count, handlesOut.Length);
        }

        public static ControllerActionSetHandle_t GetActionSetHandle(string pszActionSetName)
        {
            return new ControllerActionSetHandle_t(HandleOf(pszActionSetName));
        }

        /// <summary>
        /// Empty body: unlike Steam, activating a set changes nothing here, and the data and origin
        /// calls below never look at which set is active.
        /// </summary>
        public static void ActivateActionSet(ControllerHandle_t controllerHandle, ControllerActionSetHandle_t actionSetHandle) { }

        public static ControllerDigitalActionHandle_t GetDigitalActionHandle(string pszActionName)
        {
            return new ControllerDigitalActionHandle_t(HandleOf(pszActionName));
        }

        public static ControllerDigitalActionData_t GetDigitalActionData(ControllerHandle_t controllerHandle, ControllerDigitalActionHandle_t digitalActionHandle)
        {
            ControllerDigitalActionData_t data = new ControllerDigitalActionData_t();
            if (ConnectedControllers.Contains(controllerHandle))
            {
                // The stub sets bActive to 1 for every action on a connected controller, whether
                // or not its set was activated. In Steam it reflects whether the action is in an
                // active set. A name missing from HeldActions, or a handle the stub never gave
                // out, reads as released.
                data.bActive = 1;
                data.bState = (byte)(HeldActions.Contains(NameOf(digitalActionHandle.m_ControllerDigitalActionHandle)) ? 1 : 0);
            }
            return data;
        }

        public static int GetDigitalActionOrigins(ControllerHandle_t controllerHandle, ControllerActionSetHandle_t actionSetHandle, ControllerDigitalActionHandle_t digitalActionHandle, EControllerActionOrigin[] originsOut)
        {
            EControllerActionOrigin origin;
            string name = NameOf(digitalActionHandle.m_ControllerDigitalActionHandle);
            if (name == null || !ConnectedControllers.Contains(controllerHandle) || !ActionOrigins.TryGetValue(name, out origin))
            {
                return 0;
            }
            // At most one origin is written and the action set handle is ignored, where Steam can
            // report several origins for one action.
            originsOut[0] = origin;
            return 1;
        }

        public static string GetGlyphForActionOrigin(EControllerActionOrigin eOrigin)
        {
            // Steam returns a path to a glyph image on disk. This stub builds only a file name
            // from the enum name, so k_EControllerActionOrigin_A gives
            // ControllerActionOrigin_A.png.
            return eOrigin.ToString().Substring("k_E".Length) + ".png";
        }

        private static ulong HandleOf(string name)
        {
            if (!s_handleNames.Contains(name))
            {
                s_handleNames.Add(name);
            }
            return (ulong)(s_handleNames.IndexOf(name) + 1);
        }

        private static string NameOf(ulong handle)
        {
            return handle > 0 && handle <= (ulong)s_handleNames.Count ? s_handleNames[(int)handle - 1] : null;
        }
    }
}
