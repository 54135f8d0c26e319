namespace BravaFen.UI
{
    partial class GSPortraitsConfigUserControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSPortraitsConfigUserControl));
            this.buttonChangeCute = new System.Windows.Forms.Button();
            this.buttonChangeDark = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonChangeCute
            // 
            resources.ApplyResources(this.buttonChangeCute, "buttonChangeCute");
            this.buttonChangeCute.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.buttonChangeCute.Name = "buttonChangeCute";
            this.buttonChangeCute.UseVisualStyleBackColor = true;
            this.buttonChangeCute.Click += new System.EventHandler(this.buttonChangeCute_Click);
            this.buttonChangeCute.MouseEnter += new System.EventHandler(this.buttonPicture_MouseEnter);
            this.buttonChangeCute.MouseLeave += new System.EventHandler(this.buttonPicture_MouseLeave);
            // 
            // buttonChangeDark
            // 
            resources.ApplyResources(this.buttonChangeDark, "buttonChangeDark");
            this.buttonChangeDark.ImageKey = global::BravaFen.Properties.Resources.LinkCrow;
            this.buttonChangeDark.Name = "buttonChangeDark";
            this.buttonChangeDark.UseVisualStyleBackColor = true;
            this.buttonChangeDark.Click += new System.EventHandler(this.buttonChangeDark_Click);
            this.buttonChangeDark.MouseEnter += new System.EventHandler(this.buttonPicture_MouseEnter);
            this.buttonChangeDark.MouseLeave += new System.EventHandler(this.buttonPicture_MouseLeave);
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
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonChangeDark);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.buttonChangeCute);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // GSPortraitsConfigUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::BravaFen.Properties.Resources.Portrait_backg;
            this.Controls.Add(this.groupBox1);
            this.Name = "GSPortraitsConfigUserControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonChangeCute;
        private System.Windows.Forms.Button buttonChangeDark;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
