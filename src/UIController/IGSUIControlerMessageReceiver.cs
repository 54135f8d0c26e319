namespace BravaFen.UIController
{
    using System;
    using System.Windows.Forms;


    /// <summary>
    /// Receiver of the messages sent by the UI controller.
    /// </summary>
    public interface IGSUIControlerMessageReceiver
    {
        /// <summary>
        /// Window handle of form being considered.
        /// </summary>
        IntPtr Handle
        {
            // Getter only. A Windows Forms control already exposes a public IntPtr Handle, so a
            // form satisfies this member without extra code.
            get;
        }
        /// <summary>
        /// Select the next available game controls.
        /// </summary>
        void NextControl();

        /// <summary>
        /// Select the previous available game control.
        /// </summary>
        void PreviousControl();

        /// <summary>
        /// Goes in the next page.
        /// </summary>
        void NextPage();

        /// <summary>
        /// Goes in the previous page.
        /// </summary>
        void PreviousPage();

        /// <summary>
        /// Handles the OK button.
        /// </summary>
        void PressedOK();

        /// <summary>
        /// Handles the cancel button.
        /// </summary>
        void PressedCancel();

        /// <summary>
        /// Moves DOWN current selection
        /// </summary>
        void MoveDownSelection();

        /// <summary>
        /// Moves UP current selection
        /// </summary>
        void MoveUpSelection();

        /// <summary>
        /// Moves LEFT current selection.
        /// </summary>
        void MoveLeftSelection();

        /// <summary>
        /// Moves RIGHT current selection.
        /// </summary>
        void MoveRightSelection();

        /// <summary>
        /// Handles the start button.
        /// </summary>
        void PressedStart();

        /// <summary>
        /// Handles the back button.
        /// </summary>
        void PressedBack();
    }

}
