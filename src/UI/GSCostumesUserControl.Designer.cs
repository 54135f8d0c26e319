namespace BravaFen.UI
{
    partial class GSCostumesUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSCostumesUserControl));
            this.comboBoxCostumes = new System.Windows.Forms.ComboBox();
            this.m_pictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxCostumes
            // 
            resources.ApplyResources(this.comboBoxCostumes, "comboBoxCostumes");
            this.comboBoxCostumes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCostumes.FormattingEnabled = true;
            this.comboBoxCostumes.Name = "comboBoxCostumes";
            this.comboBoxCostumes.SelectedIndexChanged += new System.EventHandler(this.comboBoxCostumes_SelectedIndexChanged);
            // 
            // m_pictureBox
            // 
            resources.ApplyResources(this.m_pictureBox, "m_pictureBox");
            this.m_pictureBox.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.m_pictureBox.Name = "m_pictureBox";
            this.m_pictureBox.TabStop = false;
            // 
            // GSCostumesUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pictureBox);
            this.Controls.Add(this.comboBoxCostumes);
            this.Name = "GSCostumesUserControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox comboBoxCostumes;
        private System.Windows.Forms.PictureBox m_pictureBox;
    }
}
