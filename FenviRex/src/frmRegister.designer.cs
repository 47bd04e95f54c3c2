using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenviRex
{
    partial class frmRegister : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.LinkLabel lnkHasAccount;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label lblFName;
        private System.Windows.Forms.Label lblLName;
        private System.Windows.Forms.Label lblPwd1;
        private System.Windows.Forms.Label lblPwd2;
        private System.Windows.Forms.Label lblEMail;
        private System.Windows.Forms.TextBox txtFName;
        private System.Windows.Forms.TextBox txtLName;
        private System.Windows.Forms.Label lblUserID;
        private System.Windows.Forms.TextBox txtUserID;
        private System.Windows.Forms.TextBox txtPwd1;
        private System.Windows.Forms.TextBox txtPwd2;
        private System.Windows.Forms.Label lblUserIDCheck;
        private System.Windows.Forms.TextBox txtEMail;
        private System.Windows.Forms.Button cmdRegister;
        private Label label3;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; 
        /// otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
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
            this.lnkHasAccount = new System.Windows.Forms.LinkLabel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.txtFName = new System.Windows.Forms.TextBox();
            this.txtLName = new System.Windows.Forms.TextBox();
            this.txtUserID = new System.Windows.Forms.TextBox();
            this.txtPwd1 = new System.Windows.Forms.TextBox();
            this.txtPwd2 = new System.Windows.Forms.TextBox();
            this.txtEMail = new System.Windows.Forms.TextBox();
            this.cmdRegister = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblFName = new System.Windows.Forms.Label();
            this.lblLName = new System.Windows.Forms.Label();
            this.lblPwd1 = new System.Windows.Forms.Label();
            this.lblPwd2 = new System.Windows.Forms.Label();
            this.lblEMail = new System.Windows.Forms.Label();
            this.lblUserID = new System.Windows.Forms.Label();
            this.lblUserIDCheck = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // lnkHasAccount
            //
            this.lnkHasAccount.AutoSize = true;
            this.lnkHasAccount.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(240)))));
            this.lnkHasAccount.Location = new System.Drawing.Point(117, 236);
            this.lnkHasAccount.Name = "lnkHasAccount";
            this.lnkHasAccount.Size = new System.Drawing.Size(314, 13);
            this.lnkHasAccount.TabIndex = 0;
            this.lnkHasAccount.TabStop = true;
            this.lnkHasAccount.Text = "I\'ve already got a fenviRex Account. Log me in and fetch my key.";
            this.lnkHasAccount.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(240)))));
            this.lnkHasAccount.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkHasAccount_LinkClicked);
            //
            // txtFName
            //
            this.txtFName.Location = new System.Drawing.Point(74, 47);
            this.txtFName.MaxLength = 48;
            this.txtFName.Name = "txtFName";
            this.txtFName.Size = new System.Drawing.Size(120, 21);
            this.txtFName.TabIndex = 1;
            this.toolTip1.SetToolTip(this.txtFName, "Your first (given) name.");
            this.txtFName.TextChanged += new System.EventHandler(this.user_TextChanged);
            //
            // txtLName
            //
            this.txtLName.BackColor = System.Drawing.Color.White;
            this.txtLName.Location = new System.Drawing.Point(276, 47);
            this.txtLName.MaxLength = 48;
            this.txtLName.Name = "txtLName";
            this.txtLName.Size = new System.Drawing.Size(135, 21);
            this.txtLName.TabIndex = 2;
            this.toolTip1.SetToolTip(this.txtLName, "Your last (family) name.");
            this.txtLName.TextChanged += new System.EventHandler(this.user_TextChanged);
            //
            // txtUserID
            //
            this.txtUserID.Location = new System.Drawing.Point(74, 78);
            this.txtUserID.MaxLength = 32;
            this.txtUserID.Name = "txtUserID";
            this.txtUserID.Size = new System.Drawing.Size(120, 21);
            this.txtUserID.TabIndex = 3;
            this.toolTip1.SetToolTip(this.txtUserID, "Select your fenviRex user ID.");
            this.txtUserID.TextChanged += new System.EventHandler(this.txtUserID_TextChanged);
            //
            // txtPwd1
            //
            this.txtPwd1.Location = new System.Drawing.Point(75, 109);
            this.txtPwd1.MaxLength = 32;
            this.txtPwd1.Name = "txtPwd1";
            this.txtPwd1.Size = new System.Drawing.Size(120, 21);
            this.txtPwd1.TabIndex = 4;
            this.toolTip1.SetToolTip(this.txtPwd1, "Select your fenviRex account password.");
            this.txtPwd1.UseSystemPasswordChar = true;
            this.txtPwd1.TextChanged += new System.EventHandler(this.txtPwd_TextChanged);
            //
            // txtPwd2
            //
            this.txtPwd2.Location = new System.Drawing.Point(276, 109);
            this.txtPwd2.MaxLength = 32;
            this.txtPwd2.Name = "txtPwd2";
            this.txtPwd2.Size = new System.Drawing.Size(120, 21);
            this.txtPwd2.TabIndex = 5;
            this.toolTip1.SetToolTip(this.txtPwd2, "Select your fenviRex account password.");
            this.txtPwd2.UseSystemPasswordChar = true;
            this.txtPwd2.TextChanged += new System.EventHandler(this.txtPwd_TextChanged);
            //
            // txtEMail
            //
            this.txtEMail.Location = new System.Drawing.Point(73, 140);
            this.txtEMail.MaxLength = 128;
            this.txtEMail.Name = "txtEMail";
            this.txtEMail.Size = new System.Drawing.Size(220, 21);
            this.txtEMail.TabIndex = 6;
            this.toolTip1.SetToolTip(this.txtEMail, "Your e-mail address. We won\'t spam you!");
            this.txtEMail.TextChanged += new System.EventHandler(this.user_TextChanged);
            //
            // cmdRegister
            //
            this.cmdRegister.Enabled = false;
            this.cmdRegister.Location = new System.Drawing.Point(32, 177);
            this.cmdRegister.Name = "cmdRegister";
            this.cmdRegister.Size = new System.Drawing.Size(379, 21);
            this.cmdRegister.TabIndex = 7;
            this.cmdRegister.Text = "CREATE A FREE fenviRex CLOUD LOGBOOK ACCOUNT";
            this.toolTip1.SetToolTip(this.cmdRegister, "Click to register your free fenviRex cloud logbook account.");
            this.cmdRegister.UseVisualStyleBackColor = true;
            this.cmdRegister.Click += new System.EventHandler(this.cmdRegister_Click);
            //
            // lblMessage
            //
            this.lblMessage.AutoSize = true;
            this.lblMessage.Location = new System.Drawing.Point(11, 7);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(420, 26);
            this.lblMessage.TabIndex = 1;
            this.lblMessage.Text = "Thanks for installing fenviRex! We\'re just a few seconds away from logging your fl" +
                "ights.\r\nTo setup your fenviRex cloud logbook account, we need a few pieces of inform" +
                "ation.";
            //
            // lblFName
            //
            this.lblFName.AutoSize = true;
            this.lblFName.Location = new System.Drawing.Point(8, 50);
            this.lblFName.Name = "lblFName";
            this.lblFName.Size = new System.Drawing.Size(62, 13);
            this.lblFName.TabIndex = 2;
            this.lblFName.Text = "First Name:";
            this.lblFName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // lblLName
            //
            this.lblLName.AutoSize = true;
            this.lblLName.Location = new System.Drawing.Point(212, 50);
            this.lblLName.Name = "lblLName";
            this.lblLName.Size = new System.Drawing.Size(61, 13);
            this.lblLName.TabIndex = 3;
            this.lblLName.Text = "Last Name:";
            this.lblLName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // lblPwd1
            //
            this.lblPwd1.AutoSize = true;
            this.lblPwd1.Location = new System.Drawing.Point(12, 112);
            this.lblPwd1.Name = "lblPwd1";
            this.lblPwd1.Size = new System.Drawing.Size(57, 13);
            this.lblPwd1.TabIndex = 4;
            this.lblPwd1.Text = "Password:";
            this.lblPwd1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // lblPwd2
            //
            this.lblPwd2.AutoSize = true;
            this.lblPwd2.Location = new System.Drawing.Point(222, 112);
            this.lblPwd2.Name = "lblPwd2";
            this.lblPwd2.Size = new System.Drawing.Size(48, 13);
            this.lblPwd2.TabIndex = 5;
            this.lblPwd2.Text = "Confirm:";
            this.lblPwd2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // lblEMail
            //
            this.lblEMail.AutoSize = true;
            this.lblEMail.Location = new System.Drawing.Point(23, 143);
            this.lblEMail.Name = "lblEMail";
            this.lblEMail.Size = new System.Drawing.Size(39, 13);
            this.lblEMail.TabIndex = 6;
            this.lblEMail.Text = "E-Mail:";
            this.lblEMail.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // lblUserID
            //
            this.lblUserID.AutoSize = true;
            this.lblUserID.Location = new System.Drawing.Point(23, 81);
            this.lblUserID.Name = "lblUserID";
            this.lblUserID.Size = new System.Drawing.Size(47, 13);
            this.lblUserID.TabIndex = 8;
            this.lblUserID.Text = "User ID:";
            //
            // lblUserIDCheck
            //
            this.lblUserIDCheck.AutoSize = true;
            this.lblUserIDCheck.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUserIDCheck.Location = new System.Drawing.Point(212, 82);
            this.lblUserIDCheck.Name = "lblUserIDCheck";
            this.lblUserIDCheck.Size = new System.Drawing.Size(116, 13);
            this.lblUserIDCheck.TabIndex = 10;
            this.lblUserIDCheck.Text = "USER ID AVAILABLE";
            this.lblUserIDCheck.Visible = false;
            //
            // label3
            //
            this.label3.BackColor = System.Drawing.Color.Gray;
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(10, 212);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(420, 1);
            this.label3.TabIndex = 11;
            this.label3.Text = " ";
            //
            // frmRegister
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(442, 258);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmdRegister);
            this.Controls.Add(this.txtEMail);
            this.Controls.Add(this.lblUserIDCheck);
            this.Controls.Add(this.txtPwd2);
            this.Controls.Add(this.txtPwd1);
            this.Controls.Add(this.txtUserID);
            this.Controls.Add(this.lblUserID);
            this.Controls.Add(this.txtLName);
            this.Controls.Add(this.txtFName);
            this.Controls.Add(this.lblEMail);
            this.Controls.Add(this.lblPwd2);
            this.Controls.Add(this.lblPwd1);
            this.Controls.Add(this.lblLName);
            this.Controls.Add(this.lblFName);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lnkHasAccount);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRegister";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "fenviRex Registration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmRegister_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmRegister_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
