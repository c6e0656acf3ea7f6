/*
 * Shows a modal error dialog for one document that failed during migration, filled in from a
 * MigrationException. The constructor builds the controls first and then writes the document ID,
 * synopsis, formatted message and extended information into them. The top panel paints its own
 * gradient background. As laid out, only the Abort button is visible, and it is both the accept
 * and the cancel button, so Enter and Escape both close the dialog with DialogResult.Abort.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Belveza.ECM.Migration.Common.Forms
{
	public class FormMigrationError : DevExpress.XtraEditors.XtraForm
	{
		#region constructors

		/// <summary>
		/// InitializeComponent must run before any label or image is set, because the controls do
		/// not exist until it creates them.
		/// </summary>
		public FormMigrationError(int documentID, string lastFileName, MigrationException mex)
		{
			m_migrationException = mex;
			InitializeComponent();

			// This takes the first image from the resource image list, which is keyed "error.ico",
			// so the list must hold at least one image.
			pbError.Image = ilMain.Images[0];
			// The ID is appended to the designer caption, so document 42 gives "Migration error
			// for document 42".
			lblCaption1.Text += documentID.ToString();
			lblSynopsis.Text = mex.Synopsis;
			lblMessage.Text = mex.FormatMessage();
			// The file name comes first, followed by a dashed separator and a blank line, and then
			// the exception's extended information.
			txtExtendedInfo.Text = "FileName := " + lastFileName + "\r\n------------------------------------\r\n\r\n" + mex.ExtendedInformation;
		}

		#endregion
		#region methods

		/// <summary>
		/// The gradient runs from light blue to light cyan across the panel's full client area,
		/// along the forward diagonal.
		/// </summary>
		private void panelTop_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle r = panelTop.ClientRectangle;
			using (LinearGradientBrush lBrush = new LinearGradientBrush(panelTop.ClientRectangle, Color.LightBlue, Color.LightCyan, LinearGradientMode.ForwardDiagonal))
			{
				g.FillRectangle(lBrush, r);
			}
			// The white line is drawn two pixels above the bottom edge, so an 85-pixel-high panel
			// gets its line at y = 83.
			g.DrawLine(Pens.White, 0, r.Height - 2, r.Width, r.Height - 2);
		}

		#endregion
		#region bodies

		#region variables

		private MigrationException m_migrationException;

		#endregion
		#region inherited from Dispose Pattern

		/// <summary>
		/// The components container owns the ImageList created in InitializeComponent, so disposing
		/// it also releases the image list.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
		#region Windows Forms Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMigrationError));
			this.panelLine1 = new System.Windows.Forms.Panel();
			this.pbError = new System.Windows.Forms.PictureBox();
			this.ilMain = new System.Windows.Forms.ImageList(this.components);
			this.panelTop = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.lblCaption1 = new System.Windows.Forms.Label();
			this.cmdContinue = new System.Windows.Forms.Button();
			this.cmdRetry = new System.Windows.Forms.Button();
			this.cmdAbort = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.lblSynopsis = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtExtendedInfo = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.pbError)).BeginInit();
			this.panelTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelLine1
			// 
			this.panelLine1.BackColor = System.Drawing.Color.Black;
			this.panelLine1.Location = new System.Drawing.Point(12, 454);
			this.panelLine1.Name = "panelLine1";
			this.panelLine1.Size = new System.Drawing.Size(408, 1);
			this.panelLine1.TabIndex = 0;
			// 
			// pbError
			// 
			this.pbError.BackColor = System.Drawing.Color.Transparent;
			this.pbError.Location = new System.Drawing.Point(353, 12);
			this.pbError.Name = "pbError";
			this.pbError.Size = new System.Drawing.Size(61, 35);
			this.pbError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbError.TabIndex = 1;
			this.pbError.TabStop = false;
			// 
			// ilMain
			// 
			this.ilMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMain.ImageStream")));
			this.ilMain.TransparentColor = System.Drawing.Color.Transparent;
			this.ilMain.Images.SetKeyName(0, "error.ico");
			// 
			// panelTop
			// 
			this.panelTop.Controls.Add(this.label1);
			this.panelTop.Controls.Add(this.lblCaption1);
			this.panelTop.Controls.Add(this.pbError);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(426, 85);
			this.panelTop.TabIndex = 2;
			this.panelTop.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTop_Paint);
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(12, 44);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(323, 29);
			this.label1.TabIndex = 3;
			this.label1.Text = "An unrecoverable error has occured while migration the document with the id stated" +
				" above.";
			// 
			// lblCaption1
			// 
			this.lblCaption1.AutoSize = true;
			this.lblCaption1.BackColor = System.Drawing.Color.Transparent;
			this.lblCaption1.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCaption1.Location = new System.Drawing.Point(12, 12);
			this.lblCaption1.Name = "lblCaption1";
			this.lblCaption1.Size = new System.Drawing.Size(217, 18);
			this.lblCaption1.TabIndex = 2;
			this.lblCaption1.Text = "Migration error for document ";
			// 
			// cmdContinue
			// 
			this.cmdContinue.DialogResult = System.Windows.Forms.DialogResult.Ignore;
			this.cmdContinue.Location = new System.Drawing.Point(12, 461);
			this.cmdContinue.Name = "cmdContinue";
			this.cmdContinue.Size = new System.Drawing.Size(94, 24);
			this.cmdContinue.TabIndex = 3;
			this.cmdContinue.Text = "&Skip";
			this.cmdContinue.UseVisualStyleBackColor = true;
			this.cmdContinue.Visible = false;
			// 
			// cmdRetry
			// 
			this.cmdRetry.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.cmdRetry.Location = new System.Drawing.Point(112, 461);
			this.cmdRetry.Name = "cmdRetry";
			this.cmdRetry.Size = new System.Drawing.Size(90, 24);
			this.cmdRetry.TabIndex = 4;
			this.cmdRetry.Text = "&Retry";
			this.cmdRetry.UseVisualStyleBackColor = true;
			this.cmdRetry.Visible = false;
			// 
			// cmdAbort
			// 
			this.cmdAbort.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.cmdAbort.Location = new System.Drawing.Point(326, 461);
			this.cmdAbort.Name = "cmdAbort";
			this.cmdAbort.Size = new System.Drawing.Size(94, 24);
			this.cmdAbort.TabIndex = 5;
			this.cmdAbort.Text = "&Abort";
			this.cmdAbort.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 161);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(49, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "Synopsis";
			// 
			// lblSynopsis
			// 
			this.lblSynopsis.BackColor = System.Drawing.SystemColors.ControlLight;
			this.lblSynopsis.Location = new System.Drawing.Point(28, 185);
			this.lblSynopsis.Name = "lblSynopsis";
			this.lblSynopsis.Size = new System.Drawing.Size(390, 33);
			this.lblSynopsis.TabIndex = 7;
			this.lblSynopsis.Text = "Synopsis";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 100);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(49, 13);
			this.label3.TabIndex = 8;
			this.label3.Text = "Message";
			// 
			// lblMessage
			// 
			this.lblMessage.BackColor = System.Drawing.SystemColors.ControlLight;
			this.lblMessage.Location = new System.Drawing.Point(28, 123);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(390, 33);
			this.lblMessage.TabIndex = 9;
			this.lblMessage.Text = "Synopsis";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 229);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(112, 13);
			this.label4.TabIndex = 10;
			this.label4.Text = "Extended Information";
			// 
			// txtExtendedInfo
			// 
			this.txtExtendedInfo.BackColor = System.Drawing.SystemColors.ControlLight;
			this.txtExtendedInfo.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtExtendedInfo.Location = new System.Drawing.Point(31, 245);
			this.txtExtendedInfo.Multiline = true;
			this.txtExtendedInfo.Name = "txtExtendedInfo";
			this.txtExtendedInfo.ReadOnly = true;
			this.txtExtendedInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtExtendedInfo.Size = new System.Drawing.Size(387, 203);
			this.txtExtendedInfo.TabIndex = 11;
			this.txtExtendedInfo.WordWrap = false;
			// 
			// FormMigrationError
			// 
			this.AcceptButton = this.cmdAbort;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdAbort;
			this.ClientSize = new System.Drawing.Size(426, 490);
			this.Controls.Add(this.txtExtendedInfo);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblSynopsis);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cmdAbort);
			this.Controls.Add(this.cmdRetry);
			this.Controls.Add(this.cmdContinue);
			this.Controls.Add(this.panelTop);
			this.Controls.Add(this.panelLine1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormMigrationError";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Migration error occured";
			((System.ComponentModel.ISupportInitialize)(this.pbError)).EndInit();
			this.panelTop.ResumeLayout(false);
			this.panelTop.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#region Controls

		private Panel panelLine1;
		private PictureBox pbError;
		private ImageList ilMain;
		private Panel panelTop;
		private Button cmdContinue;
		private Button cmdRetry;
		private Button cmdAbort;
		private Label lblCaption1;
		private Label label1;
		private Label label2;
		private Label lblSynopsis;
		private Label label3;
		private Label lblMessage;
		private Label label4;
		private TextBox txtExtendedInfo;
		private System.ComponentModel.IContainer components;

		#endregion
		#endregion
	}
}
