/*
 * Makes the user choose between DX9 and DX11 and stays open until a choice exists. The constructor
 * starts SelectedDirectX from the caller's current value, and on machines where IsWinXP reports
 * nonzero it forces DX9 and disables the DX11 button. Each button click stores its version and
 * then calls Close. FormClosing cancels any close while the value is still Undetermined, and since
 * ControlBox is false there is no title-bar close either. The caller reads SelectedDirectX once
 * the form has closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BravaFen.ConfigData;

namespace BravaFen.UI
{
	/// <summary>
	/// form shown when the user first runs the game, she can choose which version of DirectX she wants to use.
	/// </summary>
    public class GSDirectXSelectForm : Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonDX11;
        private System.Windows.Forms.Button buttonDX9;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Holds the user's choice; the setter is private, so only the constructor and the two
        /// button handlers change it.
        /// </summary>
        internal BravaFen.ConfigData.GSGraphicsConfig.eDirectX SelectedDirectX { get; private set; }

        /// <summary>
        /// Constructor initializes the dialog and sets buttons according to the machine type.
        /// On Windows XP the DX11 button is disabled.
        /// </summary>
        public GSDirectXSelectForm(BravaFen.ConfigData.GSGraphicsConfig.eDirectX _currentDirectX)
        {
            InitializeComponent();
            this.SelectedDirectX = _currentDirectX;
            // Any nonzero return counts as XP, and DX9 overrides even an Undetermined starting
            // value, so on such machines the form can close without a click.
            if (GSGraphicsConfig.IsWinXP() != 0)
            {
                this.SelectedDirectX = GSGraphicsConfig.eDirectX.DX9;
                this.buttonDX11.Enabled = false;
            }
        }

        /// <summary>
        /// returns true if the user hasn't made a selection on which version of DirectX should
        /// be used.
        /// </summary>
        internal bool IsDirectXUndetermined()
        {
            return this.SelectedDirectX == GSGraphicsConfig.eDirectX.Undetermined;
        }

        private void buttonDX11_Click(object sender, EventArgs e)
        {
            this.SelectedDirectX = GSGraphicsConfig.eDirectX.DX11;
            // Close raises FormClosing after the value is set, so the Undetermined check lets this
            // close through.
            this.Close();
        }

        private void buttonDX9_Click(object sender, EventArgs e)
        {
            this.SelectedDirectX = GSGraphicsConfig.eDirectX.DX9;
            this.Close();
        }

        private void GSDirectXSelectForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Blocks close requests that come from anywhere but the buttons (for example Alt+F4)
            // while no version is chosen.
            if (this.IsDirectXUndetermined())
            {
                // cannot close the form if the user has not selected a version of directx
                e.Cancel = true;
            }
        }

        private void buttonDX11_MouseEnter(object sender, EventArgs e)
        {
            // Each Enter handler swaps in the hover image and the matching Leave handler restores
            // the normal one.
            buttonDX11.Image = global::BravaFen.Properties.Resources.directx_right_mouseover;
        }

        private void buttonDX11_MouseLeave(object sender, EventArgs e)
        {
            buttonDX11.Image = global::BravaFen.Properties.Resources.directx_right;
        }

        private void buttonDX9_MouseEnter(object sender, EventArgs e)
        {
            buttonDX9.Image = global::BravaFen.Properties.Resources.directx_left_mouseover;
        }

        private void buttonDX9_MouseLeave(object sender, EventArgs e)
        {
            buttonDX9.Image = global::BravaFen.Properties.Resources.directx_left;
        }


        #region Windows Form Designer generated code
        
        /// <summary>
        /// Release any resources in use by this dialog.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Manages initialization of dialog's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSDirectXSelectForm));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonDX11 = new System.Windows.Forms.Button();
            this.buttonDX9 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label2.Name = "label2";
            // 
            // buttonDX11
            // 
            resources.ApplyResources(this.buttonDX11, "buttonDX11");
            this.buttonDX11.BackgroundImage = global::BravaFen.Properties.Resources.directx_right;
            this.buttonDX11.FlatAppearance.BorderSize = 0;
            this.buttonDX11.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonDX11.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.buttonDX11.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(135)))), ((int)(((byte)(205)))), ((int)(((byte)(31)))));
            this.buttonDX11.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.buttonDX11.Name = "buttonDX11";
            this.buttonDX11.UseVisualStyleBackColor = true;
            this.buttonDX11.Click += new System.EventHandler(this.buttonDX11_Click);
            this.buttonDX11.MouseEnter += new System.EventHandler(this.buttonDX11_MouseEnter);
            this.buttonDX11.MouseLeave += new System.EventHandler(this.buttonDX11_MouseLeave);
            // 
            // buttonDX9
            // 
            resources.ApplyResources(this.buttonDX9, "buttonDX9");
            this.buttonDX9.BackgroundImage = global::BravaFen.Properties.Resources.directx_left;
            this.buttonDX9.FlatAppearance.BorderSize = 0;
            this.buttonDX9.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonDX9.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.buttonDX9.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(135)))), ((int)(((byte)(205)))), ((int)(((byte)(31)))));
            this.buttonDX9.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.buttonDX9.Name = "buttonDX9";
            this.buttonDX9.UseVisualStyleBackColor = true;
            this.buttonDX9.Click += new System.EventHandler(this.buttonDX9_Click);
            this.buttonDX9.MouseEnter += new System.EventHandler(this.buttonDX9_MouseEnter);
            this.buttonDX9.MouseLeave += new System.EventHandler(this.buttonDX9_MouseLeave);
            // 
            // GSDirectXSelectForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ControlBox = false;
            this.Controls.Add(this.buttonDX11);
            this.Controls.Add(this.buttonDX9);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.ForeColor = System.Drawing.Color.White;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GSDirectXSelectForm";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GSDirectXSelectForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
