/*
 * Dialog that asks for one line of text: the caller sets Title, QuestionTitle, Question and
 * optionally Input, shows it modally, and reads Input back when the result is OK. Enter and Esc
 * close it through the accept and cancel buttons.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace XboxCommander
{
	/// <summary>
	/// Asks for one line of text, such as the name of a new folder.
	/// </summary>
	public class frmInput : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox grpQuestion;
		private System.Windows.Forms.Label lblQuestion;
		private System.Windows.Forms.TextBox txtInput;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmInput()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Reads and writes the text box directly, so a value set before showing becomes the
		/// starting text, and the typed text stays readable after the dialog closes until the form
		/// is disposed.
		/// </summary>
		public string Input
		{
			get
			{
				// Returned as typed, without trimming.
				return txtInput.Text;
			}
			set
			{
				txtInput.Text = value;
			}
		}

		/// <summary>
		/// The label next to the text box.
		/// </summary>
		public string Question
		{
			set
			{
				lblQuestion.Text = value;
			}
		}

		/// <summary>
		/// The caption of the frame around the question.
		/// </summary>
		public string QuestionTitle
		{
			set
			{
				grpQuestion.Text = value;
			}
		}

		/// <summary>
		/// The window title.
		/// </summary>
		public string Title
		{
			set
			{
				this.Text = value;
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
			this.grpQuestion = new System.Windows.Forms.GroupBox();
			this.lblQuestion = new System.Windows.Forms.Label();
			this.txtInput = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.grpQuestion.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpQuestion
			// 
			this.grpQuestion.Controls.Add(this.lblQuestion);
			this.grpQuestion.Controls.Add(this.txtInput);
			this.grpQuestion.Location = new System.Drawing.Point(12, 12);
			this.grpQuestion.Name = "grpQuestion";
			this.grpQuestion.Size = new System.Drawing.Size(360, 56);
			this.grpQuestion.TabIndex = 0;
			this.grpQuestion.TabStop = false;
			this.grpQuestion.Text = "Name";
			// 
			// lblQuestion
			// 
			this.lblQuestion.Location = new System.Drawing.Point(12, 24);
			this.lblQuestion.Name = "lblQuestion";
			this.lblQuestion.Size = new System.Drawing.Size(72, 20);
			this.lblQuestion.TabIndex = 0;
			this.lblQuestion.Text = "Name:";
			this.lblQuestion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtInput
			// 
			this.txtInput.Location = new System.Drawing.Point(88, 24);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(260, 20);
			this.txtInput.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(216, 80);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(297, 80);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// frmInput
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 115);
			this.Controls.Add(this.grpQuestion);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmInput";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Input";
			this.grpQuestion.ResumeLayout(false);
			this.grpQuestion.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
