using System.Windows.Forms;

// *** Configurator code ***

namespace BravaFen.UI
{
    partial class GSEndGameForm
    {
        private const string DEVELOPER_WEBSITE = "http://www.studio.example/";

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonWebSite = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonWebSite
            // 
            this.buttonWebSite.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonWebSite.Image = global::BravaFen.Properties.Resources.EN_VISIT_WEBSITE_NORMAL;
            this.buttonWebSite.Location = new System.Drawing.Point(190, 469);
            this.buttonWebSite.Name = "buttonWebSite";
            this.buttonWebSite.Size = new System.Drawing.Size(604, 65);
            this.buttonWebSite.TabIndex = 0;
            this.buttonWebSite.UseVisualStyleBackColor = true;
            this.buttonWebSite.MouseLeave += new System.EventHandler(this.buttonWebSite_MouseLeave);
            this.buttonWebSite.Click += new System.EventHandler(this.buttonWebSite_Click);
            this.buttonWebSite.MouseEnter += new System.EventHandler(this.buttonWebSite_MouseEnter);
            // 
            // GSEndGameForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::BravaFen.Properties.Resources.EN_BACKERS_BACKGROUND;
            this.ClientSize = new System.Drawing.Size(799, 534);
            this.Controls.Add(this.buttonWebSite);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "GSEndGameForm";
            this.Text = "GSEndGameForm";
            this.ResumeLayout(false);

        }

        #endregion

	private System.Windows.Forms.Button buttonWebSite;
    }
}
