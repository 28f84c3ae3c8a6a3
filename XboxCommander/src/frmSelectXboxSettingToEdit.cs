using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MHXboxLib.Setting;

namespace XboxCommander
{
	/// <summary>
	/// Lets the user pick one saved Xbox address, to edit or delete it.
	/// </summary>
	public class frmSelectXboxSettingToEdit : System.Windows.Forms.Form
	{
		/// <summary>
		/// The settings behind the list's rows, in the same order.
		/// </summary>
		private List<XboxFTPSetting> listed = new List<XboxFTPSetting>();
		private int selectedID = -1;
		private string selectedIP = "";
		private System.Windows.Forms.Label lblQuestion;
		private System.Windows.Forms.ListBox lstSettings;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmSelectXboxSettingToEdit()
		{
			InitializeComponent();
		}

		public string Question
		{
			set
			{
				lblQuestion.Text = value;
			}
		}

		/// <summary>
		/// The ID of the chosen setting, valid after the dialog returned OK.
		/// </summary>
		public int SelectedID
		{
			get
			{
				return selectedID;
			}
		}

		/// <summary>
		/// The address of the chosen setting, valid after the dialog returned OK.
		/// </summary>
		public string SelectedIP
		{
			get
			{
				return selectedIP;
			}
		}

		/// <summary>
		/// Lists the settings whose ID is not in busyIDs (those in use by a connection) and shows
		/// the dialog modally.
		/// </summary>
		public DialogResult SelectXboxSetting(List<XboxFTPSetting> settings, int[] busyIDs)
		{
			listed.Clear();
			lstSettings.Items.Clear();
			foreach(XboxFTPSetting setting in settings)
			{
				if(Array.IndexOf(busyIDs, setting.ID) < 0)
				{
					listed.Add(setting);
					lstSettings.Items.Add(setting.IP);
				}
			}
			btnOK.Enabled = false;

			return this.ShowDialog();
		}

		private void lstSettings_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = lstSettings.SelectedIndex >= 0;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Enter reaches this handler through AcceptButton; only a selected row is accepted.
			if(lstSettings.SelectedIndex < 0)
			{
				return;
			}
			XboxFTPSetting setting = listed[lstSettings.SelectedIndex];
			selectedID = setting.ID;
			selectedIP = setting.IP;
			this.DialogResult = DialogResult.OK;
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
			this.lblQuestion = new System.Windows.Forms.Label();
			this.lstSettings = new System.Windows.Forms.ListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblQuestion
			// 
			this.lblQuestion.Location = new System.Drawing.Point(12, 9);
			this.lblQuestion.Name = "lblQuestion";
			this.lblQuestion.Size = new System.Drawing.Size(240, 20);
			this.lblQuestion.TabIndex = 0;
			this.lblQuestion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lstSettings
			// 
			this.lstSettings.IntegralHeight = false;
			this.lstSettings.Location = new System.Drawing.Point(12, 32);
			this.lstSettings.Name = "lstSettings";
			this.lstSettings.Size = new System.Drawing.Size(240, 120);
			this.lstSettings.TabIndex = 1;
			this.lstSettings.SelectedIndexChanged += new System.EventHandler(this.lstSettings_SelectedIndexChanged);
			// 
			// btnOK
			// 
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(96, 164);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(177, 164);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// frmSelectXboxSettingToEdit
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(264, 199);
			this.Controls.Add(this.lblQuestion);
			this.Controls.Add(this.lstSettings);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSelectXboxSettingToEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Xbox";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
