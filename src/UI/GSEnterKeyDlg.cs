/*
 * Prompts for a key string in a fixed dialog. The OK and Cancel buttons carry DialogResult values,
 * so when it is shown with ShowDialog either one closes it and reports which was pressed. The
 * caller then reads UserKey.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BravaFen.UI
{
    public class GSEnterKeyDlg : Form
    {
        private System.Windows.Forms.TextBox textBoxKey;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.IContainer components = null;

        public GSEnterKeyDlg()
        {
            InitializeComponent();
            // Set after InitializeComponent so it replaces any title applied from resources.
            this.Text = GSMainForm.DEFAULT_GAME_NAME;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSEnterKeyDlg));
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxKey
            // 
            resources.ApplyResources(this.textBoxKey, "textBoxKey");
            this.textBoxKey.Name = "textBoxKey";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.label1.Name = "label1";
            // 
            // GSEnterKeyDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textBoxKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "GSEnterKeyDlg";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Returns the raw text as typed, with no trimming, and it may be empty.
        /// </summary>
        public string UserKey
        {
            get { return this.textBoxKey.Text; }
        }

	}
}
