/*
 * Forwards gamepad navigation input to one message receiver, taking it from two sources: the
 * events of GSUIController.Instance and the just-pressed events of the Steam digital actions held
 * by GSUIInputActions. AttachToController wires both sources to the same private handlers, so
 * launcher_up and MoveUpSelection, for example, both end in the receiver's MoveUpSelection. Each
 * handler forwards only while a receiver is set and Enabled is true, so input that arrives while
 * Enabled is off is dropped, not queued. The receiver and the enabled flag are plain fields that
 * the caller can change at any time between events.
 */
using System;
using System.Windows.Forms;
using Steamworks;

namespace BravaFen.UIController
{
    public class GSGamepadUIControlHandler
    {
        [System.Runtime.InteropServices.DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int SetForegroundWindow(IntPtr _handle);

        /// <summary>
        /// Target of every forwarded call; while it is null, each handler drops its event.
        /// </summary>
        private IGSUIControlerMessageReceiver m_messageReceiver = null;
        public IGSUIControlerMessageReceiver MessageReceiver
        {
            get { return m_messageReceiver; }
            set { m_messageReceiver = value; }
        }

        /// <summary>
        /// Starts false, so a new handler forwards nothing until the caller sets Enabled to true.
        /// </summary>
        private bool m_enabled = false;
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// Only stores the receiver; no event is wired until AttachToController runs.
        /// </summary>
        public GSGamepadUIControlHandler(IGSUIControlerMessageReceiver _messageReceiver)
        {
            m_messageReceiver = _messageReceiver;
        }

        //Attach to set events 
        public void AttachToController()
        {
            // Each += adds another subscription and nothing here removes one, so calling
            // AttachToController twice makes every event reach the receiver twice.
            GSUIController.Instance.PreviousControl += new EventHandler(Instance_PreviousControl);
            GSUIController.Instance.NextControl += new EventHandler(Instance_NextControl);
            GSUIController.Instance.PreviousPage += new EventHandler(Instance_PreviousPage);
            GSUIController.Instance.NextPage += new EventHandler(Instance_NextPage);
            GSUIController.Instance.PressedOK += new EventHandler(Instance_PressedOK);
            GSUIController.Instance.PressedCancel += new EventHandler(Instance_PressedCancel);
            GSUIController.Instance.MoveDownSelection += new EventHandler(Instance_MoveDownSelection);
            GSUIController.Instance.MoveUpSelection += new EventHandler(Instance_MoveUpSelection);
            GSUIController.Instance.MoveLeftSelection += new EventHandler(Instance_MoveLeftSelection);
            GSUIController.Instance.MoveRightSelection += new EventHandler(Instance_MoveRightSelection);
            GSUIController.Instance.PressedStart += new EventHandler(Instance_PressedStart);
            GSUIController.Instance.PressedBack += new EventHandler(Instance_PressedBack);

            // Reading GSUIInputActions.Instance creates that singleton on first use, which starts
            // Steam and its polling timer; the returned controller object exists even with no
            // gamepad connected, so registration works before one appears.
            GSUIInputActions.InputActionController i_controller = GSUIInputActions.Instance.GetController();

            // These handlers run on the tick an action becomes JUST_PRESSED, which is once per
            // press, not on every tick while the button is held.
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_up, Instance_MoveUpSelection);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_down, Instance_MoveDownSelection);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_left, Instance_MoveLeftSelection);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_right, Instance_MoveRightSelection);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_select, Instance_PressedOK);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_cancel, Instance_PressedCancel);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_previous, Instance_PreviousControl);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_next, Instance_NextControl);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_previouspage, Instance_PreviousPage);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_nextpage, Instance_NextPage);
            // The two close actions map to Back and Start rather than to handlers with matching
            // names: launcher_closewindow ends in PressedBack and launcher_closeandsave ends in
            // PressedStart.
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_closewindow, Instance_PressedBack);
            i_controller.RegisterEventHandlerPressed(GSUIInputActions.eInputActionsDigital.launcher_closeandsave, Instance_PressedStart);
        }

        private void ActivateWindow()
        {
        }

        private void Instance_PreviousControl(object sender, EventArgs e)
        {
            // Every handler below follows this pattern: the same guard, then ActivateWindow, then
            // the receiver method with the same name as the event.
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.PreviousControl();
            }
        }

        private void Instance_NextControl(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.NextControl();
            }
        }

        private void Instance_PreviousPage(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.PreviousPage();
            }
        }

        private void Instance_NextPage(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.NextPage();
            }
        }

        private void Instance_PressedOK(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.PressedOK();
            }
        }

        private void Instance_PressedCancel(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.PressedCancel();
            }
        }

        private void Instance_MoveDownSelection(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.MoveDownSelection();
            }
        }

        private void Instance_MoveUpSelection(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.MoveUpSelection();
            }
        }

        private void Instance_MoveLeftSelection(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.MoveLeftSelection();
            }
        }

        private void Instance_MoveRightSelection(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.MoveRightSelection();
            }
        }

        /// <summary>
        /// Reached both from GSUIController.PressedStart and from the launcher_closeandsave action.
        /// </summary>
        private void Instance_PressedStart(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.PressedStart();
            }
        }

        /// <summary>
        /// Reached both from GSUIController.PressedBack and from the launcher_closewindow action.
        /// </summary>
        private void Instance_PressedBack(object sender, EventArgs e)
        {
            if (m_messageReceiver != null && m_enabled)
            {
                ActivateWindow();
                m_messageReceiver.PressedBack();
            }
        }
    }
}
