using System;
using System.Windows.Forms;
using BravaFen.Feedback;
using BravaFen.UI;

namespace BravaFen
{
    internal static class Program
    {
        /// <summary>
        /// With no argument the launcher opens; -endgame opens the end screen;
        /// -donate [Default|GOG|GG|Demo_BuyTheGame|CdpPl] the donate screen of that client;
        /// -feedback mails the game data with no window and returns when the send ends.
        /// </summary>
        [STAThread]
        private static void Main(string[] _args)
        {
            Application.EnableVisualStyles();
            if (_args.Length > 0 && _args[0] == "-endgame")
            {
                Application.Run(new GSEndGameForm());
            }
            else if (_args.Length > 0 && _args[0] == "-donate")
            {
                GSDonateForm donateForm = new GSDonateForm();
                if (_args.Length > 1)
                {
                    donateForm.ScreenClient = (GSDonateForm.eScreenClient)Enum.Parse(typeof(GSDonateForm.eScreenClient), _args[1]);
                }
                Application.Run(donateForm);
            }
            else if (_args.Length > 0 && _args[0] == "-feedback")
            {
                SBFeedbackManager.Instance = new SBFeedbackManager();
                SBFeedbackManager.Instance.SubmitFeedback();
            }
            else
            {
                Application.Run(new GSLauncherForm());
            }
        }
    }
}
