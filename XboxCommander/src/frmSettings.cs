/*
 * Options dialog that copies three settings from an MHSettings object into check boxes, shows
 * itself modally, and copies the boxes back only when the result is OK. GetXbe is kept as the text
 * "1" or "0", while the other two are booleans.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MHXboxLib.Setting;

namespace XboxCommander
{
	/// <summary>
	/// Edits the program's options.
	/// </summary>
	public class frmSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkGetXbe;
		private System.Windows.Forms.CheckBox chkUseBoostMode;
		private System.Windows.Forms.CheckBox chkCalculateTotalItemsDelete;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmSettings()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the options of settings modally. OK writes the boxes back into settings; Cancel
		/// leaves it untouched.
		/// </summary>
		public DialogResult Show(MHSettings settings)
		{
			// Only the exact text "1" checks the box; any other value, null included, leaves it
			// unchecked, and OK then writes "0".
			chkGetXbe.Checked = settings.GetXbe == "1";
			chkUseBoostMode.Checked = settings.UseBoostMode;
			chkCalculateTotalItemsDelete.Checked = settings.CalculateTotalItemsDelete;

			// Blocks until the dialog closes; Esc and the close box give Cancel.
			DialogResult result = this.ShowDialog();
			if(result == DialogResult.OK)
			{
				// Written only after OK, so Cancel or closing the window discards every change
				// made in the boxes.
				settings.GetXbe = chkGetXbe.Checked ? "1" : "0";
				settings.UseBoostMode = chkUseBoostMode.Checked;
				settings.CalculateTotalItemsDelete = chkCalculateTotalItemsDelete.Checked;
			}
			return result;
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
			this.chkGetXbe = new System.Windows.Forms.CheckBox();
			this.chkUseBoostMode = new System.Windows.Forms.CheckBox();
			this.chkCalculateTotalItemsDelete = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkGetXbe);
			this.groupBox1.Controls.Add(this.chkUseBoostMode);
			this.groupBox1.Controls.Add(this.chkCalculateTotalItemsDelete);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(320, 104);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options";
			// 
			// chkGetXbe
			// 
			this.chkGetXbe.Location = new System.Drawing.Point(12, 20);
			this.chkGetXbe.Name = "chkGetXbe";
			this.chkGetXbe.Size = new System.Drawing.Size(296, 24);
			this.chkGetXbe.TabIndex = 0;
			this.chkGetXbe.Text = "Get the game name from the XBE";
			// 
			// chkUseBoostMode
			// 
			this.chkUseBoostMode.Location = new System.Drawing.Point(12, 46);
			this.chkUseBoostMode.Name = "chkUseBoostMode";
			this.chkUseBoostMode.Size = new System.Drawing.Size(296, 24);
			this.chkUseBoostMode.TabIndex = 1;
			this.chkUseBoostMode.Text = "Use boost mode when the Xbox supports it";
			// 
			// chkCalculateTotalItemsDelete
			// 
			this.chkCalculateTotalItemsDelete.Location = new System.Drawing.Point(12, 72);
			this.chkCalculateTotalItemsDelete.Name = "chkCalculateTotalItemsDelete";
			this.chkCalculateTotalItemsDelete.Size = new System.Drawing.Size(296, 24);
			this.chkCalculateTotalItemsDelete.TabIndex = 2;
			this.chkCalculateTotalItemsDelete.Text = "Count the items before deleting a folder";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(176, 128);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(257, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// frmSettings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(344, 163);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
