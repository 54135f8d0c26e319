/*
 * Shows a fixed-size end screen with one button that opens the developer website. The button's
 * image switches between normal, hover and pressed as the mouse enters, clicks or leaves, and the
 * pressed image stays until the pointer leaves.
 */
using System;
using System.Windows.Forms;
using Steamworks;
using BravaFen.Properties;
using System.Diagnostics;

// *** Configurator code ***

namespace BravaFen.UI
{
    public partial class GSEndGameForm : Form
    {
        public GSEndGameForm()
        {
            InitializeComponent();

            // Overwrites the placeholder title set in InitializeComponent, so it must run after
            // that call.
            this.Text = GSMainForm.DEFAULT_GAME_NAME;
        }

        // Launch a given URL in a browser window.
        private void OpenLink(string link)
        {
            // A null or empty link starts no process.
            if (!String.IsNullOrEmpty(link))
            {
                System.Diagnostics.Process.Start(link);
            }
        }

        private void buttonWebSite_Click(object sender, EventArgs e)
        {
            this.buttonWebSite.Image = Resources.EN_VISIT_WEBSITE_CLIC;
            this.OpenLink(DEVELOPER_WEBSITE);
        }

        private void buttonWebSite_MouseLeave(object sender, EventArgs e)
        {
            this.buttonWebSite.Image = Resources.EN_VISIT_WEBSITE_NORMAL;
        }

        private void buttonWebSite_MouseEnter(object sender, EventArgs e)
        {
            this.buttonWebSite.Image = Resources.EN_VISIT_WEBSITE_MOUSOVER;
        }
    }
}
