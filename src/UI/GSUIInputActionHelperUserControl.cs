using System;
using System.Drawing;
using BravaFen.Properties;
using BravaFen.UIController;

namespace BravaFen.UI
{
    /// <summary>
    /// Gamepad help legend for a Steam controller: each command beside the glyph of the origin
    /// its launcher action is bound to.
    /// </summary>
    public class GSUIInputActionHelperUserControl : GSUIGamepadControlHelperUserControl
    {
        private static readonly GSUIInputActions.eInputActionsDigital[] COMMAND_ACTIONS = new GSUIInputActions.eInputActionsDigital[] {
            GSUIInputActions.eInputActionsDigital.launcher_next, GSUIInputActions.eInputActionsDigital.launcher_previous,
            GSUIInputActions.eInputActionsDigital.launcher_nextpage, GSUIInputActions.eInputActionsDigital.launcher_previouspage,
            GSUIInputActions.eInputActionsDigital.launcher_select, GSUIInputActions.eInputActionsDigital.launcher_cancel,
            GSUIInputActions.eInputActionsDigital.launcher_closeandsave, GSUIInputActions.eInputActionsDigital.launcher_closewindow };

        public GSUIInputActionHelperUserControl()
            : base(Array.ConvertAll(COMMAND_ACTIONS, GetOriginImage))
        {
        }

        /// <summary>
        /// The bitmap resource is named after the origin without its "k_E" prefix, such as
        /// ControllerActionOrigin_A; an unbound action (origin None) has none.
        /// </summary>
        private static Image GetOriginImage(GSUIInputActions.eInputActionsDigital _action)
        {
            string originName = GSUIInputActions.Instance.GetController().GetOrigin(_action).ToString();
            return Resources.ResourceManager.GetObject(originName.Substring("k_E".Length), Resources.Culture) as Image;
        }
    }
}
