/*
 * Dialog for one Xbox's address, port, user name and password. Each property reads or writes its
 * control directly, so the caller sets them, shows the form modally and reads them back on OK. The
 * port box starts at 21 and accepts 1 through 65535.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace XboxCommander
{
	/// <summary>
	/// Edits the address and login of one Xbox.
	/// </summary>
	public class frmXboxSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblIPAddress;
		private System.Windows.Forms.TextBox txtIPAddress;
		private System.Windows.Forms.Label lblPortNumber;
		private System.Windows.Forms.NumericUpDown nudPortNumber;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmXboxSettings()
		{
			InitializeComponent();
		}

		public string IPAddress
		{
			get
			{
				// Leading and trailing spaces are trimmed on read only; the text box itself keeps
				// them.
				return txtIPAddress.Text.Trim();
			}
			set
			{
				txtIPAddress.Text = value;
			}
		}

		/// <summary>
		/// A value outside 1..65535 is clamped into that range.
		/// </summary>
		public int PortNumber
		{
			get
			{
				return (int)nudPortNumber.Value;
			}
			set
			{
				// Clamping first keeps the NumericUpDown from throwing for a value outside
				// Minimum..Maximum: 0 becomes 1 and 70000 becomes 65535.
				nudPortNumber.Value = Math.Max(nudPortNumber.Minimum, Math.Min(nudPortNumber.Maximum, value));
			}
		}

		public string UserName
		{
			get
			{
				return txtUserName.Text;
			}
			set
			{
				txtUserName.Text = value;
			}
		}

		public string Password
		{
			get
			{
				// PasswordChar masks only what is displayed; the getter returns the plain text.
				return txtPassword.Text;
			}
			set
			{
				txtPassword.Text = value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblIPAddress = new System.Windows.Forms.Label();
			this.txtIPAddress = new System.Windows.Forms.TextBox();
			this.lblPortNumber = new System.Windows.Forms.Label();
			this.nudPortNumber = new System.Windows.Forms.NumericUpDown();
			this.lblUserName = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudPortNumber)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lblIPAddress);
			this.groupBox1.Controls.Add(this.txtIPAddress);
			this.groupBox1.Controls.Add(this.lblPortNumber);
			this.groupBox1.Controls.Add(this.nudPortNumber);
			this.groupBox1.Controls.Add(this.lblUserName);
			this.groupBox1.Controls.Add(this.txtUserName);
			this.groupBox1.Controls.Add(this.lblPassword);
			this.groupBox1.Controls.Add(this.txtPassword);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(296, 140);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Xbox";
			// 
			// lblIPAddress
			// 
			this.lblIPAddress.Location = new System.Drawing.Point(12, 24);
			this.lblIPAddress.Name = "lblIPAddress";
			this.lblIPAddress.Size = new System.Drawing.Size(80, 20);
			this.lblIPAddress.TabIndex = 0;
			this.lblIPAddress.Text = "Address:";
			this.lblIPAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtIPAddress
			// 
			this.txtIPAddress.Location = new System.Drawing.Point(96, 24);
			this.txtIPAddress.Name = "txtIPAddress";
			this.txtIPAddress.Size = new System.Drawing.Size(184, 20);
			this.txtIPAddress.TabIndex = 1;
			// 
			// lblPortNumber
			// 
			this.lblPortNumber.Location = new System.Drawing.Point(12, 52);
			this.lblPortNumber.Name = "lblPortNumber";
			this.lblPortNumber.Size = new System.Drawing.Size(80, 20);
			this.lblPortNumber.TabIndex = 2;
			this.lblPortNumber.Text = "Port:";
			this.lblPortNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nudPortNumber
			// 
			this.nudPortNumber.Location = new System.Drawing.Point(96, 52);
			this.nudPortNumber.Maximum = new decimal(new int[] {65535, 0, 0, 0});
			this.nudPortNumber.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.nudPortNumber.Name = "nudPortNumber";
			this.nudPortNumber.Size = new System.Drawing.Size(80, 20);
			this.nudPortNumber.TabIndex = 3;
			this.nudPortNumber.Value = new decimal(new int[] {21, 0, 0, 0});
			// 
			// lblUserName
			// 
			this.lblUserName.Location = new System.Drawing.Point(12, 80);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(80, 20);
			this.lblUserName.TabIndex = 4;
			this.lblUserName.Text = "User name:";
			this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(96, 80);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(184, 20);
			this.txtUserName.TabIndex = 5;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(12, 108);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(80, 20);
			this.lblPassword.TabIndex = 6;
			this.lblPassword.Text = "Password:";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(96, 108);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(184, 20);
			this.txtPassword.TabIndex = 7;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(152, 164);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(233, 164);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// frmXboxSettings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 199);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmXboxSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Xbox settings";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudPortNumber)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
