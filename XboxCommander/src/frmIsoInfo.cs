/*
 * Dialog that reads a xISO image through XisoInfoClass and shows its file and folder counts,
 * sizes, game name and region. ShowInfo is the only entry point: it sets up the reader, calls
 * getfileiniso, and only when that succeeds and the image is recognised fills the labels and shows
 * itself modally. A failure shows an error box and returns Abort without showing the form.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
	/// <summary>
	/// Shows the figures of a xISO image: its counts, sizes and the game's title and region.
	/// </summary>
	public class frmIsoInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblFilesCaption;
		private System.Windows.Forms.Label lblFiles;
		private System.Windows.Forms.Label lblFoldersCaption;
		private System.Windows.Forms.Label lblFolders;
		private System.Windows.Forms.Label lblTotalFileSizeCaption;
		private System.Windows.Forms.Label lblTotalFileSize;
		private System.Windows.Forms.Label lblImageSizeCaption;
		private System.Windows.Forms.Label lblImageSize;
		private System.Windows.Forms.Label lblGameNameCaption;
		private System.Windows.Forms.Label lblGameName;
		private System.Windows.Forms.Label lblRegionCaption;
		private System.Windows.Forms.Label lblRegion;
		private System.Windows.Forms.Button btnOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmIsoInfo()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Reads isoFile and shows its figures; a file that is not a xISO gets a message box
		/// and no dialog.
		/// </summary>
		public DialogResult ShowInfo(string isoFile)
		{
			XisoInfoClass info = new XisoInfoClass();
			// Both fields are set before getfileiniso, which reads the image named by
			// xisofilename.
			info.xbe = true;
			info.xisofilename = isoFile;
			try
			{
				info.getfileiniso();
			}
			catch(Exception e)
			{
				// This form is not shown yet, so the message belongs to the active window.
				MessageBoxEx.Show(Form.ActiveForm, "The xISO could not be read:\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Abort lets the caller tell that the dialog never appeared.
				return DialogResult.Abort;
			}
			if(!info.IsAXboxIso)
			{
				MessageBoxEx.Show(Form.ActiveForm, "File isn't a Xbox iso or it has been corrupted.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return DialogResult.Abort;
			}

			this.Text = "Iso Info - " + Path.GetFileName(isoFile);
			// N0 groups thousands with no decimals in the current culture, e.g. 12345 shows as
			// 12,345 with English settings.
			lblFiles.Text = info.Nbfiles.ToString("N0");
			lblFolders.Text = info.Nbdir.ToString("N0");
			lblTotalFileSize.Text = info.totfilesize.ToString("N0") + " bytes";
			// isosize holds whole MB, so a small image shows its kilobytes instead.
			lblImageSize.Text = info.isosize > 0 ? info.isosize.ToString("N0") + " MB" : info.isosizekb.ToString("N0") + " KB";
			// A null game name shows as a blank label.
			lblGameName.Text = info.GameName ?? "";
			lblRegion.Text = RegionText(info.GameRegion);
			// Esc also closes with OK, because the cancel button is the OK button.
			return this.ShowDialog();
		}

		/// <summary>
		/// The region is a bit field: 1 North America, 2 Japan, 4 rest of the world.
		/// </summary>
		private static string RegionText(int region)
		{
			// Each set bit appends ", Name" and Substring(2) drops the leading comma and space:
			// for 5 (bits 1 and 4) the text ", North America, Rest of the world" becomes "North
			// America, Rest of the world". A region of 0, or one with only higher bits, gives
			// "Unknown".
			string text = "";
			if((region & 1) != 0)
				text += ", North America";
			if((region & 2) != 0)
				text += ", Japan";
			if((region & 4) != 0)
				text += ", Rest of the world";
			return text.Length > 0 ? text.Substring(2) : "Unknown";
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
			this.lblFilesCaption = new System.Windows.Forms.Label();
			this.lblFiles = new System.Windows.Forms.Label();
			this.lblFoldersCaption = new System.Windows.Forms.Label();
			this.lblFolders = new System.Windows.Forms.Label();
			this.lblTotalFileSizeCaption = new System.Windows.Forms.Label();
			this.lblTotalFileSize = new System.Windows.Forms.Label();
			this.lblImageSizeCaption = new System.Windows.Forms.Label();
			this.lblImageSize = new System.Windows.Forms.Label();
			this.lblGameNameCaption = new System.Windows.Forms.Label();
			this.lblGameName = new System.Windows.Forms.Label();
			this.lblRegionCaption = new System.Windows.Forms.Label();
			this.lblRegion = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lblFilesCaption);
			this.groupBox1.Controls.Add(this.lblFiles);
			this.groupBox1.Controls.Add(this.lblFoldersCaption);
			this.groupBox1.Controls.Add(this.lblFolders);
			this.groupBox1.Controls.Add(this.lblTotalFileSizeCaption);
			this.groupBox1.Controls.Add(this.lblTotalFileSize);
			this.groupBox1.Controls.Add(this.lblImageSizeCaption);
			this.groupBox1.Controls.Add(this.lblImageSize);
			this.groupBox1.Controls.Add(this.lblGameNameCaption);
			this.groupBox1.Controls.Add(this.lblGameName);
			this.groupBox1.Controls.Add(this.lblRegionCaption);
			this.groupBox1.Controls.Add(this.lblRegion);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(440, 172);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// lblFilesCaption
			// 
			this.lblFilesCaption.Location = new System.Drawing.Point(16, 24);
			this.lblFilesCaption.Name = "lblFilesCaption";
			this.lblFilesCaption.Size = new System.Drawing.Size(104, 20);
			this.lblFilesCaption.TabIndex = 0;
			this.lblFilesCaption.Text = "Files:";
			// 
			// lblFiles
			// 
			this.lblFiles.Location = new System.Drawing.Point(128, 24);
			this.lblFiles.Name = "lblFiles";
			this.lblFiles.Size = new System.Drawing.Size(296, 20);
			this.lblFiles.TabIndex = 1;
			// 
			// lblFoldersCaption
			// 
			this.lblFoldersCaption.Location = new System.Drawing.Point(16, 48);
			this.lblFoldersCaption.Name = "lblFoldersCaption";
			this.lblFoldersCaption.Size = new System.Drawing.Size(104, 20);
			this.lblFoldersCaption.TabIndex = 2;
			this.lblFoldersCaption.Text = "Folders:";
			// 
			// lblFolders
			// 
			this.lblFolders.Location = new System.Drawing.Point(128, 48);
			this.lblFolders.Name = "lblFolders";
			this.lblFolders.Size = new System.Drawing.Size(296, 20);
			this.lblFolders.TabIndex = 3;
			// 
			// lblTotalFileSizeCaption
			// 
			this.lblTotalFileSizeCaption.Location = new System.Drawing.Point(16, 72);
			this.lblTotalFileSizeCaption.Name = "lblTotalFileSizeCaption";
			this.lblTotalFileSizeCaption.Size = new System.Drawing.Size(104, 20);
			this.lblTotalFileSizeCaption.TabIndex = 4;
			this.lblTotalFileSizeCaption.Text = "Total file size:";
			// 
			// lblTotalFileSize
			// 
			this.lblTotalFileSize.Location = new System.Drawing.Point(128, 72);
			this.lblTotalFileSize.Name = "lblTotalFileSize";
			this.lblTotalFileSize.Size = new System.Drawing.Size(296, 20);
			this.lblTotalFileSize.TabIndex = 5;
			// 
			// lblImageSizeCaption
			// 
			this.lblImageSizeCaption.Location = new System.Drawing.Point(16, 96);
			this.lblImageSizeCaption.Name = "lblImageSizeCaption";
			this.lblImageSizeCaption.Size = new System.Drawing.Size(104, 20);
			this.lblImageSizeCaption.TabIndex = 6;
			this.lblImageSizeCaption.Text = "Image size:";
			// 
			// lblImageSize
			// 
			this.lblImageSize.Location = new System.Drawing.Point(128, 96);
			this.lblImageSize.Name = "lblImageSize";
			this.lblImageSize.Size = new System.Drawing.Size(296, 20);
			this.lblImageSize.TabIndex = 7;
			// 
			// lblGameNameCaption
			// 
			this.lblGameNameCaption.Location = new System.Drawing.Point(16, 120);
			this.lblGameNameCaption.Name = "lblGameNameCaption";
			this.lblGameNameCaption.Size = new System.Drawing.Size(104, 20);
			this.lblGameNameCaption.TabIndex = 8;
			this.lblGameNameCaption.Text = "Game name:";
			// 
			// lblGameName
			// 
			this.lblGameName.Location = new System.Drawing.Point(128, 120);
			this.lblGameName.Name = "lblGameName";
			this.lblGameName.Size = new System.Drawing.Size(296, 20);
			this.lblGameName.TabIndex = 9;
			// 
			// lblRegionCaption
			// 
			this.lblRegionCaption.Location = new System.Drawing.Point(16, 144);
			this.lblRegionCaption.Name = "lblRegionCaption";
			this.lblRegionCaption.Size = new System.Drawing.Size(104, 20);
			this.lblRegionCaption.TabIndex = 10;
			this.lblRegionCaption.Text = "Region:";
			// 
			// lblRegion
			// 
			this.lblRegion.Location = new System.Drawing.Point(128, 144);
			this.lblRegion.Name = "lblRegion";
			this.lblRegion.Size = new System.Drawing.Size(296, 20);
			this.lblRegion.TabIndex = 11;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(194, 196);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// frmIsoInfo
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(464, 231);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmIsoInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Iso Info";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
