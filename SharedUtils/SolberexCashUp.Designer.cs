using SdlBase;

namespace SharedUtils
{
    partial class SolberexCashUp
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
        
        #region Windows Form Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SolberexCashUp));
            this.AccNoTxtLabel = new System.Windows.Forms.Label();
            this.AccNoLabel = new System.Windows.Forms.Label();
            this.CompanyTxtLabel = new System.Windows.Forms.Label();
            this.CompanyLabel = new System.Windows.Forms.Label();
            this.m_imageList = new System.Windows.Forms.ImageList(this.components);
            this._reportPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _reportPanel1
            // 
            this._reportPanel1.Size = new System.Drawing.Size(727, 362);
            // 
            // _statusStrip
            // 
            this._statusStrip.Size = new System.Drawing.Size(727, 24);
            // 
            // AccNoTxtLabel
            // 
            this.AccNoTxtLabel.AutoSize = true;
            this.AccNoTxtLabel.Location = new System.Drawing.Point(539, 6);
            this.AccNoTxtLabel.Name = "AccNoTxtLabel";
            this.AccNoTxtLabel.Size = new System.Drawing.Size(53, 13);
            this.AccNoTxtLabel.TabIndex = 55;
            this.AccNoTxtLabel.Text = "AccNoTxt";
            // 
            // AccNoLabel
            // 
            this.AccNoLabel.AutoSize = true;
            this.AccNoLabel.Location = new System.Drawing.Point(539, 19);
            this.AccNoLabel.Name = "AccNoLabel";
            this.AccNoLabel.Size = new System.Drawing.Size(52, 13);
            this.AccNoLabel.TabIndex = 54;
            this.AccNoLabel.Text = "AccNoLbl";
            this.AccNoLabel.Visible = false;
            // 
            // CompanyTxtLabel
            // 
            this.CompanyTxtLabel.AutoSize = true;
            this.CompanyTxtLabel.Location = new System.Drawing.Point(539, 32);
            this.CompanyTxtLabel.Name = "CompanyTxtLabel";
            this.CompanyTxtLabel.Size = new System.Drawing.Size(73, 13);
            this.CompanyTxtLabel.TabIndex = 53;
            this.CompanyTxtLabel.Text = "CompanyTxt";
            // 
            // CompanyLabel
            // 
            this.CompanyLabel.AutoSize = true;
            this.CompanyLabel.Location = new System.Drawing.Point(539, 45);
            this.CompanyLabel.Name = "CompanyLabel";
            this.CompanyLabel.Size = new System.Drawing.Size(96, 13);
            this.CompanyLabel.TabIndex = 52;
            this.CompanyLabel.Text = "CompanyNameLbl";
            this.CompanyLabel.Visible = false;
            // 
            // m_imageList
            // 
            this.m_imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_imageList.ImageStream")));
            this.m_imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.m_imageList.Images.SetKeyName(0, "ContextMenu.ico");
            this.m_imageList.Images.SetKeyName(1, "SDLLogo32.ico");
            // 
            // SolberexCashUp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(927, 508);
            this.Controls.Add(this.CompanyTxtLabel);
            this.Controls.Add(this.AccNoTxtLabel);
            this.Controls.Add(this.CompanyLabel);
            this.Controls.Add(this.AccNoLabel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Name = "SolberexCashUp";
            this.Text = "";
            this.Controls.SetChildIndex(this._reportPanel1, 0);
            this.Controls.SetChildIndex(this.AccNoLabel, 0);
            this.Controls.SetChildIndex(this.CompanyLabel, 0);
            this.Controls.SetChildIndex(this.AccNoTxtLabel, 0);
            this.Controls.SetChildIndex(this.CompanyTxtLabel, 0);
            this._reportPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label AccNoTxtLabel;
        private System.Windows.Forms.Label AccNoLabel;
        private System.Windows.Forms.Label CompanyTxtLabel;
        private System.Windows.Forms.Label CompanyLabel;
        private System.Windows.Forms.ImageList m_imageList;
    }
}
