/*
 * Shows a fixed-size dialog with one of several screens, each made of a background image and image
 * buttons that open a web page. The constructor fills m_screenInfo with one GSDonateScreenInfo per
 * eScreenClient value. UpdateContent copies the chosen entry into m_selectedScreen and applies its
 * images. The click and hover handlers then read only m_selectedScreen to swap button images and
 * pick a link. Whenever the selected screen has HasButton2 false, buttonDonate uses the built-in
 * donate images and DONATE_WEBSITE instead of screen data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace BravaFen.UI
{
    public class GSDonateForm : Form
    {
        #region Constants
        private const string            DONATE_WEBSITE = "http://www.studio.example/games/donate.html";

        private const string            GOG_WEBSITE = "http://www.gog.com/en/gamecard/giana_sisters_twisted_dreams/";
        private const string            GG_WEBSITE = "http://www.gamersgate.com/DD-GSTD/giana-sisters-twisted-dreams";
        private const string            STEAM_WEBSITE = "http://steamcommunity.com/sharedfiles/filedetails/?id=92852223";
        private const string            CDP_WEBSITE = "http://cdp.pl/";

        /// <summary>
        /// Keys into m_screenInfo; each value selects which background, button images and links the
        /// form shows.
        /// </summary>
        public enum eScreenClient
        {
            Default,
            GOG,
            GG,
            Demo_BuyTheGame,
            CdpPl,
        }
        #endregion

        #region Members
        private System.ComponentModel.IContainer components = null;

        private Button buttonDonate;
        private Button buttonGOG;

        /// <summary>
        /// Must contain Default, because UpdateContent indexes it directly for any ScreenClient
        /// value without its own entry, such as an integer cast to this enum.
        /// </summary>
        private Dictionary<eScreenClient, GSDonateScreenInfo> m_screenInfo = new Dictionary<eScreenClient,GSDonateScreenInfo>();
        /// <summary>
        /// Starts as GOG, so assigning GOG before the form loads returns early from the setter;
        /// OnLoad still applies it.
        /// </summary>
        private eScreenClient       m_screenClient = eScreenClient.GOG;
        /// <summary>
        /// The one screen every handler reads; UpdateContent reassigns it and nothing else writes
        /// it.
        /// </summary>
        private GSDonateScreenInfo  m_selectedScreen = new GSDonateScreenInfo();
        #endregion

        #region Constructor/Destructor
        public GSDonateForm()
        {
            InitializeComponent();

            this.Text = GSMainForm.DEFAULT_GAME_NAME;

            GSDonateScreenInfo      info = new GSDonateScreenInfo();
            info.HasButton1 = true;
            info.HasButton2 = false;
            info.BackgroundImage = Properties.Resources.EN_DONATE_BACKGROUND;
            info.ButtonMouseNormal = Properties.Resources.ALL_GOG_NORMAL;
            info.ButtonMouseOver = Properties.Resources.ALL_GOG_MOUSEOVER;
            info.ButtonMouseClick = Properties.Resources.ALL_GOG_CLIC;
            info.WebSiteLink = GOG_WEBSITE;
            // Default and GOG map to the same instance, so any later change to that object's
            // fields shows under both keys.
            m_screenInfo.Add(eScreenClient.Default, info);
            m_screenInfo.Add(eScreenClient.GOG, info);

            info = new GSDonateScreenInfo();
            info.HasButton1 = true;
            info.HasButton2 = false;
            info.BackgroundImage = Properties.Resources.EN_GG_DONATE_BACKGROUND;
            info.ButtonMouseNormal = Properties.Resources.ALL_GG_NORMAL;
            info.ButtonMouseOver = Properties.Resources.ALL_GG_MOUSEOVER;
            info.ButtonMouseClick = Properties.Resources.ALL_GG_CLIC;
            info.WebSiteLink = GG_WEBSITE;
            m_screenInfo.Add(eScreenClient.GG, info);

            info = new GSDonateScreenInfo();
            // Only this screen sets HasButton2. Here buttonDonate uses the second image set and
            // WebSiteLink2, while buttonGOG uses the first set and WebSiteLink.
            info.HasButton1 = true;
            info.HasButton2 = true;
            info.BackgroundImage = Properties.Resources.EN_Endscreen_Demo_Shop;
            info.ButtonMouseNormal2 = Properties.Resources.ALL_BUY_GOG_NORMAL;
            info.ButtonMouseOver2 = Properties.Resources.ALL_BUY_GOG_MOUSEOVER;
            info.ButtonMouseClick2 = Properties.Resources.ALL_BUY_GOG_CLIC;
            info.WebSiteLink2 = GOG_WEBSITE;
            info.ButtonMouseNormal = Properties.Resources.ALL_BUY_STEAM_NORMAL;
            info.ButtonMouseOver = Properties.Resources.ALL_BUY_STEAM_MOUSEOVER;
            info.ButtonMouseClick = Properties.Resources.ALL_BUY_STEAM_CLIC;
            info.WebSiteLink = STEAM_WEBSITE;
            m_screenInfo.Add(eScreenClient.Demo_BuyTheGame, info);

            info = new GSDonateScreenInfo();
            info.HasButton1 = true;
            info.HasButton2 = false;
            info.BackgroundImage = Properties.Resources.EN_CDP_DONATE_BACKGROUND;
            info.ButtonMouseNormal = Properties.Resources.ALL_CDP_NORMAL;
            info.ButtonMouseOver = Properties.Resources.ALL_CDP_MOUSEOVER;
            info.ButtonMouseClick = Properties.Resources.ALL_CDP_CLIC;
            info.WebSiteLink = CDP_WEBSITE;
            m_screenInfo.Add(eScreenClient.CdpPl, info);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer
        /// <summary>
        /// Builds the controls of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonDonate = new Button();
            this.buttonGOG = new Button();
            this.SuspendLayout();
            // 
            // buttonDonate
            // 
            this.buttonDonate.FlatStyle = FlatStyle.Flat;
            this.buttonDonate.Image = Properties.Resources.EN_DONATE_NORMAL;
            this.buttonDonate.Location = new Point(461, 456);
            this.buttonDonate.Name = "buttonDonate";
            this.buttonDonate.Size = new Size(328, 65);
            this.buttonDonate.TabIndex = 0;
            this.buttonDonate.UseVisualStyleBackColor = true;
            this.buttonDonate.MouseLeave += new EventHandler(this.buttonDonate_MouseLeave);
            this.buttonDonate.Click += new EventHandler(this.buttonDonate_Click);
            this.buttonDonate.MouseEnter += new EventHandler(this.buttonDonate_MouseEnter);
            // 
            // buttonGOG
            // 
            this.buttonGOG.FlatStyle = FlatStyle.Flat;
            this.buttonGOG.Image = Properties.Resources.ALL_GOG_NORMAL;
            this.buttonGOG.Location = new Point(186, 456);
            this.buttonGOG.Name = "buttonGOG";
            this.buttonGOG.Size = new Size(275, 65);
            this.buttonGOG.TabIndex = 1;
            this.buttonGOG.UseVisualStyleBackColor = true;
            this.buttonGOG.MouseLeave += new EventHandler(this.buttonGOG_MouseLeave);
            this.buttonGOG.Click += new EventHandler(this.buttonGOG_Click);
            this.buttonGOG.MouseEnter += new EventHandler(this.buttonGOG_MouseEnter);
            // 
            // GSDonateForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = Properties.Resources.EN_DONATE_BACKGROUND;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(789, 524);
            this.Controls.Add(this.buttonGOG);
            this.Controls.Add(this.buttonDonate);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "GSDonateForm";
            this.Text = "GSDonateForm";
            this.ResumeLayout(false);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Switches the displayed screen. The setter refreshes at once, since InitializeComponent
        /// has already created both buttons by the time any caller can set it.
        /// </summary>
        public eScreenClient ScreenClient
        {
            get { return m_screenClient; } set
            {
                // An unchanged value skips the redraw, which is why OnLoad must refresh on its
                // own.
                if (m_screenClient == value) return;

                m_screenClient = value;
                UpdateContent();
            }
        }
        #endregion

        #region Methods

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad(e);
            // Covers a form whose ScreenClient was never changed from its initial value, where the
            // setter never ran UpdateContent.
            UpdateContent();
        }
        
        private void OpenLink( string _link )
        {
                // A null or empty link opens nothing; any other string goes straight to
                // Process.Start, so its failures are not caught here.
                if (!String.IsNullOrEmpty(_link))
                {
                    Process.Start(_link);
                }
        }

        private void UpdateContent()
        {
            // Example: an unmapped value such as (eScreenClient)7 misses here and falls back to
            // the Default entry, which shows the same content as GOG.
            if (m_screenInfo.ContainsKey(m_screenClient))
            {
                m_selectedScreen = m_screenInfo[m_screenClient];
            }
            else
            {
                m_selectedScreen = m_screenInfo[eScreenClient.Default];
            }

            // Update background
            buttonGOG.Image = m_selectedScreen.ButtonMouseNormal;

            BackgroundImage = m_selectedScreen.BackgroundImage;
            // Re-set alongside the new image so each background stretches over the 789 by 524
            // client area.
            BackgroundImageLayout = ImageLayout.Stretch;

            // Picks the resting image for buttonDonate. It must match the choice made by the hover
            // and leave handlers, or the button would flicker between sets.
            if (m_selectedScreen.HasButton2)
            {
                buttonDonate.Image = m_selectedScreen.ButtonMouseNormal2;
            }
            else
            {
                buttonDonate.Image = Properties.Resources.EN_DONATE_NORMAL;
            }
        }

        /// <summary>
        /// Handles the Click event of the buttonDonate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonDonate_Click( object sender, EventArgs e )
        {
            // Choosing the link here, and not from WebSiteLink, is what sends the demo screen's
            // second button to WebSiteLink2.
            if (m_selectedScreen.HasButton2)
            {
                // The pressed image stays until MouseLeave restores the resting image.
                buttonDonate.Image = m_selectedScreen.ButtonMouseClick2;
                OpenLink(m_selectedScreen.WebSiteLink2);
            }
            else
            {
                buttonDonate.Image = Properties.Resources.EN_DONATE_CLIC;
                OpenLink(DONATE_WEBSITE);
            }
        }
        
        /// <summary>
        /// Handles the Click event of the buttonGOG control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonGOG_Click(object sender, EventArgs e)
        {
            // No HasButton1 check: the button always opens WebSiteLink of the selected screen.
            buttonGOG.Image = m_selectedScreen.ButtonMouseClick;
            OpenLink(m_selectedScreen.WebSiteLink);
        }
        
        /// <summary>
        /// Handles the MouseEnter event of the buttonDonate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonDonate_MouseEnter(object sender, EventArgs e)
        {
            // Mirrors buttonDonate_Click so the hover image comes from the same set as the click
            // image.
            if (m_selectedScreen.HasButton2)
            {
                buttonDonate.Image = m_selectedScreen.ButtonMouseOver2;
            }
            else
            {
                buttonDonate.Image = Properties.Resources.EN_DONATE_MOUSEOVER;
            }
        }
        
        /// <summary>
        /// Handles the MouseEnter event of the buttonGOG control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonGOG_MouseEnter(object sender, EventArgs e)
        {
            // Shows the hover image from the selected screen's first set.
            buttonGOG.Image = m_selectedScreen.ButtonMouseOver;
        }

        /// <summary>
        /// Handles the MouseLeave event of the buttonDonate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonDonate_MouseLeave(object sender, EventArgs e)
        {
            // Restores the same resting image that UpdateContent chose, undoing any hover or
            // pressed image.
            if (m_selectedScreen.HasButton2)
            {
                buttonDonate.Image = m_selectedScreen.ButtonMouseNormal2;
            }
            else
            {
                buttonDonate.Image = Properties.Resources.EN_DONATE_NORMAL;
            }
        }
        
        /// <summary>
        /// Handles the MouseLeave event of the buttonGOG control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonGOG_MouseLeave(object sender, EventArgs e)
        {
            // Restores the resting image, matching what UpdateContent set.
            buttonGOG.Image = m_selectedScreen.ButtonMouseNormal;
        }
        #endregion
    }
}
