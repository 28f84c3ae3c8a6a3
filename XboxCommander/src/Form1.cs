/*
 * Main window of a two-pane file manager in which each pane browses either the local disks or an
 * Xbox reached over FTP through an MHXbox connection, and entries move between the panes by
 * upload, download, xISO creation and xISO extraction. Each pane is a ListView whose items carry a
 * full local or remote path in Tag and whose ImageIndex encodes the kind of entry: 0 to 14 are the
 * default images (drives, My Documents, folders, and '..' at 14), and anything above 14 is a
 * per-file icon. Whether a pane is local or remote is worked out on every call from its
 * connection's FTPConnection, and both toolbars are recomputed from the state of both panes after
 * each click, double-click, connect or disconnect. Right-click and toolbar handlers fill shared
 * destination fields first, and CreateIso, ExtractIso and ExtractIsoToXbox read those fields
 * afterwards. Options and saved Xbox connections are loaded in Form1_Load and written in
 * Form1_FormClosing.
 */
namespace XboxCommander
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.IO;
	using System.Xml.Serialization;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using MHFtp;
    using MHXboxLib;
    using XboxCommander.Classes;
    using MHXboxLib.Setting;
    using MHFileIconLib;
    using System.Reflection;
    using System.Resources;
    using System.Windows.Forms;

	/// <summary>
	/// Every left field has a right twin, and most handlers exist as a left and a right copy that
	/// differ only in which pane is the source and which is the destination. A change to one copy
	/// usually needs the same change in its mirror.
	/// </summary>
	public class Form1: System.Windows.Forms.Form
	{
        /// <summary>
        /// Container that owns the image lists and the main menu created with it; Dispose releases
        /// them through it.
        /// </summary>
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
        private ToolStrip tlbLeft;
        private ToolStripButton tbtnDisconnect;
        private ToolStripButton tbtnExtract;
        private ToolStripButton tbtnCreate;
        private ToolStripButton tbtnUpload;
        private ListView lvwLeft;
        private Panel panel5;
        private Panel panel3;
        private ToolStripButton tbtnDownload;
        private Panel panel6;
        private Panel panel4;
        private ToolStrip tlbRight;
        private ToolStripButton tbtnRightDisconnect;
        private ToolStripButton tbtnRightExtract;
        private ToolStripButton tbtnRightCreate;
        private ToolStripButton tbtnRightUpload;
        private ToolStripButton tbtnRightDownload;
        private ColumnHeader leftColumnName;
        private ColumnHeader leftColumnSize;
        private ColumnHeader leftColumnDate;
        private ListView lvwRight;
        private ColumnHeader columnRightName;
        private ColumnHeader columnRightSize;
        private ColumnHeader columnRightDate;
        private ImageList imglDefault;
        private ImageList imglRight;
        private TextBox txtLeftPath;
        private TextBox txtRightPath;
        private ImageList imglLeft;
        private ContextMenu cmnuRightXbox;
        private MainMenu mainMenu1;
        /// <summary>
        /// Maps a lower-case extension such as ".txt" to the index of its icon in
        /// fileTypesImageList, so all files of one extension in a listing share one added image.
        /// Every listing rebuild clears it, because the rebuild also clears the image list and any
        /// stored index would then point at the wrong picture.
        /// </summary>
        private Hashtable fileTypes = new Hashtable();
        /// <summary>
        /// The image list whose indices fileTypes holds: that of the pane listed last.
        /// </summary>
        private ImageList fileTypesImageList;

        /// <summary>
        /// Both connection objects exist from construction, so BrowsingLocalLeft and
        /// BrowsingLocalRight can read FTPConnection directly. A pane counts as remote only while
        /// that FTPConnection exists and reports Connected.
        /// </summary>
        MHXbox leftXboxConnection = new MHXbox();
        MHXbox rightXboxConnection = new MHXbox();

        /// <summary>
        /// ID of the saved XboxFTPSetting each pane is connected with, or -1 while the pane is
        /// local. The drop-down builders, CanEditOrDeleteSettings and the edit and delete handlers
        /// read these values to keep a setting that is in use from being changed.
        /// </summary>
        private int leftSelectedIP = -1;
        private int rightSelectedIP = -1;
        private MenuItem menuItem1;
        private MenuItem mnuExit;
        private MenuItem mnuEdit;
        private MenuItem mnuOptions;
        private MenuItem menuItem5;
        private MenuItem mnuCheckUpdate;
        private MenuItem mnuAbout;
        private ContextMenu cmnuLeftXbox;
        private GroupBox groupBox1;
        private Label lblStatusLeft;
        private GroupBox groupBox2;
        private Label lblStatusRight;
        private ToolStripDropDownButton tbtnRightConnect;
        private ToolStripDropDownButton tbtnConnect;

        /// <summary>
        /// Path of the folder most recently entered in each pane. When a listing is rebuilt with
        /// this path, the entry that matches it is selected again, so going up with '..' leaves the
        /// selection on the folder that was just left.
        /// </summary>
        private string lastSelectedPathLeft = "";
        private string lastSelectedPathRight = "";
        /// <summary>
        /// Options loaded by InitSettings, which leaves this field non-null even when the options
        /// file fails to read. ExtractIso, ExtractIsoToXbox and DeleteItem read it directly, and
        /// SaveSettings writes it back as XML.
        /// </summary>
        private MHSettings settings;
        private ImageList imglButtons;
        private ContextMenuStrip cmsFolderRight;
        private ToolStripMenuItem createXISORightMenuItem;
        private ToolStripMenuItem extractXISORightMenuItem;
        private ToolStripMenuItem uploadRightMenuItem;
        private ToolStripMenuItem downloadRightMenuItem;
        private ToolStripMenuItem isoInfoRightMenuItem;
        private ToolStripMenuItem renameRightMenuItem;
        private ToolStripMenuItem deleteRightMenuItem;
        private ToolStripMenuItem newFolderRightMenuItem;
        private ContextMenuStrip cmsFolderLeft;
        private ToolStripMenuItem createXISOLeftMenuItem;
        private ToolStripMenuItem extractXISOLeftMenuItem;
        private ToolStripMenuItem uploadLeftMenuItem;
        private ToolStripMenuItem downloadLeftMenuItem;
        private ToolStripMenuItem isoInfoLeftMenuItem;
        private ToolStripMenuItem renameLeftMenuItem;
        private ToolStripMenuItem deleteLeftMenuItem;
        private ToolStripMenuItem newFolderLeftMenuItem;

        /// <summary>
        /// Receives one MHDriveSetting for every drive each time either pane builds the drive list.
        /// </summary>
        private List<MHDriveSetting> driveSettings = new List<MHDriveSetting>();
        /// <summary>
        /// Saved Xbox connections. Between InitSettings and SaveSettings each entry holds its IP,
        /// user name and password as plain text. The connect drop-downs list the entries by IP.
        /// </summary>
        private List<XboxFTPSetting> xboxSettings = new List<XboxFTPSetting>();
        /// <summary>
        /// Destination state shared between the handler that starts an operation and the method
        /// that carries it out. A right-click or toolbar handler in one pane stores the other
        /// pane's saved setting, connection, path, list and image list here. CreateIso, ExtractIso
        /// and ExtractIsoToXbox then read these values. CreateNewDirectory and DeleteItem read
        /// destinationConnection only after their own handlers have reset it to the clicked pane.
        /// </summary>
        private XboxFTPSetting destinationXboxSettings;
        private MHXboxLib.MHXbox destinationConnection;
        private string _destinationPath;
        private ListView listViewToBeUpdated;
        private ImageList imageListToBeUsed;
        /// <summary>
        /// The entry that was right-clicked, or selected when a toolbar operation started.
        /// CreateIso, ExtractIso, ExtractIsoToXbox, DeleteItem's folder test and the ISO info items
        /// read this field rather than the live selection.
        /// </summary>
        private ListViewItem _selectedItem;

        /// <summary>
        /// Orders saved connections by their IP text using string.Compare. The comparison is by
        /// text, not by number, so digit groups are compared character by character. A null IP
        /// sorts before any string.
        /// </summary>
        private class XboxSettingComparer : IComparer<XboxFTPSetting>
        {
            public int Compare(XboxFTPSetting x, XboxFTPSetting y)
            {
                return string.Compare(x.IP, y.IP);
            }
        }

		public Form1()
		{
			// All further setup waits for Form1_Load, which needs the controls built here.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )		
		{
			// Components are released only on an explicit Dispose; during finalization only the
			// base class runs.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the two mirrored panes: each has a toolbar, a read-only path box, a details
        /// ListView with single selection and label editing, and a status group, with a splitter
        /// between the panes. The Connect drop-down buttons get no Click handler here, because
        /// BuildLeftXboxList and BuildRightXboxList fill their items at run time. Toolbar items are
        /// added in the order connect, disconnect, extract, create, upload, download. Other methods
        /// reach them by position through Constants.BUTTONINDEX_*, so reordering this list changes
        /// which item that code touches.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lvwLeft = new System.Windows.Forms.ListView();
            this.leftColumnName = new System.Windows.Forms.ColumnHeader();
            this.leftColumnSize = new System.Windows.Forms.ColumnHeader();
            this.leftColumnDate = new System.Windows.Forms.ColumnHeader();
            this.imglLeft = new System.Windows.Forms.ImageList(this.components);
            this.panel5 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblStatusLeft = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.txtLeftPath = new System.Windows.Forms.TextBox();
            this.tlbLeft = new System.Windows.Forms.ToolStrip();
            this.tbtnConnect = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbtnDisconnect = new System.Windows.Forms.ToolStripButton();
            this.tbtnExtract = new System.Windows.Forms.ToolStripButton();
            this.tbtnCreate = new System.Windows.Forms.ToolStripButton();
            this.tbtnUpload = new System.Windows.Forms.ToolStripButton();
            this.tbtnDownload = new System.Windows.Forms.ToolStripButton();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lvwRight = new System.Windows.Forms.ListView();
            this.columnRightName = new System.Windows.Forms.ColumnHeader();
            this.columnRightSize = new System.Windows.Forms.ColumnHeader();
            this.columnRightDate = new System.Windows.Forms.ColumnHeader();
            this.imglRight = new System.Windows.Forms.ImageList(this.components);
            this.panel6 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblStatusRight = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.txtRightPath = new System.Windows.Forms.TextBox();
            this.tlbRight = new System.Windows.Forms.ToolStrip();
            this.tbtnRightConnect = new System.Windows.Forms.ToolStripDropDownButton();
            this.tbtnRightDisconnect = new System.Windows.Forms.ToolStripButton();
            this.tbtnRightExtract = new System.Windows.Forms.ToolStripButton();
            this.tbtnRightCreate = new System.Windows.Forms.ToolStripButton();
            this.tbtnRightUpload = new System.Windows.Forms.ToolStripButton();
            this.tbtnRightDownload = new System.Windows.Forms.ToolStripButton();
            this.imglDefault = new System.Windows.Forms.ImageList(this.components);
            this.cmnuRightXbox = new System.Windows.Forms.ContextMenu();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuExit = new System.Windows.Forms.MenuItem();
            this.mnuEdit = new System.Windows.Forms.MenuItem();
            this.mnuOptions = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.mnuCheckUpdate = new System.Windows.Forms.MenuItem();
            this.mnuAbout = new System.Windows.Forms.MenuItem();
            this.cmnuLeftXbox = new System.Windows.Forms.ContextMenu();
            this.imglButtons = new System.Windows.Forms.ImageList(this.components);
            this.cmsFolderRight = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createXISORightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extractXISORightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadRightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadRightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isoInfoRightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameRightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteRightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newFolderRightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsFolderLeft = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createXISOLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extractXISOLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.isoInfoLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newFolderLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.panel5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.tlbLeft.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel6.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tlbRight.SuspendLayout();
            this.cmsFolderRight.SuspendLayout();
            this.cmsFolderLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lvwLeft);
            this.panel1.Controls.Add(this.panel5);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.tlbLeft);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(350, 537);
            this.panel1.TabIndex = 0;
            // 
            // lvwLeft
            // 
            this.lvwLeft.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.leftColumnName,
            this.leftColumnSize,
            this.leftColumnDate});
            this.lvwLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwLeft.FullRowSelect = true;
            this.lvwLeft.HideSelection = false;
            this.lvwLeft.LabelEdit = true;
            this.lvwLeft.LargeImageList = this.imglLeft;
            this.lvwLeft.Location = new System.Drawing.Point(0, 96);
            this.lvwLeft.MultiSelect = false;
            this.lvwLeft.Name = "lvwLeft";
            this.lvwLeft.Size = new System.Drawing.Size(350, 380);
            this.lvwLeft.SmallImageList = this.imglLeft;
            this.lvwLeft.TabIndex = 4;
            this.lvwLeft.UseCompatibleStateImageBehavior = false;
            this.lvwLeft.View = System.Windows.Forms.View.Details;
            this.lvwLeft.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvwLeft_AfterLabelEdit);
            this.lvwLeft.SelectedIndexChanged += new System.EventHandler(this.lvwLeft_SelectedIndexChanged);
            this.lvwLeft.DoubleClick += new System.EventHandler(this.lvwLeft_DoubleClick);
            this.lvwLeft.Leave += new System.EventHandler(this.lvwLeft_Leave);
            this.lvwLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvwLeft_MouseDown);
            this.lvwLeft.Click += new System.EventHandler(this.lvwLeft_Click);
            // 
            // leftColumnName
            // 
            this.leftColumnName.Text = "Name";
            this.leftColumnName.Width = 100;
            // 
            // leftColumnSize
            // 
            this.leftColumnSize.Text = "Size";
            this.leftColumnSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.leftColumnSize.Width = 100;
            // 
            // leftColumnDate
            // 
            this.leftColumnDate.Text = "Date";
            this.leftColumnDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.leftColumnDate.Width = 100;
            // 
            // imglLeft
            // 
            this.imglLeft.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imglLeft.ImageSize = new System.Drawing.Size(16, 16);
            this.imglLeft.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.groupBox1);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel5.Location = new System.Drawing.Point(0, 476);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(350, 61);
            this.panel5.TabIndex = 3;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.lblStatusLeft);
            this.groupBox1.Location = new System.Drawing.Point(6, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(338, 40);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // lblStatusLeft
            // 
            this.lblStatusLeft.AutoSize = true;
            this.lblStatusLeft.Location = new System.Drawing.Point(8, 16);
            this.lblStatusLeft.Name = "lblStatusLeft";
            this.lblStatusLeft.Size = new System.Drawing.Size(35, 13);
            this.lblStatusLeft.TabIndex = 0;
            this.lblStatusLeft.Text = "label1";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.txtLeftPath);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 55);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(350, 41);
            this.panel3.TabIndex = 2;
            // 
            // txtLeftPath
            // 
            this.txtLeftPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLeftPath.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtLeftPath.Location = new System.Drawing.Point(6, 10);
            this.txtLeftPath.Name = "txtLeftPath";
            this.txtLeftPath.ReadOnly = true;
            this.txtLeftPath.Size = new System.Drawing.Size(338, 20);
            this.txtLeftPath.TabIndex = 7;
            this.txtLeftPath.TabStop = false;
            // 
            // tlbLeft
            // 
            this.tlbLeft.AllowMerge = false;
            this.tlbLeft.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tlbLeft.ImageScalingSize = new System.Drawing.Size(48, 48);
            this.tlbLeft.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbtnConnect,
            this.tbtnDisconnect,
            this.tbtnExtract,
            this.tbtnCreate,
            this.tbtnUpload,
            this.tbtnDownload});
            this.tlbLeft.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.tlbLeft.Location = new System.Drawing.Point(0, 0);
            this.tlbLeft.Name = "tlbLeft";
            this.tlbLeft.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.tlbLeft.Size = new System.Drawing.Size(350, 55);
            this.tlbLeft.TabIndex = 0;
            this.tlbLeft.Text = "toolStrip1";
            // 
            // tbtnConnect
            // 
            this.tbtnConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnConnect.Image = ((System.Drawing.Image)(resources.GetObject("tbtnConnect.Image")));
            this.tbtnConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnConnect.Name = "tbtnConnect";
            this.tbtnConnect.Size = new System.Drawing.Size(61, 52);
            this.tbtnConnect.ToolTipText = "Connect";
            // 
            // tbtnDisconnect
            // 
            this.tbtnDisconnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnDisconnect.Image = ((System.Drawing.Image)(resources.GetObject("tbtnDisconnect.Image")));
            this.tbtnDisconnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnDisconnect.Name = "tbtnDisconnect";
            this.tbtnDisconnect.Size = new System.Drawing.Size(52, 52);
            this.tbtnDisconnect.ToolTipText = "Disconnect";
            this.tbtnDisconnect.Click += new System.EventHandler(this.tbtnDisconnect_Click);
            // 
            // tbtnExtract
            // 
            this.tbtnExtract.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnExtract.Image = ((System.Drawing.Image)(resources.GetObject("tbtnExtract.Image")));
            this.tbtnExtract.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnExtract.Name = "tbtnExtract";
            this.tbtnExtract.Size = new System.Drawing.Size(52, 52);
            this.tbtnExtract.ToolTipText = "Extract";
            this.tbtnExtract.Click += new System.EventHandler(this.tbtnExtract_Click);
            // 
            // tbtnCreate
            // 
            this.tbtnCreate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnCreate.Image = ((System.Drawing.Image)(resources.GetObject("tbtnCreate.Image")));
            this.tbtnCreate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnCreate.Name = "tbtnCreate";
            this.tbtnCreate.Size = new System.Drawing.Size(52, 52);
            this.tbtnCreate.ToolTipText = "Create";
            this.tbtnCreate.Click += new System.EventHandler(this.tbtnCreate_Click);
            // 
            // tbtnUpload
            // 
            this.tbtnUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnUpload.Image = ((System.Drawing.Image)(resources.GetObject("tbtnUpload.Image")));
            this.tbtnUpload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnUpload.Name = "tbtnUpload";
            this.tbtnUpload.Size = new System.Drawing.Size(52, 52);
            this.tbtnUpload.ToolTipText = "Upload";
            this.tbtnUpload.Click += new System.EventHandler(this.tbtnUpload_Click);
            // 
            // tbtnDownload
            // 
            this.tbtnDownload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnDownload.Image = ((System.Drawing.Image)(resources.GetObject("tbtnDownload.Image")));
            this.tbtnDownload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnDownload.Name = "tbtnDownload";
            this.tbtnDownload.Size = new System.Drawing.Size(52, 52);
            this.tbtnDownload.ToolTipText = "Download";
            this.tbtnDownload.Click += new System.EventHandler(this.tbtnDownload_Click);
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitter1.Location = new System.Drawing.Point(350, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(5, 537);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lvwRight);
            this.panel2.Controls.Add(this.panel6);
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Controls.Add(this.tlbRight);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(355, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(357, 537);
            this.panel2.TabIndex = 2;
            // 
            // lvwRight
            // 
            this.lvwRight.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnRightName,
            this.columnRightSize,
            this.columnRightDate});
            this.lvwRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwRight.FullRowSelect = true;
            this.lvwRight.HideSelection = false;
            this.lvwRight.LabelEdit = true;
            this.lvwRight.LargeImageList = this.imglRight;
            this.lvwRight.Location = new System.Drawing.Point(0, 96);
            this.lvwRight.MultiSelect = false;
            this.lvwRight.Name = "lvwRight";
            this.lvwRight.Size = new System.Drawing.Size(357, 380);
            this.lvwRight.SmallImageList = this.imglRight;
            this.lvwRight.TabIndex = 5;
            this.lvwRight.UseCompatibleStateImageBehavior = false;
            this.lvwRight.View = System.Windows.Forms.View.Details;
            this.lvwRight.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvwRight_AfterLabelEdit);
            this.lvwRight.SelectedIndexChanged += new System.EventHandler(this.lvwRight_SelectedIndexChanged);
            this.lvwRight.DoubleClick += new System.EventHandler(this.lvwRight_DoubleClick);
            this.lvwRight.Leave += new System.EventHandler(this.lvwRight_Leave);
            this.lvwRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvwRight_MouseDown);
            this.lvwRight.Click += new System.EventHandler(this.lvwRight_Click);
            // 
            // columnRightName
            // 
            this.columnRightName.Text = "Name";
            this.columnRightName.Width = 100;
            // 
            // columnRightSize
            // 
            this.columnRightSize.Text = "Size";
            this.columnRightSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnRightSize.Width = 100;
            // 
            // columnRightDate
            // 
            this.columnRightDate.Text = "Date";
            this.columnRightDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnRightDate.Width = 100;
            // 
            // imglRight
            // 
            this.imglRight.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imglRight.ImageSize = new System.Drawing.Size(16, 16);
            this.imglRight.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.groupBox2);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel6.Location = new System.Drawing.Point(0, 476);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(357, 61);
            this.panel6.TabIndex = 4;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.lblStatusRight);
            this.groupBox2.Location = new System.Drawing.Point(6, 10);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(344, 40);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            // 
            // lblStatusRight
            // 
            this.lblStatusRight.AutoSize = true;
            this.lblStatusRight.Location = new System.Drawing.Point(8, 16);
            this.lblStatusRight.Name = "lblStatusRight";
            this.lblStatusRight.Size = new System.Drawing.Size(35, 13);
            this.lblStatusRight.TabIndex = 0;
            this.lblStatusRight.Text = "label2";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.txtRightPath);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 55);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(357, 41);
            this.panel4.TabIndex = 3;
            this.panel4.Paint += new System.Windows.Forms.PaintEventHandler(this.panel4_Paint);
            // 
            // txtRightPath
            // 
            this.txtRightPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRightPath.Location = new System.Drawing.Point(6, 10);
            this.txtRightPath.Name = "txtRightPath";
            this.txtRightPath.ReadOnly = true;
            this.txtRightPath.Size = new System.Drawing.Size(344, 20);
            this.txtRightPath.TabIndex = 6;
            this.txtRightPath.TabStop = false;
            // 
            // tlbRight
            // 
            this.tlbRight.AllowMerge = false;
            this.tlbRight.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tlbRight.ImageScalingSize = new System.Drawing.Size(48, 48);
            this.tlbRight.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbtnRightConnect,
            this.tbtnRightDisconnect,
            this.tbtnRightExtract,
            this.tbtnRightCreate,
            this.tbtnRightUpload,
            this.tbtnRightDownload});
            this.tlbRight.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.tlbRight.Location = new System.Drawing.Point(0, 0);
            this.tlbRight.Name = "tlbRight";
            this.tlbRight.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.tlbRight.Size = new System.Drawing.Size(357, 55);
            this.tlbRight.TabIndex = 1;
            this.tlbRight.Text = "toolStrip2";
            // 
            // tbtnRightConnect
            // 
            this.tbtnRightConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnRightConnect.Image = ((System.Drawing.Image)(resources.GetObject("tbtnRightConnect.Image")));
            this.tbtnRightConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnRightConnect.Name = "tbtnRightConnect";
            this.tbtnRightConnect.Size = new System.Drawing.Size(61, 52);
            this.tbtnRightConnect.ToolTipText = "Connect";
            // 
            // tbtnRightDisconnect
            // 
            this.tbtnRightDisconnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnRightDisconnect.Image = ((System.Drawing.Image)(resources.GetObject("tbtnRightDisconnect.Image")));
            this.tbtnRightDisconnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnRightDisconnect.Name = "tbtnRightDisconnect";
            this.tbtnRightDisconnect.Size = new System.Drawing.Size(52, 52);
            this.tbtnRightDisconnect.ToolTipText = "Disconnect";
            this.tbtnRightDisconnect.Click += new System.EventHandler(this.tbtnRightDisconnect_Click);
            // 
            // tbtnRightExtract
            // 
            this.tbtnRightExtract.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnRightExtract.Image = ((System.Drawing.Image)(resources.GetObject("tbtnRightExtract.Image")));
            this.tbtnRightExtract.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnRightExtract.Name = "tbtnRightExtract";
            this.tbtnRightExtract.Size = new System.Drawing.Size(52, 52);
            this.tbtnRightExtract.ToolTipText = "Extract";
            this.tbtnRightExtract.Click += new System.EventHandler(this.tbtnRightExtract_Click);
            // 
            // tbtnRightCreate
            // 
            this.tbtnRightCreate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnRightCreate.Image = ((System.Drawing.Image)(resources.GetObject("tbtnRightCreate.Image")));
            this.tbtnRightCreate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnRightCreate.Name = "tbtnRightCreate";
            this.tbtnRightCreate.Size = new System.Drawing.Size(52, 52);
            this.tbtnRightCreate.ToolTipText = "Create";
            this.tbtnRightCreate.Click += new System.EventHandler(this.tbtnRightCreate_Click);
            // 
            // tbtnRightUpload
            // 
            this.tbtnRightUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnRightUpload.Image = ((System.Drawing.Image)(resources.GetObject("tbtnRightUpload.Image")));
            this.tbtnRightUpload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnRightUpload.Name = "tbtnRightUpload";
            this.tbtnRightUpload.Size = new System.Drawing.Size(52, 52);
            this.tbtnRightUpload.ToolTipText = "Upload";
            this.tbtnRightUpload.Click += new System.EventHandler(this.tbtnRightUpload_Click);
            // 
            // tbtnRightDownload
            // 
            this.tbtnRightDownload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tbtnRightDownload.Image = ((System.Drawing.Image)(resources.GetObject("tbtnRightDownload.Image")));
            this.tbtnRightDownload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnRightDownload.Name = "tbtnRightDownload";
            this.tbtnRightDownload.Size = new System.Drawing.Size(52, 52);
            this.tbtnRightDownload.ToolTipText = "Download";
            this.tbtnRightDownload.Click += new System.EventHandler(this.tbtnRightDownload_Click);
            // 
            // imglDefault
            // 
            this.imglDefault.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglDefault.ImageStream")));
            this.imglDefault.TransparentColor = System.Drawing.Color.Transparent;
            this.imglDefault.Images.SetKeyName(0, "cd.bmp");
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.mnuEdit,
            this.menuItem5});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuExit});
            this.menuItem1.Text = "&File";
            // 
            // mnuExit
            // 
            this.mnuExit.Index = 0;
            this.mnuExit.Text = "E&xit";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // mnuEdit
            // 
            this.mnuEdit.Index = 1;
            this.mnuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuOptions});
            this.mnuEdit.Text = "&Edit";
            // 
            // mnuOptions
            // 
            this.mnuOptions.Index = 0;
            this.mnuOptions.Text = "&Options";
            this.mnuOptions.Click += new System.EventHandler(this.mnuOptions_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 2;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuCheckUpdate,
            this.mnuAbout});
            this.menuItem5.Text = "&Help";
            // 
            // mnuCheckUpdate
            // 
            this.mnuCheckUpdate.Index = 0;
            this.mnuCheckUpdate.Text = "&Check update";
            this.mnuCheckUpdate.Visible = false;
            // 
            // mnuAbout
            // 
            this.mnuAbout.Index = 1;
            this.mnuAbout.Text = "&About XboxCommander";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // imglButtons
            // 
            this.imglButtons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imglButtons.ImageSize = new System.Drawing.Size(48, 48);
            this.imglButtons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // cmsFolderRight
            // 
            this.cmsFolderRight.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createXISORightMenuItem,
            this.extractXISORightMenuItem,
            this.uploadRightMenuItem,
            this.downloadRightMenuItem,
            this.isoInfoRightMenuItem,
            this.renameRightMenuItem,
            this.deleteRightMenuItem,
            this.newFolderRightMenuItem});
            this.cmsFolderRight.Name = "cmsFolderRight";
            this.cmsFolderRight.Size = new System.Drawing.Size(148, 180);
            // 
            // createXISORightMenuItem
            // 
            this.createXISORightMenuItem.Name = "createXISORightMenuItem";
            this.createXISORightMenuItem.Size = new System.Drawing.Size(147, 22);
            this.createXISORightMenuItem.Text = "Create xISO";
            this.createXISORightMenuItem.Click += new System.EventHandler(this.createXISORightMenuItem_Click);
            // 
            // extractXISORightMenuItem
            // 
            this.extractXISORightMenuItem.Name = "extractXISORightMenuItem";
            this.extractXISORightMenuItem.Size = new System.Drawing.Size(147, 22);
            this.extractXISORightMenuItem.Text = "Extract xISO";
            this.extractXISORightMenuItem.Click += new System.EventHandler(this.extractXISORightMenuItem_Click);
            // 
            // uploadRightMenuItem
            // 
            this.uploadRightMenuItem.Name = "uploadRightMenuItem";
            this.uploadRightMenuItem.Size = new System.Drawing.Size(147, 22);
            this.uploadRightMenuItem.Text = "Upload";
            this.uploadRightMenuItem.Click += new System.EventHandler(this.uploadRightMenuItem_Click);
            // 
            // downloadRightMenuItem
            // 
            this.downloadRightMenuItem.Name = "downloadRightMenuItem";
            this.downloadRightMenuItem.Size = new System.Drawing.Size(147, 22);
            this.downloadRightMenuItem.Text = "Download";
            this.downloadRightMenuItem.Click += new System.EventHandler(this.downloadRightMenuItem_Click);
            // 
            // isoInfoRightMenuItem
            // 
            this.isoInfoRightMenuItem.Name = "isoInfoRightMenuItem";
            this.isoInfoRightMenuItem.Size = new System.Drawing.Size(147, 22);
            this.isoInfoRightMenuItem.Text = "Iso Info";
            this.isoInfoRightMenuItem.Click += new System.EventHandler(this.isoInfoRightMenuItem_Click);
            // 
            // renameRightMenuItem
            // 
            this.renameRightMenuItem.Name = "renameRightMenuItem";
            this.renameRightMenuItem.Size = new System.Drawing.Size(147, 22);
            this.renameRightMenuItem.Text = "Rename";
            this.renameRightMenuItem.Click += new System.EventHandler(this.renameRightMenuItem_Click);
            // 
            // deleteRightMenuItem
            // 
            this.deleteRightMenuItem.Name = "deleteRightMenuItem";
            this.deleteRightMenuItem.Size = new System.Drawing.Size(147, 22);
            this.deleteRightMenuItem.Text = "Delete";
            this.deleteRightMenuItem.Click += new System.EventHandler(this.deleteRightMenuItem_Click);
            // 
            // newFolderRightMenuItem
            // 
            this.newFolderRightMenuItem.Name = "newFolderRightMenuItem";
            this.newFolderRightMenuItem.Size = new System.Drawing.Size(147, 22);
            this.newFolderRightMenuItem.Text = "New Folder";
            this.newFolderRightMenuItem.Click += new System.EventHandler(this.newFolderRightMenuItem_Click);
            // 
            // cmsFolderLeft
            // 
            this.cmsFolderLeft.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createXISOLeftMenuItem,
            this.extractXISOLeftMenuItem,
            this.uploadLeftMenuItem,
            this.downloadLeftMenuItem,
            this.isoInfoLeftMenuItem,
            this.renameLeftMenuItem,
            this.deleteLeftMenuItem,
            this.newFolderLeftMenuItem});
            this.cmsFolderLeft.Name = "cmsFolderRight";
            this.cmsFolderLeft.Size = new System.Drawing.Size(148, 180);
            // 
            // createXISOLeftMenuItem
            // 
            this.createXISOLeftMenuItem.Name = "createXISOLeftMenuItem";
            this.createXISOLeftMenuItem.Size = new System.Drawing.Size(147, 22);
            this.createXISOLeftMenuItem.Text = "Create xISO";
            this.createXISOLeftMenuItem.Click += new System.EventHandler(this.createXISOLeftMenuItem_Click);
            // 
            // extractXISOLeftMenuItem
            // 
            this.extractXISOLeftMenuItem.Name = "extractXISOLeftMenuItem";
            this.extractXISOLeftMenuItem.Size = new System.Drawing.Size(147, 22);
            this.extractXISOLeftMenuItem.Text = "Extract xISO";
            this.extractXISOLeftMenuItem.Click += new System.EventHandler(this.extractXISOLeftMenuItem_Click);
            // 
            // uploadLeftMenuItem
            // 
            this.uploadLeftMenuItem.Name = "uploadLeftMenuItem";
            this.uploadLeftMenuItem.Size = new System.Drawing.Size(147, 22);
            this.uploadLeftMenuItem.Text = "Upload";
            this.uploadLeftMenuItem.Click += new System.EventHandler(this.uploadLeftMenuItem_Click);
            // 
            // downloadLeftMenuItem
            // 
            this.downloadLeftMenuItem.Name = "downloadLeftMenuItem";
            this.downloadLeftMenuItem.Size = new System.Drawing.Size(147, 22);
            this.downloadLeftMenuItem.Text = "Download";
            this.downloadLeftMenuItem.Click += new System.EventHandler(this.downloadLeftMenuItem_Click);
            // 
            // isoInfoLeftMenuItem
            // 
            this.isoInfoLeftMenuItem.Name = "isoInfoLeftMenuItem";
            this.isoInfoLeftMenuItem.Size = new System.Drawing.Size(147, 22);
            this.isoInfoLeftMenuItem.Text = "Iso Info";
            this.isoInfoLeftMenuItem.Click += new System.EventHandler(this.isoInfoLeftMenuItem_Click);
            // 
            // renameLeftMenuItem
            // 
            this.renameLeftMenuItem.Name = "renameLeftMenuItem";
            this.renameLeftMenuItem.Size = new System.Drawing.Size(147, 22);
            this.renameLeftMenuItem.Text = "Rename";
            this.renameLeftMenuItem.Click += new System.EventHandler(this.renameLeftMenuItem_Click);
            // 
            // deleteLeftMenuItem
            // 
            this.deleteLeftMenuItem.Name = "deleteLeftMenuItem";
            this.deleteLeftMenuItem.Size = new System.Drawing.Size(147, 22);
            this.deleteLeftMenuItem.Text = "Delete";
            this.deleteLeftMenuItem.Click += new System.EventHandler(this.deleteLeftMenuItem_Click);
            // 
            // newFolderLeftMenuItem
            // 
            this.newFolderLeftMenuItem.Name = "newFolderLeftMenuItem";
            this.newFolderLeftMenuItem.Size = new System.Drawing.Size(147, 22);
            this.newFolderLeftMenuItem.Text = "New Folder";
            this.newFolderLeftMenuItem.Click += new System.EventHandler(this.newFolderLeftMenuItem_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(712, 537);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.MinimumSize = new System.Drawing.Size(708, 571);
            this.Name = "Form1";
            this.Text = "Xbox Commander";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.tlbLeft.ResumeLayout(false);
            this.tlbLeft.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.tlbRight.ResumeLayout(false);
            this.tlbRight.PerformLayout();
            this.cmsFolderRight.ResumeLayout(false);
            this.cmsFolderLeft.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Only the left toolbar is recomputed here; clicks in either list recompute both toolbars.
        /// </summary>
        private void lvwLeft_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            SetLeftToolbarButtons();
        }
	
		/// <summary>
		/// The call order matters. ReadResourceFile fills imglDefault, which BuildFileList copies
		/// into each pane's image list. InitSettings loads xboxSettings, which the menu builders
		/// read. Both lists must be filled before the toolbar methods inspect their selections.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
            ReadResourceFile();
            InitSettings();
            AddStandardMenusLeft();
            AddStandardMenusRight();

            // An empty path lists My Documents and the drives. Both panes start local because
            // neither connection has connected yet.
            BuildFileList("", lvwLeft, imglLeft, "");
            BuildFileList("", lvwRight, imglRight, "");

            lblStatusLeft.Text = "Browsing local";
            lblStatusRight.Text = "Browsing local";

            // These clear each connect drop-down and refill it with one item per saved connection,
            // followed by the standard Edit, Add and Delete commands.
            BuildLeftXboxList();
            BuildRightXboxList();
            SetLeftToolbarButtons();
            SetRightToolbarButtons();
		}

        /// <summary>
        /// Loads the built-in images from the XboxCommander.ResourceFiles.XboxCommander resources.
        /// imglDefault is rebuilt with exactly 15 images whose positions the rest of the form
        /// depends on: 0 diskette, 1 fixed drive, 2 CD, 3 network, 4 other removable, 5 to 12 and
        /// 14 folder, and 13 My Documents. Adding, removing or reordering an entry shifts every
        /// index above it and breaks the '&lt;= 14' and '&gt; 14' tests that separate navigable
        /// entries from files.
        /// </summary>
        private void ReadResourceFile()
        {
            // Open up the resource file
            System.Resources.ResourceManager resourceManager = new ResourceManager("XboxCommander.ResourceFiles.XboxCommander", Assembly.GetExecutingAssembly());
            
            // Get all of the drive icons
            imglDefault.Images.Clear();
            imglDefault.Images.Add((Image)resourceManager.GetObject("diskette"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("drive"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("cd"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("network"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("removable"));
            // Slots 5 to 12 repeat the folder image so that My Documents lands on 13 and the
            // folder image used for '..' lands on 14.
            imglDefault.Images.Add((Image)resourceManager.GetObject("folder"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("folder"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("folder"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("folder"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("folder"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("folder"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("folder"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("folder"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("MyDocuments"));
            imglDefault.Images.Add((Image)resourceManager.GetObject("folder"));

            // Both toolbars share imglButtons, which receives images only here. After each Add the
            // new image is the last one, so Count - 1 is its index: 0 for Connect, 1 for
            // Disconnect, and so on up to 5 for Download.
            tlbLeft.ImageList = imglButtons;
            tlbRight.ImageList = imglButtons;

            imglButtons.Images.Add((Icon)resourceManager.GetObject("Connect"));
            // Constants.BUTTONINDEX_* must match the order in which InitializeComponent adds the
            // toolbar items; otherwise an icon lands on the wrong button.
            tlbLeft.Items[Constants.BUTTONINDEX_CONNECT].ImageIndex = imglButtons.Images.Count - 1;
            tlbRight.Items[Constants.BUTTONINDEX_CONNECT].ImageIndex = imglButtons.Images.Count - 1;
            imglButtons.Images.Add((Icon)resourceManager.GetObject("Disconnect"));
            tlbLeft.Items[Constants.BUTTONINDEX_DISCONNECT].ImageIndex = imglButtons.Images.Count - 1;
            tlbRight.Items[Constants.BUTTONINDEX_DISCONNECT].ImageIndex = imglButtons.Images.Count - 1;
            imglButtons.Images.Add((Icon)resourceManager.GetObject("ExtractIso"));
            tlbLeft.Items[Constants.BUTTONINDEX_EXTRACT].ImageIndex = imglButtons.Images.Count - 1;
            tlbRight.Items[Constants.BUTTONINDEX_EXTRACT].ImageIndex = imglButtons.Images.Count - 1;
            imglButtons.Images.Add((Icon)resourceManager.GetObject("CreateIso"));
            tlbLeft.Items[Constants.BUTTONINDEX_CREATE].ImageIndex = imglButtons.Images.Count - 1;
            tlbRight.Items[Constants.BUTTONINDEX_CREATE].ImageIndex = imglButtons.Images.Count - 1;
            imglButtons.Images.Add((Icon)resourceManager.GetObject("Upload"));
            tlbLeft.Items[Constants.BUTTONINDEX_UPLOAD].ImageIndex = imglButtons.Images.Count - 1;
            tlbRight.Items[Constants.BUTTONINDEX_UPLOAD].ImageIndex = imglButtons.Images.Count - 1;
            imglButtons.Images.Add((Icon)resourceManager.GetObject("Download"));
            tlbLeft.Items[Constants.BUTTONINDEX_DOWNLOAD].ImageIndex = imglButtons.Images.Count - 1;
            tlbRight.Items[Constants.BUTTONINDEX_DOWNLOAD].ImageIndex = imglButtons.Images.Count - 1;
        }

        /// <summary>
        /// Loads the options as XML through XmlSerializer and the saved connections through
        /// BinaryFormatter, from the files named by Functions. It first creates the application
        /// data folder, so that SaveSettings can later write there. A missing file gives fresh
        /// defaults. Any exception in the try, including one from a decrypt call, ends in the
        /// catch, which deletes the file that failed and empties the connection list, so the next
        /// start runs without that file.
        /// </summary>
        private void InitSettings()
        {
            try
            {
                if (Directory.Exists(Functions.LocalApplicationDataFolder) == false)
                {
                    Directory.CreateDirectory(Functions.LocalApplicationDataFolder);
                }

                if (File.Exists(Functions.FullSettingsFilePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(MHSettings));
                    using (Stream stream = new FileStream(Functions.FullSettingsFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        settings = (MHSettings)serializer.Deserialize(stream);
                    }
                }
                else
                {
                    settings = new MHSettings();
                }

                if (File.Exists(Functions.FullFtpSettingsFilePath))
                {
                    using (Stream stream = new FileStream(Functions.FullFtpSettingsFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        IFormatter formatter = new BinaryFormatter();
                        // The cast requires the file to hold a List<XboxFTPSetting> exactly as
                        // SaveSettings writes it; anything else throws and lands in the catch.
                        xboxSettings = (List<XboxFTPSetting>)formatter.Deserialize(stream);
                    }

                    // Reverses the encryption that SaveSettings applies to these three strings,
                    // using the same key string. The two methods must keep the same fields and key
                    // for saved connections to load back correctly. DNSName and PortNumber are
                    // stored as they are.
                    foreach (XboxFTPSetting setting in xboxSettings)
                    {
                        setting.Password = EncDec.Decrypt(setting.Password, "SETTINGS-KEY-PLACEHOLDER");
                        setting.UserName = EncDec.Decrypt(setting.UserName, "SETTINGS-KEY-PLACEHOLDER");
                        setting.IP = EncDec.Decrypt(setting.IP, "SETTINGS-KEY-PLACEHOLDER");
                    }
                }
                else
                {
                    xboxSettings = new List<XboxFTPSetting>();
                }
            }
            catch
            {
                // The settings are read first, so while they are unset it was their file that
                // failed; otherwise it was the connection list, and the settings stay.
                File.Delete(settings == null ? Functions.FullSettingsFilePath : Functions.FullFtpSettingsFilePath);

                settings = settings ?? new MHSettings();
                xboxSettings = new List<XboxFTPSetting>();
            }
        }

        /// <summary>
        /// Writes the options as XML and the connection list through BinaryFormatter, each with
        /// FileMode.Create so the old file is replaced. The IP, user name and password of every
        /// entry are encrypted in place before the list is serialized, so after this call the
        /// in-memory list holds encrypted strings. It is called only from Form1_FormClosing.
        /// Exceptions are not caught here and propagate to that handler.
        /// </summary>
        private void SaveSettings()
        {

            XmlSerializer serializer = new XmlSerializer(typeof(MHSettings));
            Stream stream = new FileStream(Functions.FullSettingsFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
            serializer.Serialize(stream, settings);
            stream.Close();

            foreach (XboxFTPSetting setting in xboxSettings)
            {
                setting.IP = EncDec.Encrypt(setting.IP, "SETTINGS-KEY-PLACEHOLDER");
                setting.UserName = EncDec.Encrypt(setting.UserName, "SETTINGS-KEY-PLACEHOLDER");
                setting.Password = EncDec.Encrypt(setting.Password, "SETTINGS-KEY-PLACEHOLDER");
            }

            stream = new FileStream(Functions.FullFtpSettingsFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, xboxSettings);
            stream.Close();
        }

        /// <summary>
        /// Scales a byte count to the largest unit that keeps the number above 1024. It divides by
        /// 1024 while the value is greater than 1024 and a larger unit remains, then rounds to one
        /// decimal. For 5368709120 bytes the steps are 5242880 KB, 5120 MB, then 5 GB, and since 5
        /// is not above 1024 the result is 5 "GB". Exactly 1024 bytes is not greater than the
        /// divisor and stays 1024 "B", while 1536 bytes gives 1.5 "KB". TB is the last unit, so
        /// larger values stay in TB even above 1024.
        /// </summary>
        private void CalculateDiscSize(Int64 size, out double outSize, out string sizeIndicator)
        {
            string[] sizeType = new string[] { "B", "KB", "MB", "GB", "TB" };

            double sizeCopy = Convert.ToDouble(size);
            int typeIndex = 0;
            double division = 1024;

            // Calculate the correct division
            while (sizeCopy > division && typeIndex < sizeType.Length - 1)
            {
                sizeCopy /= division;
                typeIndex++;
            }

            // Set the values
            outSize = Math.Round(sizeCopy, 1);
            sizeIndicator = sizeType[typeIndex];

        }

        /// <summary>
        /// Fills a pane with a local listing. Each call clears the pane's image list and fileTypes
        /// and copies the 15 default images back in, so indices 0 to 14 always mean the same drive
        /// and folder images and file icons start at 15. An empty path lists My Documents and every
        /// drive; any other path lists '..', then the subdirectories, then the files. An entry
        /// whose full path equals lastSelectedPath is selected and sets lastSelectedFocused, which
        /// the double-click handlers read once this returns.
        /// </summary>
        private void BuildFileList(string path, ListView view, ImageList images, string lastSelectedPath)
        {
            ListViewItem item = null;
            images.Images.Clear();
            fileTypes.Clear();
            fileTypesImageList = images;

            //
            // Add the default images again!
            foreach (Image imageToAdd in imglDefault.Images)
            {
                images.Images.Add(imageToAdd);
            }

            // The wait cursor is set back to the default only at the end of this method.
            this.Cursor = Cursors.WaitCursor;
            view.Items.Clear();

            if (path == "")
            {
                view.BeginUpdate();
                // Personal is the user's documents folder. Its item uses image 13 and a real path
                // in Tag, and since 13 is at most 14, a double-click on it navigates like a
                // folder.
                string filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                item = new ListViewItem("My Documents");
                item.ImageIndex = 13;
                item.Tag = filePath;
                view.Items.Add(item);

                MHDriveSetting driveSetting;
                string sizeIndicator;
                double tempSize;
                // Sizes appear only for fixed drives and for network drives that report ready.
                // Total size fills the second column and free space the third, and those columns
                // are renamed below. Removable and CD drives get only a name and an icon.
                foreach (System.IO.DriveInfo drive in DriveInfo.GetDrives())
                {
                    // Create the drive setting
                    driveSetting = new MHDriveSetting();
                    item = new ListViewItem(drive.Name);
                    driveSetting.DriveType = (int)drive.DriveType;
                    driveSetting.DriveName = drive.Name;

                    switch (drive.DriveType)
                    {
                        case DriveType.Removable:
                            // Only A:\ keeps the diskette image. Any other removable drive gets
                            // image 4 and is marked with DriveType -1 in its drive setting.
                            if (drive.Name == "A:\\")
                            {
                                item.ImageIndex = 0;
                            }
                            else
                            {
                                driveSetting.DriveType = -1;
                                item.ImageIndex = 4;
                            }
                            break;
                        case DriveType.Fixed:
                            item.ImageIndex = 1;
                            CalculateDiscSize(drive.TotalSize, out tempSize, out sizeIndicator);
                            item.SubItems.Add(tempSize.ToString() + " " + sizeIndicator);
                            CalculateDiscSize(drive.AvailableFreeSpace, out tempSize, out sizeIndicator);
                            item.SubItems.Add(tempSize.ToString() + " " + sizeIndicator);
                            break;
                        case DriveType.Network:
                            item.ImageIndex = 3;
                            // A disconnected network drive has no sizes to show.
                            if (!drive.IsReady)
                                break;
                            CalculateDiscSize(drive.TotalSize, out tempSize, out sizeIndicator);
                            item.SubItems.Add(tempSize.ToString() + " " + sizeIndicator);
                            CalculateDiscSize(drive.AvailableFreeSpace, out tempSize, out sizeIndicator);
                            item.SubItems.Add(tempSize.ToString() + " " + sizeIndicator);
                            break;
                        case DriveType.CDRom:
                            item.ImageIndex = 2;
                            break;
                    }

                    // The Tag is the drive root, such as C:\, and double-clicking the drive passes
                    // it to BuildFileList as the path.
                    item.Tag = drive.Name;

                    view.Items.Add(item);
                    driveSettings.Add(driveSetting);

                    // In the drive list the second and third columns hold total and free space; a
                    // folder listing renames them back to Size and Date.
                    view.Columns[1].Text = "Total Size";
                    view.Columns[2].Text = "Free Space";
                }
                view.EndUpdate();
            }
            else
            {
                view.BeginUpdate();
                // Directory.GetParent returns null for a drive root. So '..' in C:\ gets an empty
                // Tag, which leads back to the drive list, while '..' in C:\Games gets C:\.
                DirectoryInfo parentDir = Directory.GetParent(path);
                if (parentDir != null)
                {
                    item = new ListViewItem("..");
                    item.ImageIndex = 14;
                    item.Tag = parentDir.FullName;
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    view.Items.Add(item);
                }
                else
                {
                    item = new ListViewItem("..");
                    item.ImageIndex = 14;
                    item.Tag = "";
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    view.Items.Add(item);
                }

                // Reading the folder can throw, for example when access is denied or the drive is
                // not ready. The catch reports the error and lists the drives instead.
                DirectoryInfo info = new DirectoryInfo(path);
                try
                {
                    // Add the directories!
                    foreach (DirectoryInfo dir in info.GetDirectories())
                    {
                        item = new ListViewItem(dir.Name);
                        item.Tag = dir.FullName;
                        item.ImageIndex = Constants.IMAGEINDEX_FOLDER;
                        item.SubItems.Add("");
                        // Matches the folder entered last, so returning to this listing through
                        // '..' selects that folder again.
                        if (dir.FullName == lastSelectedPath)
                        {
                            item.Selected = true;
                            lastSelectedFocused = true;
                        }

                        view.Items.Add(item);
                    }

                    // Add all of the files!
                    SHFILEINFO fileInfo = new SHFILEINFO();
                    foreach (FileInfo file in info.GetFiles())
                    {
                        string extension = file.Extension.ToLower();
                        // Shortcuts show their name without the four-character extension, so
                        // Tools.lnk appears as Tools. The full path stays in Tag so a double-click
                        // can resolve the shortcut.
                        if (extension == ".lnk")
                        {
                            item = new ListViewItem(file.Name.Substring(0, file.Name.Length - 4));
                            
                        }
                        else
                        {
                            item = new ListViewItem(file.Name);
                        }
                        item.Tag = file.FullName;

                        // Icons are cached per extension. .exe files are always looked up again so
                        // each keeps its own icon, and .lnk files are looked up but never stored,
                        // for the same reason.
                        if (extension != ".exe" && fileTypes.ContainsKey(extension))
                        {
                            item.ImageIndex = (int)fileTypes[extension];
                        }
                        else
                        {
                            // The shell fills fileInfo.hIcon with a small icon handle for the
                            // file. ToBitmap makes a managed copy before DestroyIcon frees the
                            // handle, so the image list keeps a valid picture.
                            Win32.SHGetFileInfo(file.FullName, 0, ref fileInfo, (uint)Marshal.SizeOf(fileInfo), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            Icon fileIcon = Icon.FromHandle(fileInfo.hIcon);
                            Bitmap icon = fileIcon.ToBitmap();
                            Win32.DestroyIcon(fileInfo.hIcon);
                            images.Images.Add(icon);
                            if (extension != ".exe" && extension != ".lnk")
                            {
                                // The index is Count - 1 because the icon was just appended.
                                fileTypes.Add(extension, images.Images.Count - 1);
                            }
                            item.ImageIndex = images.Images.Count - 1;
                        }

                        // Sizes are shown in whole KB. A length above zero but under 1024 bytes is
                        // raised to 1 so small files don't read as 0 KB, empty files stay at 0,
                        // and 2048 bytes shows as 2 KB. N0 inserts the current culture's group
                        // separators.
                        float fileSize = file.Length;
                        fileSize /= 1024;

                        if (fileSize < 1 && fileSize > 0)
                        {
                            fileSize = 1;
                        }

                        item.SubItems.Add(string.Format("{0:N0} KB", fileSize));
                        // Drops the last three characters of the culture's date-time text. Where
                        // the time ends in ':ss' this removes the seconds; other formats lose
                        // other characters.
                        string time = file.LastWriteTime.ToString();
                        time = time.Substring(0, time.Length - 3);
                        item.SubItems.Add(time);

                        if (file.FullName == lastSelectedPath)
                        {
                            lastSelectedFocused = true;
                            item.Selected = true;
                        }

                        view.Items.Add(item);
                    }
                }
                catch
                {
                    // Falls back to the drive list of the same pane. This method never touches the
                    // path box, so the box keeps whatever the caller put there.
                    MessageBoxEx.Show(this, "Unable to show the directories.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    BuildFileList("", view, images, lastSelectedPath);
                }

                view.Columns[1].Text = "Size";
                view.Columns[2].Text = "Date";
                view.EndUpdate();
            }

            ResizeViewColumns(view);
            this.Cursor = Cursors.Default;
            view.EndUpdate();
        }

        private void ResizeViewColumns(ListView view)
        {
        }

        private void toolStripButton4_Click(object sender, EventArgs e)
        {

        }

        private void toolStripButton5_Click(object sender, EventArgs e)
        {

        }

        private void toolStripButton3_Click(object sender, EventArgs e)
        {
        }

        private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Quits only the connections that are live before saving. SaveSettings runs even when
            // neither pane was connected, so every close that reaches here rewrites both settings
            // files.
            if (leftXboxConnection != null && leftXboxConnection.FTPConnection != null && leftXboxConnection.FTPConnection.Connected == true)
            {
                leftXboxConnection.Quit();
            }

            if (rightXboxConnection != null && rightXboxConnection.FTPConnection != null && rightXboxConnection.FTPConnection.Connected == true)
            {
                rightXboxConnection.Quit();
            }

            SaveSettings();
        }

        /// <summary>
        /// Determines if we're browsing the left local computer.
        /// </summary>
        /// <returns>true if local directory is being browsed, false otherwise</returns>
        private bool BrowsingLocalLeft()
        {
            // A connection object that was created but never connected, or has since dropped,
            // counts as local browsing.
            if (leftXboxConnection.FTPConnection != null && leftXboxConnection.FTPConnection.Connected == true)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines if we're browsing the right local computer.
        /// </summary>
        /// <returns>true if local directory is being browsed, false otherwise</returns>
        private bool BrowsingLocalRight()
        {
            if (rightXboxConnection.FTPConnection != null && rightXboxConnection.FTPConnection.Connected == true)
            {
                return false;
            }
            return true;
        }

        #region ToolbarButtons

        /// <summary>
        /// Gets or sets the left path.
        /// </summary>
        /// <value>The left path.</value>
        private string LeftPath
        {
            get
            {
                // The path box is also the pane's current path. An empty value means the drive
                // list, and the toolbar and context-menu rules test its length.
                return txtLeftPath.Text;
            }
            set
            {
                txtLeftPath.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the right path.
        /// </summary>
        /// <value>The right path.</value>
        private string RightPath
        {
            get
            {
                return txtRightPath.Text;
            }
            set
            {
                txtRightPath.Text = value;
            }
        }

        /// <summary>
        /// Sets the left toolbar buttons.
        /// </summary>
        private void SetLeftToolbarButtons()
        {
            // Disable all of them!
            tbtnConnect.Enabled = false;
            tbtnDisconnect.Enabled = false;
            tbtnCreate.Enabled = false;
            tbtnExtract.Enabled = false;
            tbtnUpload.Enabled = false;
            tbtnDownload.Enabled = false;

            // Connect and Disconnect follow only the state of the left connection.
            if (BrowsingLocalLeft())
            {
                tbtnConnect.Enabled = true;
            }
            else
            {
                tbtnDisconnect.Enabled = true;
            }

            // With no selection, only Connect or Disconnect can end up enabled.
            if (lvwLeft.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewItem item = lvwLeft.SelectedItems[0];
            // An .iso is recognized by its name alone, ignoring case. This branch always returns,
            // so the general file and folder rules below never apply to it.
            if (item != null && item.Text.ToLower().EndsWith(".iso"))
            {
                //
                // Right local
                if (BrowsingLocalRight())
                {
                    // A right path longer than two characters means the right pane shows a folder
                    // or a drive root such as C:\, not the drive list, so there is a local place
                    // to write to. With both panes local the .iso can be extracted there; with the
                    // left pane on an Xbox it can be downloaded there.
                    if (RightPath.Length > 2)
                    {
                        if (BrowsingLocalLeft())
                        {
                            tbtnExtract.Enabled = true;
                        }
                        else
                        {
                            tbtnDownload.Enabled = true;
                        }
                    }
                }
                //
                // Right xbox
                else
                {
                    // With the right pane on an Xbox, a local .iso can be extracted onto it or
                    // uploaded as a file, but only where the right connection reports the current
                    // directory as writable.
                    if (BrowsingLocalLeft())
                    {
                        if (rightXboxConnection.AllowedToWriteInCurrentDirectory())
                        {
                            tbtnExtract.Enabled = true;
                            tbtnUpload.Enabled = true;
                        }
                    }
                }
                return;
            }
            else if (item != null && item.ImageIndex != 14 && RightPath != "" && LeftPath != "")
            {
                //
                // Download from xbox
                if (!BrowsingLocalLeft() && BrowsingLocalRight() && item.ImageIndex != Constants.IMAGEINDEX_FOLDER)
                {
                    // This rule covers any other entry except '..', and needs both path boxes set.
                    // A left Xbox file that is not a folder can be downloaded into the local right
                    // pane. A left local file or folder can be uploaded to a writable right Xbox
                    // directory.
                    tbtnDownload.Enabled = true;
                }
                //
                // Upload to xbox
                else if (!BrowsingLocalRight() && BrowsingLocalLeft() && rightXboxConnection.AllowedToWriteInCurrentDirectory())
                {
                    tbtnUpload.Enabled = true;
                }
            }

            // This rule covers folders on the left when the right pane is local. A folder on an
            // Xbox can be downloaded. A local folder can be packed into an xISO, but only when the
            // right path is set and is not the folder itself.
            if (item != null && item.ImageIndex == Constants.IMAGEINDEX_FOLDER && BrowsingLocalRight() == true)
            {
                if (BrowsingLocalLeft() == false)
                {
                    if (RightPath.Length != 0)
                        tbtnDownload.Enabled = true;
                }
                else
                {
                    // Comparing with the folder's Tag keeps the xISO from being written into the
                    // very folder being read when the right pane already shows it.
                    if (RightPath.Length != 0 && RightPath != item.Tag.ToString())
                    {
                        tbtnConnect.Enabled = true;
                        tbtnCreate.Enabled = true;
                    }
                    else
                    {
                        tbtnConnect.Enabled = true;
                        tbtnCreate.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of SetLeftToolbarButtons for a selection in the right pane, with the left pane as
        /// the destination. Unlike the left version, the .iso branch does not return when the left
        /// pane shows a folder, so an .iso also passes through the general file rule. Extracting
        /// onto a left Xbox here requires the right pane to be local.
        /// </summary>
        private void SetRightToolbarButtons()
        {
            // Disable all of them!
            tbtnRightConnect.Enabled = false;
            tbtnRightCreate.Enabled = false;
            tbtnRightExtract.Enabled = false;
            tbtnRightUpload.Enabled = false;
            tbtnRightDownload.Enabled = false;
            tbtnRightDisconnect.Enabled = false;

            if (BrowsingLocalRight() == false)
            {
                tbtnRightDisconnect.Enabled = true;
            }
            else
            {
                tbtnRightConnect.Enabled = true;
            }

            if (lvwRight.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewItem item = lvwRight.SelectedItems[0];
            if (item != null && item.Text.ToLower().EndsWith(".iso"))
            {
                if (BrowsingLocalLeft())
                {
                    // Returns early when the left pane shows the drive list, which also skips the
                    // general rules below.
                    if (LeftPath.Length > 2)
                    {
                        //
                        // Extract local right
                        if (BrowsingLocalRight())
                        {
                            tbtnRightExtract.Enabled = true;
                        }
                        //
                        // Download local left and download from the xbox
                        else
                        {
                            tbtnRightDownload.Enabled = true;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    if (leftXboxConnection.AllowedToWriteInCurrentDirectory())
                    {
                        //
                        // Extract local to xbox 
                        if (BrowsingLocalRight())
                        {
                            tbtnRightExtract.Enabled = true;
                        }
                    }
                }
            }
            // This is the general rule, for every entry except '..', when both paths are set. A
            // right Xbox file that is not a folder can be downloaded into a local left pane. A
            // right local entry can be uploaded to a writable left Xbox directory.
            if (item != null && item.ImageIndex != 14 && LeftPath != "" && RightPath != "")
            {
                //
                // Download from right xbox
                if (BrowsingLocalLeft() && !BrowsingLocalRight() && item.ImageIndex != Constants.IMAGEINDEX_FOLDER)
                {
                    tbtnRightDownload.Enabled = true;
                }
                //
                // Upload to left xbox
                else if (!BrowsingLocalLeft() && BrowsingLocalRight() && leftXboxConnection.AllowedToWriteInCurrentDirectory())
                {
                    tbtnRightUpload.Enabled = true;
                }
            }

            // Right folders with a local left pane: from an Xbox they can be downloaded; locally
            // they can be packed into an xISO in the left folder, unless the left pane is inside
            // that folder.
            if (item != null && item.ImageIndex == Constants.IMAGEINDEX_FOLDER && BrowsingLocalLeft() == true)
            {
                if (BrowsingLocalRight() == false)
                {
                    // Length > 1 excludes a one-character remote path such as '/'.
                    if (LeftPath.Length != 0 && RightPath.Length > 1)
                    {
                        tbtnRightDownload.Enabled = true;
                    }
                }
                else
                {
                    if (LeftPath.Length != 0 && LeftPath != item.Tag.ToString())
                    {
                        tbtnRightCreate.Enabled = true;
                    }
                    else
                    {
                        tbtnRightCreate.Enabled = false;
                    }
                }
            }
        }
        #endregion

        private void lvwRight_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetRightToolbarButtons();           
        }

        /// <summary>
        /// Turns off Extract and Create when the right list loses focus; a later click in either
        /// list recomputes them.
        /// </summary>
        private void lvwRight_Leave(object sender, EventArgs e)
        {
            tbtnRightExtract.Enabled = false;
            tbtnRightCreate.Enabled = false;
        }

        private void lvwRight_Click(object sender, EventArgs e)
        {
            // Both toolbars are recomputed because each toolbar's rules depend on the state of
            // both panes.
            SetRightToolbarButtons();
            SetLeftToolbarButtons();
        }

        /// <summary>
        /// Remote counterpart of BuildFileList. It resets the image list, fileTypes and the default
        /// images in the same way, then lists the directory returned by xbox.GetDirectory. Icons
        /// come from FileIconGetter by file name, since the files are not on this machine, and only
        /// .exe is kept out of the cache, so remote .lnk files share one icon per extension.
        /// Exceptions from the connection are not caught here; the double-click handlers catch them
        /// and disconnect.
        /// </summary>
        private void BuildXboxFileList(MHXbox xbox, string path, ListView view, ImageList images, string lastSelectedPath)
        {
            view.BeginUpdate();
            this.Cursor = Cursors.WaitCursor;

            ListViewItem item = null;
            images.Images.Clear();
            fileTypes.Clear();
            fileTypesImageList = images;

            //
            // Restore the default images!
            foreach (Image imageToAdd in imglDefault.Images)
            {
                images.Images.Add(imageToAdd);
            }

            view.Items.Clear();

            if (path == "")
            {
                // The root view lists '/' without a '..' entry and tags each directory with its
                // path plus a trailing slash.
                MHXboxLib.FTPServer.XboxDirectory dir = xbox.GetDirectory("/");
                foreach (MHXboxLib.FTPServer.XboxDirectory subDirectory in dir.SubDirectories)
                {
                    item = new ListViewItem(subDirectory.Name);
                    item.Tag = subDirectory.Path + "/";
                    item.ImageIndex = Constants.IMAGEINDEX_FOLDER;
                    item.SubItems.Add("");
                    // The comparison uses the directory's Path, not the Tag built on the line
                    // above.
                    if (subDirectory.Path == lastSelectedPath)
                    {
                        item.Selected = true;
                        lastSelectedFocused = true;
                    }

                    view.Items.Add(item);
                }

                foreach (MHXboxLib.FTPServer.XboxFile file in dir.Files)
                {
                    item = new ListViewItem(file.Name);
                    string extension = file.Extension.ToLower();
                    if (extension != ".exe" && fileTypes.ContainsKey(extension))
                    {
                        item.ImageIndex = (int)fileTypes[extension];
                    }
                    else
                    {
                        Icon fileIcon = FileIconGetter.GetSmallIcon(file.Name);
                        images.Images.Add(fileIcon);
                        if (extension != ".exe")
                        {
                            fileTypes.Add(extension, images.Images.Count - 1);
                        }
                        item.ImageIndex = images.Images.Count - 1;
                    }

                    item.Tag = file.Path;

                    float fileSize = file.Size;
                    fileSize /= 1024;

                    if (fileSize < 1 && fileSize > 0)
                    {
                        fileSize = 1;
                    }

                    item.SubItems.Add(string.Format("{0:N0} KB", fileSize));
                    string time = file.ModifiedDate.ToString();
                    time = time.Substring(0, time.Length - 3);
                    item.SubItems.Add(time);

                    view.Items.Add(item);
                }
            }
            else
            {
                MHXboxLib.FTPServer.XboxDirectory dir = xbox.GetDirectory(path);

                // '..' is offered whenever the connection reports a non-empty current directory.
                // Its Tag is the literal "..", which a double-click passes to GetDirectory as the
                // path.
                if (xbox.CurrentDirectory != "")
                {
                    item = new ListViewItem("..");
                    item.ImageIndex = 14;
                    item.Tag = "..";
                    item.SubItems.Add("");
                    view.Items.Add(item);
                }

                foreach (MHXboxLib.FTPServer.XboxDirectory subDirectory in dir.SubDirectories)
                {
                    item = new ListViewItem(subDirectory.Name);
                    item.Tag = subDirectory.Path;
                    item.ImageIndex = Constants.IMAGEINDEX_FOLDER;
                    item.SubItems.Add("");
                    if (subDirectory.Path == lastSelectedPath)
                    {
                        item.Selected = true;
                        lastSelectedFocused = true;
                    }

                    view.Items.Add(item);
                }

                foreach (MHXboxLib.FTPServer.XboxFile file in dir.Files)
                {
                    item = new ListViewItem(file.Name);
                    string extension = file.Extension.ToLower();
                    if (extension != ".exe" && fileTypes.ContainsKey(extension))
                    {
                        item.ImageIndex = (int)fileTypes[extension];
                    }
                    else
                    {
                        Icon fileIcon = FileIconGetter.GetSmallIcon(file.Name);
                        images.Images.Add(fileIcon);
                        if (extension != ".exe")
                        {
                            fileTypes.Add(extension, images.Images.Count - 1);
                        }
                        item.ImageIndex = images.Images.Count - 1;
                    }
                    
                    item.Tag = file.Path;

                    float fileSize = file.Size;
                    fileSize /= 1024;

                    if (fileSize < 1 && fileSize > 0)
                    {
                        fileSize = 1;
                    }

                    item.SubItems.Add(string.Format("{0:N0} KB", fileSize));
                    string modified = file.ModifiedDate.ToString();
                    modified = modified.Substring(0, modified.Length - 3);
                    item.SubItems.Add(modified);

                    view.Items.Add(item);
                }
            }

            view.EndUpdate();
            ResizeViewColumns(view);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Opens the double-clicked entry of the right pane. Entries with image index 14 or less
        /// (My Documents, drives, folders and '..') are navigated: locally by BuildFileList on the
        /// Tag, remotely by BuildXboxFileList, after which the path box takes the connection's
        /// current directory. Local .lnk files are resolved through the Windows Script Host and
        /// followed only when the target is a directory; other files do nothing. The handler reads
        /// SelectedItems[0], so it relies on MultiSelect being off and on the double-click having
        /// selected an item.
        /// </summary>
        private void lvwRight_DoubleClick(object sender, EventArgs e)
        {
            // Reset
            lastSelectedFocused = false;

            if (BrowsingLocalRight())
            {
                if (lvwRight.SelectedItems[0].ImageIndex <= 14)
                {
                    // '..' never becomes the remembered path. The folder just left therefore stays
                    // remembered and is selected again in the parent listing.
                    if (lvwRight.SelectedItems[0].ImageIndex != 14)
                    {
                        lastSelectedPathRight = lvwRight.SelectedItems[0].Tag.ToString();
                    }
                    txtRightPath.Text = lvwRight.SelectedItems[0].Tag.ToString();
                    BuildFileList(lvwRight.SelectedItems[0].Tag.ToString(), lvwRight, imglRight, lastSelectedPathRight);
                }
                else if (lvwRight.SelectedItems[0].Tag.ToString().EndsWith(".lnk"))
                {
                    // The Windows Script Host reads the shortcut file, and TargetPath gives the
                    // path it points to.
                    IWshRuntimeLibrary.IWshShell shell = new IWshRuntimeLibrary.WshShellClass();
                    IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(lvwRight.SelectedItems[0].Tag.ToString());
                    if (Directory.Exists(shortcut.TargetPath))
                    {
                        txtRightPath.Text = shortcut.TargetPath;
                        BuildFileList(shortcut.TargetPath, lvwRight, imglRight, lastSelectedPathRight);
                    }
                }
            }
            else
            {
                try
                {
                    if (lvwRight.SelectedItems[0].ImageIndex <= 14)
                    {
                        if (lvwRight.SelectedItems[0].ImageIndex != 14)
                        {
                            lastSelectedPathRight = lvwRight.SelectedItems[0].Tag.ToString();
                        }
                        BuildXboxFileList(rightXboxConnection, lvwRight.SelectedItems[0].Tag.ToString(), lvwRight, imglRight, lastSelectedPathRight);
                        txtRightPath.Text = rightXboxConnection.CurrentDirectory;
                    }
                }
                catch
                {
                    // Any failure while listing remote content disconnects the right pane and
                    // drops it back to the local drive list.
                    MessageBoxEx.Show(this, "An error occured during the listing of the xbox. Switching to local browsing.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    tbtnRightDisconnect_Click(this, EventArgs.Empty);
                }
            }

            // If the rebuild selected nothing, the first item (usually '..') is selected so the
            // toolbars have an entry to judge. Otherwise the entry that was selected again is
            // scrolled into view.
            if (lvwRight.Items.Count > 0 && lastSelectedFocused == false)
            {
                lvwRight.Items[0].Selected = true;
            }
            else
            {
                lvwRight.SelectedItems[0].EnsureVisible();
            }
            SetRightToolbarButtons();
            SetLeftToolbarButtons();
        }

        /// <summary>
        /// Reports whether any saved connection is free, meaning held by neither pane. It counts
        /// entries whose ID matches leftSelectedIP or rightSelectedIP and compares the count with
        /// the list size. With three entries and only the left pane on ID 2, the count is 1 and the
        /// result is true. With an empty list, the count 0 equals the size and the result is false.
        /// </summary>
        private bool CanEditOrDeleteSettings()
        {
            int numberOfItems = 0;
            int[] selectedIps = new int[] { leftSelectedIP, rightSelectedIP };

            foreach (XboxFTPSetting item in xboxSettings)
            {
                foreach (int i in selectedIps)
                {
                    if (item.ID == i)
                    {
                        numberOfItems++;
                    }
                }
            }
            if (numberOfItems == xboxSettings.Count)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends the fixed commands under the connection entries: a separator and Edit when some
        /// entry is free, a separator when any entry exists, then Add, then Delete when some entry
        /// is free. Edit and Delete get handlers only when the list is not empty. With an empty
        /// list they are not added at all, because CanEditOrDeleteSettings then returns false.
        /// </summary>
        private void AddStandardMenusLeft()
        {
            ToolStripMenuItem menuDelete = new ToolStripMenuItem("Delete");
            ToolStripMenuItem menuEdit = new ToolStripMenuItem("Edit");
            if (xboxSettings.Count > 0)
            {
                menuDelete.Click += new EventHandler(menuLeftXboxDelete_Click);
                menuEdit.Click += new EventHandler(menuLeftXboxEdit_Click);
            }
            else
            {
                menuDelete.Enabled = false;
                menuEdit.Enabled = false;
            }

            bool hasCommands = CanEditOrDeleteSettings();
            if (hasCommands == true)
            {
                this.tbtnConnect.DropDownItems.Add("-");
                this.tbtnConnect.DropDownItems.Add(menuEdit);
            }

            if (xboxSettings.Count > 0)
            {
                this.tbtnConnect.DropDownItems.Add("-");
            }
            this.tbtnConnect.DropDownItems.Add("Add", null, new EventHandler(menuLeftXboxAdd_Click));

            if (hasCommands == true)
            {
                this.tbtnConnect.DropDownItems.Add(menuDelete);
            }
        }

        /// <summary>
        /// Rebuilds the left drop-down from scratch: saved connections sorted by IP, with the one
        /// the left pane holds disabled, then the standard commands. The sort reorders xboxSettings
        /// itself, so GetXboxFTPSetting and SaveSettings see the new order afterwards.
        /// </summary>
        private void BuildLeftXboxList()
        {
            this.tbtnConnect.DropDownItems.Clear();
            xboxSettings.Sort(new XboxSettingComparer());
            foreach (XboxFTPSetting setting in xboxSettings)
            {
                // The menu text is the IP, which menuLeftXbox_Click passes to ConnectToLeftXbox
                // for the lookup.
                ToolStripMenuItem button = new ToolStripMenuItem(setting.IP);
                if (setting.ID == leftSelectedIP)
                {
                    button.Enabled = false;
                }
                button.Click += new EventHandler(menuLeftXbox_Click);
                this.tbtnConnect.DropDownItems.Add(button);
            }
            AddStandardMenusLeft();
        }

        /// <summary>
        /// Same layout as the left commands. The Edit item here also calls menuLeftXboxEdit_Click,
        /// the Edit handler both drop-downs share, while Delete and Add use right-side handlers.
        /// </summary>
        private void AddStandardMenusRight()
        {
            ToolStripMenuItem menuDelete = new ToolStripMenuItem("Delete");
            ToolStripMenuItem menuEdit = new ToolStripMenuItem("Edit");
            if (xboxSettings.Count > 0)
            {
                menuDelete.Click += new EventHandler(menuRightXboxDelete_Click);
                menuEdit.Click += new EventHandler(menuLeftXboxEdit_Click);
            }
            else
            {
                menuDelete.Enabled = false;
                menuEdit.Enabled = false;
            }

            bool hasCommands = CanEditOrDeleteSettings();
            if (hasCommands == true)
            {
                this.tbtnRightConnect.DropDownItems.Add("-");
                this.tbtnRightConnect.DropDownItems.Add(menuEdit);
            }

            if (xboxSettings.Count > 0)
            {
                this.tbtnRightConnect.DropDownItems.Add("-");
            }
            this.tbtnRightConnect.DropDownItems.Add("Add", null, new EventHandler(menuRightXboxAdd_Click));

            if (hasCommands == true)
            {
                this.tbtnRightConnect.DropDownItems.Add(menuDelete);
            }
        }

        /// <summary>
        /// Right-side drop-down rebuilt in the same sorted order; unlike the left one, it leaves
        /// the entry in use enabled.
        /// </summary>
        private void BuildRightXboxList()
        {
            this.tbtnRightConnect.DropDownItems.Clear();
            xboxSettings.Sort(new XboxSettingComparer());
            foreach (XboxFTPSetting setting in xboxSettings)
            {
                this.tbtnRightConnect.DropDownItems.Add(setting.IP, null, new EventHandler(menuRightXbox_Click));
            }
            AddStandardMenusRight();
        }

        /// <summary>
        /// Renames the edited entry. e.Label is null when the edit is cancelled or left unchanged,
        /// and a blank or identical label does nothing. The new path is the Tag up to the last
        /// occurrence of the old name, followed by the trimmed label: D:\Games\Old renamed to New
        /// gives D:\Games\New. Setting e.CancelEdit puts the old text back when the name is taken
        /// or the rename fails.
        /// </summary>
        private void lvwRight_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (e.Label == null)
            {
                return;
            }

            if (lvwRight.Items[e.Item].Text != e.Label && e.Label.Trim() != "")
            {
                string currentDir = lvwRight.Items[e.Item].Tag.ToString();
                int loc = currentDir.LastIndexOf(lvwRight.Items[e.Item].Text);
                string newName = currentDir.Substring(0, loc);
                newName += e.Label.Trim();

                try
                {
                    if (BrowsingLocalRight())
                    {
                        if (Directory.Exists(newName))
                        {
                            MessageBoxEx.Show(this, "Folder exists already.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.CancelEdit = true;
                            return;
                        }
                        Directory.Move(currentDir, newName);
                    }
                    else if (BrowsingLocalRight() == false)
                    {
                        // The remote existence check and the rename use bare names, so both act
                        // relative to the connection's current directory.
                        if (rightXboxConnection.DirectoryExists(e.Label.Trim()))
                        {
                            MessageBoxEx.Show(this, "Folder exists already.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.CancelEdit = true;
                            return;
                        }
                        rightXboxConnection.RenameDirectory(lvwRight.Items[e.Item].Text, e.Label.Trim());
                    }
                    lvwRight.Items[e.Item].Tag = newName;
                    lvwRight.Items[e.Item].Text = e.Label.Trim();
                }
                catch
                {
                    MessageBoxEx.Show(this, "Unable to rename folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.CancelEdit = true;
                }
            }
        }

        /// <summary>
        /// On a right-click, sets up and shows the right pane's context menu. Every item is first
        /// hidden and enabled; the rules below then show the items that fit the clicked entry and
        /// disable those whose destination is unusable. An .iso also has an index above 14, so it
        /// gets both the .iso items and the file items. Before the menu opens, the left pane is
        /// stored as destination in the shared fields, which the Create, Extract and ISO info items
        /// read. Upload, download, rename and delete read the list's SelectedItems instead.
        /// </summary>
        private void lvwRight_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point mousePosition = new Point(e.X, e.Y);
                extractXISORightMenuItem.Visible = false;
                createXISORightMenuItem.Visible = false;
                uploadRightMenuItem.Visible = false;
                newFolderRightMenuItem.Visible = false;
                isoInfoRightMenuItem.Visible = false;
                renameRightMenuItem.Visible = false;
                deleteRightMenuItem.Visible = false;
                downloadRightMenuItem.Visible = false;

                extractXISORightMenuItem.Enabled = true;
                createXISORightMenuItem.Enabled = true;
                uploadRightMenuItem.Enabled = true;
                newFolderRightMenuItem.Enabled = true;
                isoInfoRightMenuItem.Enabled = true;
                renameRightMenuItem.Enabled = true;
                deleteRightMenuItem.Enabled = true;
                downloadRightMenuItem.Enabled = true;

                ListViewItem clickedItem = lvwRight.GetItemAt(mousePosition.X, mousePosition.Y);
                // New Folder appears only inside a folder, never on the drive list.
                if (RightPath != "")
                {
                    newFolderRightMenuItem.Visible = true;
                }

                if (clickedItem != null && clickedItem.Text.ToLower().EndsWith(".iso"))
                {
                    //
                    // Local files
                    if (BrowsingLocalRight())
                    {
                        // ISO info reads a local file, so it is offered only while the right pane
                        // is local.
                        isoInfoRightMenuItem.Visible = true;
                        if (!BrowsingLocalLeft())
                        {
                            // Extracting onto a left Xbox needs a writable current directory
                            // there. With a local left pane, the item is shown but disabled while
                            // the left pane shows the drive list, that is, a path of two
                            // characters or fewer.
                            if (leftXboxConnection.AllowedToWriteInCurrentDirectory())
                            {
                                extractXISORightMenuItem.Visible = true;
                            }
                        }
                        else
                        {
                            if (LeftPath.Length > 2)
                            {
                                extractXISORightMenuItem.Enabled = true;
                                extractXISORightMenuItem.Visible = true;
                            }
                            else
                            {
                                extractXISORightMenuItem.Enabled = false;
                                extractXISORightMenuItem.Visible = true;
                            }
                        }                        
                    }
                    //
                    // Remote files
                    else
                    {
                        // An .iso on the Xbox is shown with Extract disabled. Download is offered
                        // instead, and is enabled only toward a local left folder.
                        extractXISORightMenuItem.Enabled = false;
                        extractXISORightMenuItem.Visible = true;
                        if (BrowsingLocalLeft() && LeftPath.Length > 2)
                        {
                            downloadRightMenuItem.Visible = true;
                        }
                        else
                        {
                            downloadRightMenuItem.Visible = true;
                            downloadRightMenuItem.Enabled = false;
                        }
                    }
                }

                // Rules for files, meaning image index above 14. Upload is offered toward a left
                // Xbox and enabled only where that directory is writable. Download is offered
                // toward a local left folder. With both panes local, Upload is shown but disabled.
                if (clickedItem != null && clickedItem.ImageIndex > 14)
                {
                    deleteRightMenuItem.Visible = true;
                    renameRightMenuItem.Visible = true;
                    if (!BrowsingLocalLeft())
                    {
                        if (BrowsingLocalRight())
                        {
                            if (leftXboxConnection.AllowedToWriteInCurrentDirectory())
                            {
                                uploadRightMenuItem.Visible = true;
                            }
                            else
                            {
                                uploadRightMenuItem.Enabled = false;
                                uploadRightMenuItem.Visible = true;
                            }
                        }
                    }
                    else if(!BrowsingLocalRight())
                    {
                        if (LeftPath.Length > 2)
                        {
                            downloadRightMenuItem.Visible = true;
                        }
                    }
                    else
                    {
                        uploadRightMenuItem.Visible = true;
                        uploadRightMenuItem.Enabled = false;
                    }
                }

                // Rules for folders. Toward a left Xbox, Upload is offered, enabled by
                // writability, and Create is shown disabled. With both panes local, Create is
                // offered and Upload is shown disabled. From a right Xbox toward a local left
                // pane, Download is offered and Create is shown disabled.
                if (clickedItem != null && clickedItem.ImageIndex == Constants.IMAGEINDEX_FOLDER)
                {
                    renameRightMenuItem.Visible = true;
                    deleteRightMenuItem.Visible = true;
                    if (!BrowsingLocalLeft())
                    {
                        if (BrowsingLocalRight())
                        {
                            createXISORightMenuItem.Enabled = false;
                            createXISORightMenuItem.Visible = true;
                            if (leftXboxConnection.AllowedToWriteInCurrentDirectory())
                            {
                                uploadRightMenuItem.Visible = true;
                            }
                            else
                            {
                                uploadRightMenuItem.Enabled = false;
                                uploadRightMenuItem.Visible = true;
                            }
                        }
                    }
                    else if (BrowsingLocalRight())
                    {
                        uploadRightMenuItem.Visible = true;
                        uploadRightMenuItem.Enabled = false;
                        // As on the toolbar, no xISO of a folder is offered while the left pane is
                        // already inside that folder.
                        if (LeftPath.Length != 0 && LeftPath != clickedItem.Tag.ToString())
                        {
                            createXISORightMenuItem.Visible = true;
                        }
                        else
                        {
                            createXISORightMenuItem.Enabled = false;
                            createXISORightMenuItem.Visible = true;
                        }
                    }
                    else
                    {
                        createXISORightMenuItem.Enabled = false;
                        createXISORightMenuItem.Visible = true;
                        if (!BrowsingLocalRight() && LeftPath.Length > 2)
                        {
                            downloadRightMenuItem.Visible = true;
                        }
                        else
                        {
                            downloadRightMenuItem.Visible = true;
                            downloadRightMenuItem.Enabled = false;
                        }
                    }
                }

                // Stored before the menu opens because the menu handlers run later. A click on
                // empty space stores null, and then only New Folder can be visible.
                _selectedItem = clickedItem;

                _destinationPath = LeftPath;
                // Returns null when no saved connection has that ID, as with -1 for a local pane.
                destinationXboxSettings = GetXboxFTPSetting(leftSelectedIP);

                destinationConnection = leftXboxConnection;
                listViewToBeUpdated = lvwLeft;
                imageListToBeUsed = imglLeft;
                
                //
                // Select the item
                if (clickedItem != null)
                {
                    clickedItem.Focused = true;
                }

                // The menu opens at the click point, in the list's own coordinates.
                cmsFolderRight.Show(lvwRight, mousePosition);
            }
        }

        /// <summary>
        /// Linear search by ID; returns null when nothing matches.
        /// </summary>
        private XboxFTPSetting GetXboxFTPSetting(int ID)
        {
            foreach (XboxFTPSetting setting in xboxSettings)
            {
                if (setting.ID == ID)
                {
                    return setting;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches either the IP or the DNSName, so menu text holding either one finds the entry;
        /// the first match in list order wins.
        /// </summary>
        private XboxFTPSetting GetXboxFTPSetting(string IP)
        {
            foreach (XboxFTPSetting setting in xboxSettings)
            {
                if (setting.IP == IP || setting.DNSName == IP)
                {
                    return setting;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the first entry with that ID; an unknown ID leaves the list unchanged.
        /// </summary>
        private void DeleteXboxFTPSetting(int ID)
        {
            for (int n = 0; n < xboxSettings.Count; n++)
            {
                if (xboxSettings[n].ID == ID)
                {
                    xboxSettings.RemoveAt(n);
                    return;
                }
            }
        }

        /// <summary>
        /// Connects the left pane to the saved connection whose IP or DNS name is given.
        /// Application.DoEvents lets the status label repaint before the blocking Connect call. On
        /// success it records the setting's ID, rebuilds both drop-downs so the left one disables
        /// the chosen entry, lists the remote root and swaps the Connect and Disconnect buttons. On
        /// failure it resets the ID to -1 and returns the pane to the local drive list.
        /// </summary>
        private void ConnectToLeftXbox(string IP)
        {
            XboxFTPSetting setting = GetXboxFTPSetting(IP);
            try
            {
                lblStatusLeft.Text = "Connecting to \"" + IP + "\"";
                Application.DoEvents();
                this.Cursor = Cursors.WaitCursor;
                if (leftXboxConnection == null)
                {
                    leftXboxConnection = new MHXbox();
                }
                leftXboxConnection.Connect(setting.IP, setting.PortNumber, setting.UserName, setting.Password);
                lblStatusLeft.Text = "Connected to \"" + IP + "\"";
                Application.DoEvents();
                leftSelectedIP = setting.ID;
                this.Cursor = Cursors.Default;
            }
            catch
            {
                this.Cursor = Cursors.Default;
                MessageBoxEx.Show(this, "Unable to connect to \"" + setting.IP + "\".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                leftSelectedIP = -1;
                BuildFileList("", lvwLeft, imglLeft, lastSelectedPathLeft);
                lblStatusLeft.Text = "Browsing local";
                return;
            }

            BuildLeftXboxList();
            BuildRightXboxList();
            // An empty path takes BuildXboxFileList's root branch, which lists '/' without a '..'
            // entry.
            BuildXboxFileList(leftXboxConnection, "", lvwLeft, imglLeft, lastSelectedPathLeft);
            txtLeftPath.Text = leftXboxConnection.CurrentDirectory;
            tlbLeft.Items[Constants.BUTTONINDEX_CONNECT].Enabled = false;
            tlbLeft.Items[Constants.BUTTONINDEX_DISCONNECT].Enabled = true;
        }

        protected void menuLeftXbox_Click(object sender, EventArgs e)
        {
            ConnectToLeftXbox(((ToolStripMenuItem)sender).Text);
        }

        /// <summary>
        /// Right-side connect. It always replaces rightXboxConnection with a new MHXbox before
        /// connecting, and it leaves the drop-downs unchanged. It lists "/" rather than "", which
        /// goes through the non-root branch where '..' appears whenever CurrentDirectory is not
        /// empty. Both toolbars are recomputed at the end, because the left pane's upload and
        /// extract rules depend on the right connection.
        /// </summary>
        private void ConnectToRightXbox(string IP)
        {
            XboxFTPSetting setting = GetXboxFTPSetting(IP);
            try
            {
                lblStatusRight.Text = "Connecting to \"" + IP + "\"";
                Application.DoEvents();
                this.Cursor = Cursors.WaitCursor;
                if (rightXboxConnection == null)
                {
                    rightXboxConnection = new MHXbox();
                }
                rightXboxConnection = new MHXbox();
                rightXboxConnection.Connect(setting.IP, setting.PortNumber, setting.UserName, setting.Password);
                lblStatusRight.Text = "Connected to \"" + IP + "\"";
                Application.DoEvents();
                rightSelectedIP = setting.ID;
                this.Cursor = Cursors.Default;
            }
            catch
            {
                rightSelectedIP = -1;
                this.Cursor = Cursors.Default;
                MessageBoxEx.Show(this, "Unable to connect to \"" + setting.IP + "\".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                BuildFileList("", lvwRight, imglRight, lastSelectedPathRight);
                lblStatusRight.Text = "Browsing local";
                return;
            }

            BuildXboxFileList(rightXboxConnection, "/", lvwRight, imglRight, lastSelectedPathRight);
            txtRightPath.Text = rightXboxConnection.CurrentDirectory;
            tlbRight.Items[Constants.BUTTONINDEX_CONNECT].Enabled = false;
            tlbRight.Items[Constants.BUTTONINDEX_DISCONNECT].Enabled = true;

            SetLeftToolbarButtons();
            SetRightToolbarButtons();
        }

        protected void menuRightXbox_Click(object sender, EventArgs e)
        {
            ConnectToRightXbox(((ToolStripMenuItem)sender).Text);
        }

        
        
        /// <summary>
        /// Deletes a saved connection chosen in a selection dialog that receives the IDs both panes
        /// hold. A setting held by the right pane is refused. Only a Yes answer deletes, after
        /// which both drop-downs are rebuilt so the entry disappears from each.
        /// </summary>
        protected void menuLeftXboxDelete_Click(object sender, EventArgs e)
        {
            frmSelectXboxSettingToEdit form = new frmSelectXboxSettingToEdit();
            form.Question = "To be deleted";
            if (form.SelectXboxSetting(xboxSettings, new int[] { leftSelectedIP, rightSelectedIP }) == DialogResult.OK)
            {
                if (rightSelectedIP == form.SelectedID)
                {
                    MessageBoxEx.Show(this, "Unable to delete the settings, because there is an active connection to this IP address.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (MessageBoxEx.Show(this, "Are you sure you want to delete the settings for \"" + form.SelectedIP + "\"?", "Delete", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    DeleteXboxFTPSetting(form.SelectedID);
                    BuildLeftXboxList();
                    BuildRightXboxList();
                }
            }
        }

        /// <summary>
        /// Mirror of menuLeftXboxDelete_Click that refuses a setting held by the left pane.
        /// </summary>
        protected void menuRightXboxDelete_Click(object sender, EventArgs e)
        {
            frmSelectXboxSettingToEdit form = new frmSelectXboxSettingToEdit();
            form.Question = "To be deleted";
            if (form.SelectXboxSetting(xboxSettings, new int[] { leftSelectedIP, rightSelectedIP }) == DialogResult.OK)
            {
                if (leftSelectedIP == form.SelectedID)
                {
                    MessageBoxEx.Show(this, "Unable to delete the settings, because there is an active connection to this IP address.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (MessageBoxEx.Show(this, "Are you sure you want to delete the settings for \"" + form.SelectedIP + "\"?", "Delete", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    DeleteXboxFTPSetting(form.SelectedID);
                    BuildLeftXboxList();
                    BuildRightXboxList();
                }
            }
        }

        /// <summary>
        /// Returns true when another entry already has this IP. The ID excludes the entry being
        /// edited, and -1, which GetNewXboxID never issues, excludes nothing. Only IP is compared,
        /// exactly and with case, and DNSName is not compared.
        /// </summary>
        private bool XboxSettingsExists(string IP, int ID)
        {
            foreach (XboxFTPSetting setting in xboxSettings)
            {
                if (setting.IP == IP && setting.ID != ID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns one more than the highest ID in use: 1 for an empty list, 5 for IDs 1 and 4. No
        /// lower ID is reused while a higher one exists, but after the highest is deleted its
        /// number can be issued again.
        /// </summary>
        private int GetNewXboxID()
        {
            int id = 0;
            foreach (XboxFTPSetting setting in xboxSettings)
            {
                if (setting.ID > id)
                {
                    id = setting.ID;
                }
            }
            id++;
            return id;
        }

        /// <summary>
        /// Shows the settings dialog and appends a new entry unless its IP is already listed. Both
        /// drop-downs are rebuilt whatever the outcome, including when the dialog is cancelled.
        /// </summary>
        private void AddXboxSettings()
        {
            frmXboxSettings form = new frmXboxSettings();
            if (form.ShowDialog() == DialogResult.OK)
            {
                int id = GetNewXboxID();
                if (XboxSettingsExists(form.IPAddress, -1))
                {
                    MessageBoxEx.Show(this, "The address exists in the list already.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                XboxFTPSetting setting = new XboxFTPSetting();
                setting.ID = id;
                setting.IP = form.IPAddress;
                setting.PortNumber = form.PortNumber;
                setting.UserName = form.UserName;
                setting.Password = form.Password;
                xboxSettings.Add(setting);
            }

            BuildLeftXboxList();
            BuildRightXboxList();
        }

        protected void menuLeftXboxAdd_Click(object sender, EventArgs e)
        {
            AddXboxSettings();
        }

        /// <summary>
        /// Opens the dialog filled from the entry found by IP or DNS name. On OK it writes the new
        /// values back into that same object, unless another entry already has the new IP. It
        /// returns the entry's IP after the edit, which is unchanged when the dialog is cancelled
        /// or the duplicate check fails.
        /// </summary>
        private string EditXboxSetting(string IP)
        {
            frmXboxSettings form = new frmXboxSettings();
            XboxFTPSetting setting = GetXboxFTPSetting(IP);
            form.IPAddress = IP;
            form.PortNumber = setting.PortNumber;
            form.UserName = setting.UserName;
            form.Password = setting.Password;
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (XboxSettingsExists(form.IPAddress, setting.ID))
                {
                    MessageBoxEx.Show(this, "The address exists in the list already.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    setting.IP = form.IPAddress;
                    setting.Password = form.Password;
                    setting.UserName = form.UserName;
                    setting.PortNumber = form.PortNumber;
                }
            }
            return setting.IP;
        }

        /// <summary>
        /// Handles the Edit item of both drop-downs. It refuses a setting held by the right pane,
        /// edits the chosen one, and rebuilds both menus so a changed IP shows up.
        /// </summary>
        protected void menuLeftXboxEdit_Click(object sender, EventArgs e)
        {
            frmSelectXboxSettingToEdit form = new frmSelectXboxSettingToEdit();
            form.Question = "To be edited";
            if (form.SelectXboxSetting(xboxSettings, new int[] { leftSelectedIP, rightSelectedIP }) == DialogResult.OK)
            {
                if (rightSelectedIP == form.SelectedID)
                {
                    MessageBoxEx.Show(this, "Unable to edit this settings, because there is an active connection to this address.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                EditXboxSetting(form.SelectedIP);
                BuildLeftXboxList();
                BuildRightXboxList();
            }
        }

        protected void menuRightXboxAdd_Click(object sender, EventArgs e)
        {
            AddXboxSettings();
        }

        /// <summary>
        /// Quits the right connection and returns the pane to the local drive list. It clears the
        /// path box and rightSelectedIP so that the drop-downs and toolbars treat the pane as
        /// local. Both drop-downs and both toolbars are rebuilt because their rules depend on the
        /// right pane's state. lvwRight_DoubleClick also calls this when a remote listing fails.
        /// Any exception is reported in a message box.
        /// </summary>
        private void tbtnRightDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                rightXboxConnection.Quit();
                lvwRight.Items.Clear();
                this.RightPath = "";
                rightSelectedIP = -1;
                tlbRight.Items[Constants.BUTTONINDEX_CONNECT].Enabled = true;
                tlbRight.Items[Constants.BUTTONINDEX_DISCONNECT].Enabled = false;
                BuildFileList("", lvwRight, imglRight, "");
                lblStatusRight.Text = "Browsing local";
                lvwRight.EndUpdate();

                BuildLeftXboxList();
                BuildRightXboxList();
                SetLeftToolbarButtons();
                SetRightToolbarButtons();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Mirror of lvwRight_MouseDown for the left pane, which stores the right pane as
        /// destination in the shared fields before showing cmsFolderLeft.
        /// </summary>
        private void lvwLeft_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point mousePosition = new Point(e.X, e.Y);
                extractXISOLeftMenuItem.Visible = false;
                createXISOLeftMenuItem.Visible = false;
                uploadLeftMenuItem.Visible = false;
                newFolderLeftMenuItem.Visible = false;
                isoInfoLeftMenuItem.Visible = false;
                renameLeftMenuItem.Visible = false;
                deleteLeftMenuItem.Visible = false;
                downloadLeftMenuItem.Visible = false;

                extractXISOLeftMenuItem.Enabled = true;
                createXISOLeftMenuItem.Enabled = true;
                uploadLeftMenuItem.Enabled = true;
                newFolderLeftMenuItem.Enabled = true;
                isoInfoLeftMenuItem.Enabled = true;
                renameLeftMenuItem.Enabled = true;
                deleteLeftMenuItem.Enabled = true;
                downloadLeftMenuItem.Enabled = true;

                ListViewItem clickedItem = lvwLeft.GetItemAt(mousePosition.X, mousePosition.Y);
                if (LeftPath != "")
                {
                    newFolderLeftMenuItem.Visible = true;
                }

                if (clickedItem != null && clickedItem.Text.ToLower().EndsWith(".iso"))
                {
                    //
                    // Local files
                    if (BrowsingLocalLeft())
                    {
                        isoInfoLeftMenuItem.Visible = true;
                        if (!BrowsingLocalRight())
                        {
                            // Extracting onto a right Xbox needs a writable current directory
                            // there. With a local right pane, the item stays disabled while that
                            // pane shows the drive list.
                            if (rightXboxConnection.AllowedToWriteInCurrentDirectory())
                            {
                                extractXISOLeftMenuItem.Visible = true;
                            }
                        }
                        else
                        {
                            if (RightPath.Length > 2)
                            {
                                extractXISOLeftMenuItem.Enabled = true;
                                extractXISOLeftMenuItem.Visible = true;
                            }
                            else
                            {
                                extractXISOLeftMenuItem.Enabled = false;
                                extractXISOLeftMenuItem.Visible = true;
                            }
                        }                        
                    }
                    //
                    // Remote files
                    else
                    {
                        // A remote .iso on the left cannot be extracted directly. Download is
                        // offered instead, enabled only toward a local right folder.
                        extractXISOLeftMenuItem.Enabled = false;
                        extractXISOLeftMenuItem.Visible = true;
                        if (BrowsingLocalRight() && RightPath.Length > 2)
                        {
                            downloadLeftMenuItem.Visible = true;
                        }
                        else
                        {
                            downloadLeftMenuItem.Visible = true;
                            downloadLeftMenuItem.Enabled = false;
                        }
                    }
                }

                // Files on the left: Upload toward a right Xbox, enabled by writability; Download
                // from a left Xbox into a local right folder; Upload shown disabled when both
                // panes are local.
                if (clickedItem != null && clickedItem.ImageIndex > 14)
                {
                    deleteLeftMenuItem.Visible = true;
                    renameLeftMenuItem.Visible = true;
                    if (!BrowsingLocalRight())
                    {
                        if (BrowsingLocalLeft())
                        {
                            if (rightXboxConnection.AllowedToWriteInCurrentDirectory())
                            {
                                uploadLeftMenuItem.Visible = true;
                            }
                            else
                            {
                                uploadLeftMenuItem.Enabled = false;
                                uploadLeftMenuItem.Visible = true;
                            }
                        }
                    }
                    else if (!BrowsingLocalLeft())
                    {
                        if (RightPath.Length > 2)
                        {
                            downloadLeftMenuItem.Visible = true;
                        }
                    }
                    else
                    {
                        uploadLeftMenuItem.Visible = true;
                        uploadLeftMenuItem.Enabled = false;
                    }
                }

                // Folders on the left follow the same three cases as the right pane, with left and
                // right swapped.
                if (clickedItem != null && clickedItem.ImageIndex == Constants.IMAGEINDEX_FOLDER)
                {
                    renameLeftMenuItem.Visible = true;
                    deleteLeftMenuItem.Visible = true;
                    if (!BrowsingLocalRight())
                    {
                        if (BrowsingLocalLeft())
                        {
                            createXISOLeftMenuItem.Enabled = false;
                            createXISOLeftMenuItem.Visible = true;
                            if (rightXboxConnection.AllowedToWriteInCurrentDirectory())
                            {
                                uploadLeftMenuItem.Visible = true;
                            }
                            else
                            {
                                uploadLeftMenuItem.Enabled = false;
                                uploadLeftMenuItem.Visible = true;
                            }
                        }
                    }
                    else if (BrowsingLocalLeft())
                    {
                        uploadLeftMenuItem.Visible = true;
                        uploadLeftMenuItem.Enabled = false;
                        // No xISO is offered when the right pane is already inside the clicked
                        // folder.
                        if (RightPath.Length != 0 && RightPath != clickedItem.Tag.ToString())
                        {
                            createXISOLeftMenuItem.Visible = true;
                        }
                        else
                        {
                            createXISOLeftMenuItem.Enabled = false;
                            createXISOLeftMenuItem.Visible = true;
                        }
                    }
                    else
                    {
                        createXISOLeftMenuItem.Enabled = false;
                        createXISOLeftMenuItem.Visible = true;
                        if (!BrowsingLocalLeft() && RightPath.Length > 2)
                        {
                            downloadLeftMenuItem.Visible = true;
                        }
                        else
                        {
                            downloadLeftMenuItem.Visible = true;
                            downloadLeftMenuItem.Enabled = false;
                        }
                    }
                }

                // A click on empty space stores null here, which leaves only New Folder visible.
                _selectedItem = clickedItem;

                _destinationPath = RightPath;

                destinationXboxSettings = GetXboxFTPSetting(rightSelectedIP);

                destinationConnection = rightXboxConnection;
                listViewToBeUpdated = lvwRight;
                imageListToBeUsed = imglRight;

                //
                // Select the item
                if (clickedItem != null)
                {
                    clickedItem.Focused = true;
                }

                cmsFolderLeft.Show(lvwLeft, mousePosition);
            }
        }

        /// <summary>
        /// Turns off Extract and Create when the left list loses focus; a later click in either
        /// list recomputes them.
        /// </summary>
        private void lvwLeft_Leave(object sender, EventArgs e)
        {
            tbtnExtract.Enabled = false;
            tbtnCreate.Enabled = false;
        }


        /// <summary>
        /// Set by BuildFileList and BuildXboxFileList when they select lastSelectedPath again. The
        /// double-click handlers clear it before a rebuild and read it afterwards to choose between
        /// selecting the first item and scrolling to the reselected one.
        /// </summary>
        bool lastSelectedFocused;
        /// <summary>
        /// Mirror of lvwRight_DoubleClick for the left pane. When a remote listing fails it calls
        /// btnLeftDisconnect_Click.
        /// </summary>
        private void lvwLeft_DoubleClick(object sender, EventArgs e)
        {
            // Reset
            lastSelectedFocused = false;

            if (BrowsingLocalLeft())
            {
                if (lvwLeft.SelectedItems[0].ImageIndex <= 14)
                {
                    txtLeftPath.Text = lvwLeft.SelectedItems[0].Tag.ToString();
                    if (lvwLeft.SelectedItems[0].ImageIndex != 14)
                    {
                        lastSelectedPathLeft = lvwLeft.SelectedItems[0].Tag.ToString();
                    }
                    BuildFileList(lvwLeft.SelectedItems[0].Tag.ToString(), lvwLeft, imglLeft, lastSelectedPathLeft);
                }
                else if (lvwLeft.SelectedItems[0].Tag.ToString().EndsWith(".lnk"))
                {
                    IWshRuntimeLibrary.IWshShell shell = new IWshRuntimeLibrary.WshShellClass();
                    IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(lvwLeft.SelectedItems[0].Tag.ToString());
                   if (Directory.Exists(shortcut.TargetPath))
                    {
                       txtLeftPath.Text = shortcut.TargetPath;
                       BuildFileList(shortcut.TargetPath, lvwLeft, imglLeft, lastSelectedPathLeft);
                    }
                }
            }
            else
            {
                try
                {
                    if (lvwLeft.SelectedItems[0].ImageIndex <= 14)
                    {
                        if (lvwLeft.SelectedItems[0].ImageIndex != 14)
                        {
                            lastSelectedPathLeft = lvwLeft.SelectedItems[0].Tag.ToString();
                        }
                        // The Tag is the remote path, or ".." for the parent entry, and
                        // BuildXboxFileList passes it to GetDirectory.
                        BuildXboxFileList(leftXboxConnection, lvwLeft.SelectedItems[0].Tag.ToString(), lvwLeft, imglLeft, lastSelectedPathLeft);
                        txtLeftPath.Text = leftXboxConnection.CurrentDirectory;
                    }
                }
                catch
                {
                    MessageBoxEx.Show(this, "An error occured during the listing of the xbox. Switching to local browsing.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    btnLeftDisconnect_Click(this, EventArgs.Empty);
                    lvwLeft.EndUpdate();
                }
            }

            if (lvwLeft.Items.Count > 0 && lastSelectedFocused == false)
            {
                lvwLeft.Items[0].Selected = true;
            }
            else
            {
                lvwLeft.SelectedItems[0].EnsureVisible();
            }
            SetRightToolbarButtons();
            SetLeftToolbarButtons();
        }

        /// <summary>
        /// Quits the left connection and returns the pane to the local drive list. It resets
        /// leftSelectedIP and the path box first, so the rebuilt drop-downs and toolbars treat the
        /// pane as local. Exceptions are shown in a message box.
        /// </summary>
        private void btnLeftDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                leftXboxConnection.Quit();
                lvwLeft.Items.Clear();
                leftSelectedIP = -1;
                this.LeftPath = "";
                tlbLeft.Items[Constants.BUTTONINDEX_CONNECT].Enabled = true;
                tlbLeft.Items[Constants.BUTTONINDEX_DISCONNECT].Enabled = false;
                BuildFileList("", lvwLeft, imglLeft, "");
                lblStatusLeft.Text = "Browsing local";

                BuildLeftXboxList();
                BuildRightXboxList();
                SetLeftToolbarButtons();
                SetRightToolbarButtons();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void lvwLeft_Click(object sender, EventArgs e)
        {
            SetLeftToolbarButtons();
            SetRightToolbarButtons();
        }

        /// <summary>
        /// Mirror of lvwRight_AfterLabelEdit for the left pane, working against the left connection
        /// when that pane is remote.
        /// </summary>
        private void lvwLeft_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (e.Label == null)
            {
                return;
            }

            if (lvwLeft.Items[e.Item].Text != e.Label && e.Label.Trim() != "")
            {
                string currentDir = lvwLeft.Items[e.Item].Tag.ToString();
                int loc = currentDir.LastIndexOf(lvwLeft.Items[e.Item].Text);
                string newName = currentDir.Substring(0, loc);
                newName += e.Label.Trim();
                
                try
                {
                    if (BrowsingLocalLeft())
                    {
                        if (Directory.Exists(newName))
                        {
                            MessageBoxEx.Show(this, "Folder exists already.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.CancelEdit = true;
                            return;
                        }
                        Directory.Move(currentDir, newName);
                    }
                    else if (BrowsingLocalLeft() == false)
                    {
                        if (leftXboxConnection.DirectoryExists(e.Label.Trim()))
                        {
                            MessageBoxEx.Show(this, "Folder exists already.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            e.CancelEdit = true;
                            return;
                        }
                        leftXboxConnection.RenameDirectory(lvwLeft.Items[e.Item].Text, e.Label.Trim());
                    }
                    lvwLeft.Items[e.Item].Tag = newName;
                    lvwLeft.Items[e.Item].Text = e.Label.Trim();
                }
                catch
                {
                    MessageBoxEx.Show(this, "Unable to rename folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.CancelEdit = true;
                }
            }
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void mnuOptions_Click(object sender, EventArgs e)
        {
            frmSettings form = new frmSettings();
            // Passes the same MHSettings instance that SaveSettings writes when the form closes.
            form.Show(settings);
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            frmAbout form = new frmAbout();
            form.ShowDialog();
        }

        private void toolStripSplitButton1_ButtonClick(object sender, EventArgs e)
        {
        }

        #region Left Toolbar buttons

        private void tbtnDisconnect_Click(object sender, EventArgs e)
        {
            btnLeftDisconnect_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Packs the folder in _selectedItem into an xISO in the local folder _destinationPath,
        /// both filled in by the calling handler. The user names the file, and an existing file of
        /// that name must be confirmed and is deleted first. After a final confirmation,
        /// frmProgress creates the image and the destination pane is relisted. Any answer other
        /// than Yes, or an empty name, stops without change.
        /// </summary>
        private void CreateIso(string lastSelectedPath)
        {
            frmInput form = new frmInput();
            // Suggests the folder's name with .iso appended, so a folder named Backup suggests
            // Backup.iso.
            form.Input = _selectedItem.Text + ".iso";
            if (form.ShowDialog() == DialogResult.OK)
            {
                string filename = form.Input;
                if (filename.Length == 0)
                {
                    return;
                }

                // The extension test ignores case: "backup" becomes "backup.iso", while
                // "BACKUP.ISO" stays as typed.
                if (!filename.ToLower().EndsWith(".iso"))
                {
                    filename += ".iso";
                }
                // The target always joins with a backslash, so this method writes only to local
                // folders; the toolbar enables Create only when the destination pane is local.
                if (File.Exists(_destinationPath + "\\" + filename))
                {
                    if (MessageBoxEx.Show(this, "The file exists already. Do you want to overwrite the file?", "Overwrite", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        try
                        {
                            File.Delete(_destinationPath + "\\" + filename);
                        }
                        catch
                        {
                            MessageBoxEx.Show(this, "The file could not be overwritten.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else 
                    {
                        return;
                    }
                }

                if (MessageBoxEx.Show(this, "Are you sure you want to create a xISO file from the folder \"" + _selectedItem.Tag + "\" and write the xISO to \"" + _destinationPath + "\"?", "Create xISO", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    frmProgress progress = new frmProgress();
                    // The relist passes the caller's remembered path, so an entry matching it in
                    // the destination folder is selected again.
                    progress.CreateISO(_destinationPath + "\\" + filename, _selectedItem.Tag.ToString());
                    BuildFileList(_destinationPath, listViewToBeUpdated, imageListToBeUsed, lastSelectedPath);
                }
            }
        }

        /// <summary>
        /// Stores the right pane as destination in the shared fields, then creates an xISO of the
        /// selected left folder there.
        /// </summary>
        private void tbtnCreate_Click(object sender, EventArgs e)
        {
            _selectedItem = lvwLeft.SelectedItems[0];
            _destinationPath = RightPath;
            destinationXboxSettings = GetXboxFTPSetting(rightSelectedIP);
            destinationConnection = rightXboxConnection;
            listViewToBeUpdated = lvwRight;
            imageListToBeUsed = imglRight;
            CreateIso(lastSelectedPathLeft);
        }
 
        /// <summary>
        /// Extracts the .iso in _selectedItem into a new folder under the local _destinationPath.
        /// It first checks that the file is an Xbox image, then suggests a folder name, asks before
        /// reusing an existing folder, confirms, runs frmExtractIsoProgress, and relists the
        /// destination pane.
        /// </summary>
        private void ExtractIso(string lastSelectedPath)
        {
            XisoInfoClass info = new XisoInfoClass();
            info.xisofilename = _selectedItem.Tag.ToString();
            string gameFolder  = "";
            // GetXbe is compared with the text "1". When it matches, the game folder name is read
            // from inside the image, and any failure of that read is ignored, leaving the
            // suggestion empty so that the file name is used instead.
            if (settings.GetXbe == "1")
            {
                try
                {
                    info.xbe = true;
                    info.getfileiniso();
                    gameFolder = info.GameFolder;
                }
                catch
                {
                }
            }
            else
            {
                info.xbe = false; 
                info.getfileiniso();
            }

            // Checked after either kind of read; a file that is not an Xbox image stops here.
            if (!info.IsAXboxIso)
            {
                MessageBoxEx.Show(this, "File isn't a Xbox iso or it has been corrupted.", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            frmInput form = new frmInput();
            form.Question = "Name:";
            form.QuestionTitle = "Name of folder";
            form.Title = "Extract to";
            FileInfo file = new FileInfo(_selectedItem.Tag.ToString());
            if (string.IsNullOrEmpty(gameFolder))
            {
                // Suggests the file name without its extension, so Game.iso suggests Game.
                form.Input = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
            }
            else
            {
                form.Input = gameFolder;
            }
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (form.Input.Trim() == "")
                {
                    return;
                }

                // The check uses the trimmed name with exactly one backslash between the parts, so
                // C:\Out\ and C:\Out both give C:\Out\Game.
                if (Directory.Exists(_destinationPath.TrimEnd('\\') + "\\" + form.Input.Trim()))
                {
                    if (MessageBoxEx.Show(this, "The folder exists already. Do you want to continue?", "Continue", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                }

                string folder = "Are you sure you want to extract the xISO file to the folder \"" + _destinationPath;
                // Adds a trailing backslash to the shared _destinationPath itself, so for C:\Out
                // both the extraction target and the relist use C:\Out\. Callers enable extraction
                // only when the destination path is longer than two characters, so indexing the
                // last character is valid.
                if (_destinationPath[_destinationPath.Length - 1] != '\\')
                {
                    _destinationPath += "\\";
                    folder += "\\";
                }

                folder += form.Input + "\"?";

                if (MessageBoxEx.Show(this, folder, "Extract xISO", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    frmExtractIsoProgress progress = new frmExtractIsoProgress();
                    progress.ExtractISO(_selectedItem.Tag.ToString(), _destinationPath + form.Input);
                    BuildFileList(_destinationPath, listViewToBeUpdated, imageListToBeUsed, lastSelectedPath);
                }
            }
        }

        /// <summary>
        /// Xbox counterpart of ExtractIso. It runs the same image check and name prompt, but the
        /// target is the destination pane's remote directory through destinationConnection. The '/'
        /// is added only to the confirmation text; the directory and the folder name are passed to
        /// ExtractISO separately, and _destinationPath itself is left unchanged.
        /// </summary>
        private void ExtractIsoToXbox(string lastSelectedPath)
        {
            XisoInfoClass info = new XisoInfoClass();
            info.xisofilename = _selectedItem.Tag.ToString();
            string gameFolder = "";
            if (settings.GetXbe == "1")
            {
                try
                {
                    info.xbe = true;
                    info.getfileiniso();
                    gameFolder = info.GameFolder;
                }
                catch
                {
                }
            }
            else
            {
                info.xbe = false;
                info.getfileiniso();
            }

            if (!info.IsAXboxIso)
            {
                MessageBoxEx.Show(this, "File isn't a Xbox iso  or it has been corrupted.", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            frmInput form = new frmInput();
            form.Question = "Name:";
            form.QuestionTitle = "Name of folder";
            form.Title = "Extract to";
            FileInfo file = new FileInfo(_selectedItem.Tag.ToString());
            if (string.IsNullOrEmpty(gameFolder))
            {
                form.Input = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
            }
            else
            {
                form.Input = gameFolder;
            }
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (form.Input.Trim() == "")
                {
                    return;
                }

                string folder = "Are you sure you want to extract the xISO file to the folder \"" + _destinationPath + "\"";
                if (_destinationPath[_destinationPath.Length - 1] != '/')
                {
                    folder += "/";
                }

                folder += form.Input + "?";

                if (MessageBoxEx.Show(this, folder, "Extract xISO", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    frmExtractIsoProgress progress = new frmExtractIsoProgress();

                    bool isSupported = false;
                    // Boost mode is used only when the connection reports support for it and the
                    // user option is on.
                    if (destinationConnection.BoostModeSupported && settings.UseBoostMode)
                    {
                        isSupported = true;
                    }

                    progress.ExtractISO(_selectedItem.Tag.ToString(), _destinationPath, form.Input, destinationConnection.FTPConnection, isSupported);
                    // Relists the remote destination directory so the new folder shows up.
                    BuildXboxFileList(destinationConnection, _destinationPath, listViewToBeUpdated, imageListToBeUsed, lastSelectedPath);
                }
            }
        }

        /// <summary>
        /// Extracts the .iso selected on the right into the left pane: into a local folder with
        /// ExtractIso, or onto the left Xbox with ExtractIsoToXbox.
        /// </summary>
        private void tbtnRightExtract_Click(object sender, EventArgs e)
        {
            _selectedItem = lvwRight.SelectedItems[0];
            _destinationPath = LeftPath;
            destinationXboxSettings = GetXboxFTPSetting(leftSelectedIP);
            destinationConnection = leftXboxConnection;
            listViewToBeUpdated = lvwLeft;
            imageListToBeUsed = imglLeft;

            if (BrowsingLocalLeft() == true)
            {
                ExtractIso(lastSelectedPathLeft);
            }
            else
            {
                ExtractIsoToXbox("");
            }

            // When both path boxes show the same folder, the extraction changed the right pane's
            // folder as well, so that pane is relisted too.
            if (this.LeftPath == this.RightPath)
            {
                BuildFileList(RightPath, lvwRight, imglRight, lastSelectedPathRight);
            }
        }

        /// <summary>
        /// Mirror of tbtnRightExtract_Click, taking the .iso selected on the left and extracting it
        /// into the right pane.
        /// </summary>
        private void tbtnExtract_Click(object sender, EventArgs e)
        {
            _selectedItem = lvwLeft.SelectedItems[0];
            _destinationPath = RightPath;
            destinationXboxSettings = GetXboxFTPSetting(rightSelectedIP);
            destinationConnection = rightXboxConnection;
            listViewToBeUpdated = lvwRight;
            imageListToBeUsed = imglRight;

            if (BrowsingLocalRight() == true)
            {
                ExtractIso(lastSelectedPathLeft);
            }
            else
            {
                ExtractIsoToXbox(lastSelectedPathLeft);
            }
            if (this.LeftPath == this.RightPath)
            {
                BuildFileList(LeftPath, lvwLeft, imglLeft, lastSelectedPathLeft);
            }
        }

        /// <summary>
        /// Uploads the selected left entry to the right Xbox and adds a matching item to the right
        /// list without relisting it. The remote path joins the connection's current directory and
        /// the entry name with exactly one slash: /E/Apps and Tool give /E/Apps/Tool, and so does
        /// /E/Apps/. An existing remote folder must be confirmed before a folder upload continues.
        /// </summary>
        private void tbtnUpload_Click(object sender, EventArgs e)
        {
            if (lvwLeft.SelectedItems[0].ImageIndex == Constants.IMAGEINDEX_FOLDER)
            {
                string newDir = "";
                if (rightXboxConnection.CurrentDirectory.EndsWith("/"))
                {
                    newDir = rightXboxConnection.CurrentDirectory + lvwLeft.SelectedItems[0].Text;
                }
                else
                {
                    newDir = rightXboxConnection.CurrentDirectory + "/" + lvwLeft.SelectedItems[0].Text;
                }

                if (rightXboxConnection.DirectoryExists(newDir))
                {
                    if (MessageBoxEx.Show(this, "The folder exists already. Do you want to continue?", "Continue", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                }

                frmUploadDirectoryProgress form = new frmUploadDirectoryProgress();
                form.UploadDirectory(lvwLeft.SelectedItems[0].Tag.ToString(), rightXboxConnection);
                ListViewItem item = new ListViewItem(lvwLeft.SelectedItems[0].Text);
                // The new item's Tag is the computed remote path, which later navigation, download
                // and delete use.
                item.Tag = newDir;
                item.ImageIndex = Constants.IMAGEINDEX_FOLDER;
                lvwRight.Items.Add(item);
            }
            else
            {
                frmUploadProgress form = new frmUploadProgress();
                form.UploadFile(lvwLeft.SelectedItems[0].Tag.ToString(), rightXboxConnection);

                FileInfo file = new FileInfo(lvwLeft.SelectedItems[0].Tag.ToString());
                ListViewItem item = new ListViewItem(file.Name);
                // The icon goes straight into imglRight, outside fileTypes, so each upload adds
                // one image. Size and date are taken from the local file that was sent.
                Icon fileIcon = FileIconGetter.GetSmallIcon(file.Name);
                imglRight.Images.Add(fileIcon);
                item.ImageIndex = imglRight.Images.Count - 1;
                float fileSize = file.Length;
                fileSize /= 1024;
                if (fileSize < 1 && fileSize > 0)
                {
                    fileSize = 1;
                }
                item.SubItems.Add(string.Format("{0:N0} KB", fileSize));

                string time = file.LastWriteTime.ToString();
                time = time.Substring(0, time.Length - 3);
                item.SubItems.Add(time);

                string remotePath;
                if (rightXboxConnection.CurrentDirectory.EndsWith("/"))
                {
                    remotePath = rightXboxConnection.CurrentDirectory + lvwLeft.SelectedItems[0].Text;
                }
                else
                {
                    remotePath = rightXboxConnection.CurrentDirectory + "/" + lvwLeft.SelectedItems[0].Text;
                }
                item.Tag = remotePath;

                lvwRight.Items.Add(item);
            }
        }

        /// <summary>
        /// Mirror of tbtnUpload_Click, uploading the selected right entry to the left Xbox and
        /// adding the item to the left list.
        /// </summary>
        private void tbtnRightUpload_Click(object sender, EventArgs e)
        {
            if (lvwRight.SelectedItems[0].ImageIndex == Constants.IMAGEINDEX_FOLDER)
            {
                string newDir = "";
                if (leftXboxConnection.CurrentDirectory.EndsWith("/"))
                {
                    newDir = leftXboxConnection.CurrentDirectory + lvwRight.SelectedItems[0].Text;
                }
                else
                {
                    newDir = leftXboxConnection.CurrentDirectory + "/" + lvwRight.SelectedItems[0].Text;
                }

                if (leftXboxConnection.DirectoryExists(newDir))
                {
                    if (MessageBoxEx.Show(this, "The folder exists already. Do you want to continue?", "Continue", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                }

                frmUploadDirectoryProgress form = new frmUploadDirectoryProgress();
                form.UploadDirectory(lvwRight.SelectedItems[0].Tag.ToString(), leftXboxConnection);
                ListViewItem item = new ListViewItem(lvwRight.SelectedItems[0].Text);
                item.Tag = newDir;
                item.ImageIndex = Constants.IMAGEINDEX_FOLDER;
                lvwLeft.Items.Add(item);
            }
            else
            {
                frmUploadProgress form = new frmUploadProgress();
                form.UploadFile(lvwRight.SelectedItems[0].Tag.ToString(), leftXboxConnection);

                FileInfo file = new FileInfo(lvwRight.SelectedItems[0].Tag.ToString());
                ListViewItem item = new ListViewItem(file.Name);
                Icon fileIcon = FileIconGetter.GetSmallIcon(file.Name);
                imglLeft.Images.Add(fileIcon);
                item.ImageIndex = imglLeft.Images.Count - 1;
                float fileSize = file.Length;
                fileSize /= 1024;
                if (fileSize < 1 && fileSize > 0)
                {
                    fileSize = 1;
                }
                item.SubItems.Add(string.Format("{0:N0} KB", fileSize));

                string time = file.LastWriteTime.ToString();
                time = time.Substring(0, time.Length - 3);
                item.SubItems.Add(time);

                string remotePath;
                if (leftXboxConnection.CurrentDirectory.EndsWith("/"))
                {
                    remotePath = leftXboxConnection.CurrentDirectory + lvwRight.SelectedItems[0].Text;
                }
                else
                {
                    remotePath = leftXboxConnection.CurrentDirectory + "/" + lvwRight.SelectedItems[0].Text;
                }
                item.Tag = remotePath;

                lvwLeft.Items.Add(item);
            }
        }

        /// <summary>
        /// Appends a folder entry for a local path without relisting the pane; used after a
        /// download creates a new folder.
        /// </summary>
        private void AddDirectoryItem(string path, ListView viewToAddTo)
        {
            ListViewItem item;
            DirectoryInfo dir = new DirectoryInfo(path);
            item = new ListViewItem(dir.Name);
            item.Tag = dir.FullName;
            item.ImageIndex = Constants.IMAGEINDEX_FOLDER;
            item.SubItems.Add("");

            viewToAddTo.Items.Add(item);
        }

        /// <summary>
        /// Appends one local file entry the way BuildFileList does, for a file a download has just
        /// written. It reuses fileTypes only when the table belongs to the target image list;
        /// otherwise it clears the table and rebinds it to that list, so icons already in that pane
        /// are added again instead of looked up.
        /// </summary>
        private void AddFileItem(string path, ListView viewToAddTo, ImageList images)
        {
            FileInfo file = new FileInfo(path);
            ListViewItem item = new ListViewItem(file.Name);

            SHFILEINFO fileInfo = new SHFILEINFO();
            string extension = file.Extension.ToLower();
            if (extension == ".lnk")
            {
                item = new ListViewItem(file.Name.Substring(0, file.Name.Length - 4));
            }
            else
            {
                item = new ListViewItem(file.Name);
            }
            item.Tag = file.FullName;

            // A file added to the other pane starts the table again on that pane's image list.
            if (images != fileTypesImageList)
            {
                fileTypes.Clear();
                fileTypesImageList = images;
            }

            if (extension != ".exe" && fileTypes.ContainsKey(extension))
            {
                item.ImageIndex = (int)fileTypes[extension];
            }
            else
            {
                Win32.SHGetFileInfo(file.FullName, 0, ref fileInfo, (uint)Marshal.SizeOf(fileInfo), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                Icon fileIcon = Icon.FromHandle(fileInfo.hIcon);
                images.Images.Add(fileIcon);
                Win32.DestroyIcon(fileInfo.hIcon);
                if (extension != ".exe" && extension != ".lnk")
                {
                    fileTypes.Add(extension, images.Images.Count - 1);
                }
                item.ImageIndex = images.Images.Count - 1;
            }

            float fileSize = file.Length;
            fileSize /= 1024;

            if (fileSize < 1 && fileSize > 0)
            {
                fileSize = 1;
            }

            item.SubItems.Add(string.Format("{0:N0} KB", fileSize));
            string time = file.LastWriteTime.ToString();
            time = time.Substring(0, time.Length - 3);
            item.SubItems.Add(time);
            viewToAddTo.Items.Add(item);
        }

        /// <summary>
        /// Resolves both paths and checks that the path lies under the folder. The folder gets
        /// exactly one trailing separator, so C:\Out matches C:\Out\a.txt but not C:\Outer\a.txt,
        /// and a name whose '..' segments resolve to C:\a.txt is rejected. Case is ignored. Any
        /// exception, such as GetFullPath rejecting an empty folder path, gives false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                string baseFull = System.IO.Path.GetFullPath(folder).TrimEnd('\\', System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                string full = System.IO.Path.GetFullPath(path);
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads the selected left Xbox entry into the local folder shown on the right. The
        /// target must resolve inside RightPath; a name that leaves it, or an empty RightPath,
        /// stops with an error. Folders go through frmDownloadDirectoryProgress into RightPath, and
        /// files through frmDownloadFileProgress to RightPath\name. An existing target needs
        /// confirmation, an existing file is deleted before the download, and a list item is added
        /// only when the target did not exist before.
        /// </summary>
        private void DownloadFromLeftConnection()
        {
            bool isNewFile = true;
            if (!IsInsideFolder(RightPath, RightPath + "\\" + lvwLeft.SelectedItems[0].Text))
            {
                MessageBoxEx.Show(this, "Error downloading file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (lvwLeft.SelectedItems[0].ImageIndex == Constants.IMAGEINDEX_FOLDER)
            {
                try
                {
                    if (Directory.Exists(RightPath + "\\" + lvwLeft.SelectedItems[0].Text))
                    {
                        if (MessageBoxEx.Show(this, "The folder exists already. Do you want to continue?", "Continue", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            return;
                        }
                        isNewFile = false;
                    }
                }
                catch
                {
                    MessageBoxEx.Show(this, "Error downloading folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                frmDownloadDirectoryProgress form = new frmDownloadDirectoryProgress();

                // The remote source joins the left path and the entry name with one slash, so
                // /E/Apps and Tool give /E/Apps/Tool.
                string filePath;
                if (LeftPath.EndsWith("/") == false)
                {
                    filePath = LeftPath + "/";
                }
                else
                {
                    filePath = LeftPath;
                }

                form.DownloadDirectory(filePath + lvwLeft.SelectedItems[0].Text, leftXboxConnection, RightPath);

                if (isNewFile)
                {
                    AddDirectoryItem(RightPath + "\\" + lvwLeft.SelectedItems[0].Text, lvwRight);
                }
            }
            else
            {
                try
                {
                    if (File.Exists(RightPath + "\\" + lvwLeft.SelectedItems[0].Text))
                    {
                        if (MessageBoxEx.Show(this, "The file exists already. Do you want to continue?", "Continue", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            return;
                        }
                        File.Delete(RightPath + "\\" + lvwLeft.SelectedItems[0].Text);
                        isNewFile = false;
                    }

                    frmDownloadFileProgress form = new frmDownloadFileProgress();

                    string filePath;
                    if (LeftPath.EndsWith("/") == false)
                    {
                        filePath = LeftPath + "/";
                    }
                    else
                    {
                        filePath = LeftPath;
                    }

                    form.DownloadFile(filePath + lvwLeft.SelectedItems[0].Text, leftXboxConnection, RightPath + "\\" + lvwLeft.SelectedItems[0].Text);

                    if (isNewFile)
                    {
                        AddFileItem(RightPath + "\\" + lvwLeft.SelectedItems[0].Text, lvwRight, imglRight);
                    }

                }
                catch
                {
                    MessageBoxEx.Show(this, "Error downloading file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            ResizeViewColumns(lvwRight);
        }

        /// <summary>
        /// Mirror of DownloadFromLeftConnection for a right Xbox entry going into the local left
        /// folder. Here the whole transfer sits inside one try.
        /// </summary>
        private void DownloadFromRightConnection()
        {
            bool isNewFile = true;
            if (!IsInsideFolder(LeftPath, LeftPath + "\\" + lvwRight.SelectedItems[0].Text))
            {
                MessageBoxEx.Show(this, "Error downloading file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            try
            {
                if (lvwRight.SelectedItems[0].ImageIndex == Constants.IMAGEINDEX_FOLDER)
                {
                    try
                    {
                        if (Directory.Exists(LeftPath + "\\" + lvwRight.SelectedItems[0].Text))
                        {
                            if (MessageBoxEx.Show(this, "The folder exists already. Do you want to continue?", "Continue", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                            {
                                return;
                            }
                            isNewFile = false;
                        }
                    }
                    catch
                    {
                        MessageBoxEx.Show(this, "Error downloading directory.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    frmDownloadDirectoryProgress form = new frmDownloadDirectoryProgress();

                    string filePath;
                    if (RightPath.EndsWith("/") == false)
                    {
                        filePath = RightPath + "/";
                    }
                    else
                    {
                        filePath = RightPath;
                    }

                    form.DownloadDirectory(filePath + lvwRight.SelectedItems[0].Text, rightXboxConnection, LeftPath);

                    if (isNewFile)
                    {
                        AddDirectoryItem(LeftPath + "\\" + lvwRight.SelectedItems[0].Text, lvwLeft);
                    }
                }
                else
                {
                    if (File.Exists(LeftPath + "\\" + lvwRight.SelectedItems[0].Text))
                    {
                        if (MessageBoxEx.Show(this, "The file exists already. Do you want to continue?", "Continue", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            return;
                        }
                        File.Delete(LeftPath + "\\" + lvwRight.SelectedItems[0].Text);
                        isNewFile = false;
                    }

                    frmDownloadFileProgress form = new frmDownloadFileProgress();

                    string filePath;
                    if (RightPath.EndsWith("/") == false)
                    {
                        filePath = RightPath + "/";
                    }
                    else
                    {
                        filePath = RightPath;
                    }

                    // The remote source is the right path plus the name, and the local target is
                    // the left folder plus a backslash and the name.
                    form.DownloadFile(filePath + lvwRight.SelectedItems[0].Text, rightXboxConnection, LeftPath + "\\" + lvwRight.SelectedItems[0].Text);

                    if (isNewFile)
                    {
                        AddFileItem(LeftPath + "\\" + lvwRight.SelectedItems[0].Text, lvwLeft, imglLeft);
                    }
                }
            }
            catch
            {
                MessageBoxEx.Show(this, "Error downloading file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            ResizeViewColumns(lvwLeft);
        }


        

        private void tbtnRightDownload_Click(object sender, EventArgs e)
        {
            DownloadFromRightConnection();
        }

        private void tbtnDownload_Click(object sender, EventArgs e)
        {
            DownloadFromLeftConnection();
        }

        /// <summary>
        /// Prompts for a name and creates a folder in the pane whose list and path are passed in.
        /// destinationConnection decides where: null means the local disk, otherwise that
        /// connection, and the callers set it just before from the pane's browsing state. Remote
        /// names are passed bare, relative to the connection's current directory, and the new
        /// item's Tag is Path followed by the name with no separator added. The new item is added
        /// and selected without relisting.
        /// </summary>
        private void CreateNewDirectory(ListView list, string Path)
        {
            frmInput form = new frmInput();
            try
            {
                form.Question = "Name:";
                form.QuestionTitle = "Name of folder";
                if (form.ShowDialog() == DialogResult.OK)
                {
                    if (destinationConnection != null)
                    {
                        if (destinationConnection.DirectoryExists(form.Input.Trim()))
                        {
                            MessageBoxEx.Show(this, "Folder exists already.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        
                        try
                        {
                            destinationConnection.CreateDirectory(form.Input.Trim());
                        }
                        catch
                        {
                            MessageBoxEx.Show(this, "Unable to create folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        ListViewItem newFolder = new ListViewItem();
                        newFolder.Text = form.Input.Trim();
                        newFolder.Tag = Path + form.Input.Trim();
                        newFolder.ImageIndex = Constants.IMAGEINDEX_FOLDER;
                        newFolder.Selected = true;
                        list.Items.Add(newFolder);
                    }
                    else
                    {
                        if (Directory.Exists(Path + "\\" + form.Input.Trim()))
                        {
                            MessageBoxEx.Show(this, "Folder exists already.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        // An empty name creates nothing in the local branch.
                        if (form.Input.Trim() != "")
                        {
                            try
                            {
                                Directory.CreateDirectory(Path + "\\" + form.Input.Trim());
                            }
                            catch
                            {
                                MessageBoxEx.Show(this, "Unable to create folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            ListViewItem newFolder = new ListViewItem();
                            newFolder.Text = form.Input.Trim();
                            newFolder.Tag = Path + "\\" + form.Input.Trim();
                            newFolder.ImageIndex = Constants.IMAGEINDEX_FOLDER;
                            newFolder.Selected = true;
                            list.Items.Add(newFolder);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, "Exception: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The right-click stored the left connection in destinationConnection, so it is replaced
        /// here with the right pane's own connection, or null when the pane is local.
        /// </summary>
        private void newFolderRightMenuItem_Click(object sender, EventArgs e)
        {
            if (BrowsingLocalRight())
            {
                destinationConnection = null;
            }
            else
            {
                destinationConnection = rightXboxConnection;
            }
            CreateNewDirectory(lvwRight, RightPath);
        }

        /// <summary>
        /// Deletes the entry shown in view after a Yes answer. _selectedItem decides folder or
        /// file, while the path comes from view.SelectedItems[0], and destinationConnection chooses
        /// remote or local deletion. CalculateTotalItemsDelete picks frmDeleteDirectoryProgress,
        /// which also receives the flag, and otherwise frmDeleteDirectoryCancelOnly. A folder entry
        /// is removed only if the folder no longer exists afterwards, so a cancelled delete keeps
        /// it; a file entry is removed once the delete call returns.
        /// </summary>
        private void DeleteItem(ListView view, string path)
        {
            if (_selectedItem.ImageIndex == Constants.IMAGEINDEX_FOLDER)
            {
                if (MessageBoxEx.Show(this, "Are you sure you want to delete the folder and all it's sub folders?", "Delete", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    if (destinationConnection != null)
                    {
                        try
                        {
                            Cursor = Cursors.WaitCursor;
                            if (settings.CalculateTotalItemsDelete == false)
                            {
                                frmDeleteDirectoryCancelOnly form = new frmDeleteDirectoryCancelOnly();
                                form.DeleteDirectory(view.SelectedItems[0].Tag.ToString(), destinationConnection);
                            }
                            else
                            {
                                frmDeleteDirectoryProgress form = new frmDeleteDirectoryProgress();
                                form.DeleteDirectory(view.SelectedItems[0].Tag.ToString(), destinationConnection, settings.CalculateTotalItemsDelete);
                            }

                            if (destinationConnection.DirectoryExists(view.SelectedItems[0].Tag.ToString()) == false)
                            {
                                view.SelectedItems[0].Remove();
                            }
                            Cursor = Cursors.Default;
                        }
                        catch
                        {
                            Cursor = Cursors.Default;
                            MessageBoxEx.Show(this, "Error deleting the folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        try
                        {
                            Cursor = Cursors.WaitCursor;
                            if (settings.CalculateTotalItemsDelete == false)
                            {
                                frmDeleteDirectoryCancelOnly form = new frmDeleteDirectoryCancelOnly();
                                form.DeleteDirectory(view.SelectedItems[0].Tag.ToString());
                            }
                            else
                            {
                                frmDeleteDirectoryProgress form = new frmDeleteDirectoryProgress();
                                form.DeleteDirectory(view.SelectedItems[0].Tag.ToString(), settings.CalculateTotalItemsDelete);
                            }
                            if (Directory.Exists(view.SelectedItems[0].Tag.ToString()) == false)
                            {
                                view.SelectedItems[0].Remove();
                            }
                            Cursor = Cursors.Default;
                        }
                        catch
                        {
                            Cursor = Cursors.Default;
                            MessageBoxEx.Show(this, "Error deleting the folder.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            else
            {
                if (MessageBoxEx.Show(this, "Are you sure you want to delete the selected file.", "Delete", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    if (destinationConnection != null)
                    {
                        try
                        {
                            Cursor = Cursors.WaitCursor;
                            destinationConnection.DeleteFile(view.SelectedItems[0].Tag.ToString());
                            view.SelectedItems[0].Remove();
                            Cursor = Cursors.Default;
                        }
                        catch
                        {
                            Cursor = Cursors.Default;
                            MessageBoxEx.Show(this, "Error deleting the file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        try
                        {
                            Cursor = Cursors.WaitCursor;
                            File.Delete(view.SelectedItems[0].Tag.ToString());
                            view.SelectedItems[0].Remove();
                            Cursor = Cursors.Default;
                        }
                        catch
                        {
                            Cursor = Cursors.Default;
                            MessageBoxEx.Show(this, "Error deleting the file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Points destinationConnection at the right pane's own connection, or null when local,
        /// replacing the left connection that the right-click stored.
        /// </summary>
        private void deleteRightMenuItem_Click(object sender, EventArgs e)
        {
            if (BrowsingLocalRight())
            {
                destinationConnection = null;
            }
            else
            {
                destinationConnection = rightXboxConnection;
            }
            DeleteItem(lvwRight, RightPath);
        }

        private void renameRightMenuItem_Click(object sender, EventArgs e)
        {
            // Starts label editing; lvwRight_AfterLabelEdit performs the rename when editing ends.
            lvwRight.SelectedItems[0].BeginEdit();
        }

        private void isoInfoRightMenuItem_Click(object sender, EventArgs e)
        {
            frmIsoInfo form = new frmIsoInfo();
            // Reads the local path of the entry stored by lvwRight_MouseDown.
            form.ShowInfo(_selectedItem.Tag.ToString());
        }

        private void downloadRightMenuItem_Click(object sender, EventArgs e)
        {
            DownloadFromRightConnection();
        }

        /// <summary>
        /// Context-menu twin of tbtnRightUpload_Click, uploading the selected right entry to the
        /// left Xbox's current directory.
        /// </summary>
        private void uploadRightMenuItem_Click(object sender, EventArgs e)
        {
            if (lvwRight.SelectedItems[0].ImageIndex == Constants.IMAGEINDEX_FOLDER)
            {
                string newDir = "";
                if (leftXboxConnection.CurrentDirectory.EndsWith("/"))
                {
                    newDir = leftXboxConnection.CurrentDirectory + lvwRight.SelectedItems[0].Text;
                }
                else
                {
                    newDir = leftXboxConnection.CurrentDirectory + "/" + lvwRight.SelectedItems[0].Text;
                }

                if (leftXboxConnection.DirectoryExists(newDir))
                {
                    if (MessageBoxEx.Show(this, "The folder exists already. Do you want to continue?", "Continue", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                }

                frmUploadDirectoryProgress form = new frmUploadDirectoryProgress();
                form.UploadDirectory(lvwRight.SelectedItems[0].Tag.ToString(), leftXboxConnection);
                ListViewItem item = new ListViewItem(lvwRight.SelectedItems[0].Text);
                item.Tag = newDir;
                item.ImageIndex = Constants.IMAGEINDEX_FOLDER;
                lvwLeft.Items.Add(item);
            }
            else
            {
                frmUploadProgress form = new frmUploadProgress();
                form.UploadFile(lvwRight.SelectedItems[0].Tag.ToString(), leftXboxConnection);

                FileInfo file = new FileInfo(lvwRight.SelectedItems[0].Tag.ToString());
                ListViewItem item = new ListViewItem(file.Name);
                Icon fileIcon = FileIconGetter.GetSmallIcon(file.Name);
                imglLeft.Images.Add(fileIcon);
                item.ImageIndex = imglLeft.Images.Count - 1;
                float fileSize = file.Length;
                fileSize /= 1024;
                if (fileSize < 1 && fileSize > 0)
                {
                    fileSize = 1;
                }
                item.SubItems.Add(string.Format("{0:N0} KB", fileSize));

                string time = file.LastWriteTime.ToString();
                time = time.Substring(0, time.Length - 3);
                item.SubItems.Add(time);

                string remotePath;
                if (leftXboxConnection.CurrentDirectory.EndsWith("/"))
                {
                    remotePath = leftXboxConnection.CurrentDirectory + lvwRight.SelectedItems[0].Text;
                }
                else
                {
                    remotePath = leftXboxConnection.CurrentDirectory + "/" + lvwRight.SelectedItems[0].Text;
                }
                item.Tag = remotePath;
                lvwLeft.Items.Add(item);
            }

            ResizeViewColumns(lvwRight);
        }

        /// <summary>
        /// Uses the destination fields stored by lvwRight_MouseDown. It passes an empty remembered
        /// path, so the relisted destination selects nothing again.
        /// </summary>
        private void extractXISORightMenuItem_Click(object sender, EventArgs e)
        {
            if (BrowsingLocalLeft() == true)
            {
                ExtractIso("");
            }
            else
            {
                ExtractIsoToXbox("");
            }
            if (LeftPath == RightPath)
            {
                BuildFileList(RightPath, lvwRight, imglRight, lastSelectedPathRight);
            }
        }
        #endregion

        #region Right Toolbar buttons

        private void createXISORightMenuItem_Click(object sender, EventArgs e)
        {
            // Packs the right-clicked folder into the left folder stored by lvwRight_MouseDown;
            // the empty remembered path selects nothing after the relist.
            CreateIso("");
        }

        /// <summary>
        /// Stores the left pane as destination in the shared fields, then creates an xISO of the
        /// selected right folder there.
        /// </summary>
        private void tbtnRightCreate_Click(object sender, EventArgs e)
        {
            _selectedItem = lvwRight.SelectedItems[0];
            _destinationPath = LeftPath;
            destinationXboxSettings = GetXboxFTPSetting(leftSelectedIP);
            destinationConnection = leftXboxConnection;
            listViewToBeUpdated = lvwLeft;
            imageListToBeUsed = imglLeft;
            CreateIso(lastSelectedPathRight);
        }

        #endregion

        private void createXISOLeftMenuItem_Click(object sender, EventArgs e)
        {
            // Packs the right-clicked left folder into the right folder stored by
            // lvwLeft_MouseDown.
            CreateIso("");
        }

        /// <summary>
        /// Extracts the right-clicked left .iso into the right pane stored by lvwLeft_MouseDown,
        /// locally or onto the right Xbox. The left pane is relisted as well when both show the
        /// same folder.
        /// </summary>
        private void extractXISOLeftMenuItem_Click(object sender, EventArgs e)
        {
            if (BrowsingLocalRight() == true)
            {
                ExtractIso("");
            }
            else
            {
                ExtractIsoToXbox("");
            }
            if (LeftPath == RightPath)
            {
                BuildFileList(LeftPath, lvwLeft, imglLeft, lastSelectedPathLeft);
            }
        }

        /// <summary>
        /// Context-menu twin of tbtnUpload_Click, uploading the selected left entry to the right
        /// Xbox's current directory.
        /// </summary>
        private void uploadLeftMenuItem_Click(object sender, EventArgs e)
        {
            if (lvwLeft.SelectedItems[0].ImageIndex == Constants.IMAGEINDEX_FOLDER)
            {
                string newDir = "";
                if (rightXboxConnection.CurrentDirectory.EndsWith("/"))
                {
                    newDir = rightXboxConnection.CurrentDirectory + lvwLeft.SelectedItems[0].Text;
                }
                else
                {
                    newDir = rightXboxConnection.CurrentDirectory + "/" + lvwLeft.SelectedItems[0].Text;
                }

                if (rightXboxConnection.DirectoryExists(newDir))
                {
                    if (MessageBoxEx.Show(this, "The directory exists already. Do you want to continue?", "Continue", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                }

                frmUploadDirectoryProgress form = new frmUploadDirectoryProgress();
                form.UploadDirectory(lvwLeft.SelectedItems[0].Tag.ToString(), rightXboxConnection);
                ListViewItem item = new ListViewItem(lvwLeft.SelectedItems[0].Text);
                item.Tag = newDir;
                item.ImageIndex = Constants.IMAGEINDEX_FOLDER;
                lvwRight.Items.Add(item);
            }
            else
            {
                frmUploadProgress form = new frmUploadProgress();
                form.UploadFile(lvwLeft.SelectedItems[0].Tag.ToString(), rightXboxConnection);

                FileInfo file = new FileInfo(lvwLeft.SelectedItems[0].Tag.ToString());
                ListViewItem item = new ListViewItem(file.Name);

                Icon fileIcon = FileIconGetter.GetSmallIcon(file.Name);
                imglRight.Images.Add(fileIcon);
                item.ImageIndex = imglRight.Images.Count - 1;
                float fileSize = file.Length;
                fileSize /= 1024;
                if (fileSize < 1 && fileSize > 0)
                {
                    fileSize = 1;
                }
                item.SubItems.Add(string.Format("{0:N0} KB", fileSize));

                string time = file.LastWriteTime.ToString();
                time = time.Substring(0, time.Length - 3);
                item.SubItems.Add(time);

                string remotePath;
                if (rightXboxConnection.CurrentDirectory.EndsWith("/"))
                {
                    remotePath = rightXboxConnection.CurrentDirectory + lvwLeft.SelectedItems[0].Text;
                }
                else
                {
                    remotePath = rightXboxConnection.CurrentDirectory + "/" + lvwLeft.SelectedItems[0].Text;
                }
                item.Tag = remotePath;
                lvwRight.Items.Add(item);
            }

            ResizeViewColumns(lvwRight);
        }

        private void downloadLeftMenuItem_Click(object sender, EventArgs e)
        {
            DownloadFromLeftConnection();
        }

        private void isoInfoLeftMenuItem_Click(object sender, EventArgs e)
        {
            frmIsoInfo form = new frmIsoInfo();
            // Reads the local path of the entry stored by lvwLeft_MouseDown.
            form.ShowInfo(_selectedItem.Tag.ToString());
        }

        private void renameLeftMenuItem_Click(object sender, EventArgs e)
        {
            // Starts label editing; lvwLeft_AfterLabelEdit performs the rename.
            lvwLeft.SelectedItems[0].BeginEdit();
        }

        /// <summary>
        /// Points destinationConnection at the left pane's own connection, or null when local,
        /// replacing the right connection that the right-click stored.
        /// </summary>
        private void deleteLeftMenuItem_Click(object sender, EventArgs e)
        {
            if (BrowsingLocalLeft())
            {
                destinationConnection = null;
            }
            else
            {
                destinationConnection = leftXboxConnection;
            }
            DeleteItem(lvwLeft, LeftPath);
        }

        /// <summary>
        /// As with delete, the connection is reset to the left pane's own before the folder is
        /// created.
        /// </summary>
        private void newFolderLeftMenuItem_Click(object sender, EventArgs e)
        {
            if (BrowsingLocalLeft())
            {
                destinationConnection = null;
            }
            else
            {
                destinationConnection = leftXboxConnection;
            }
            CreateNewDirectory(lvwLeft, LeftPath);
        }

        private void panel4_Paint(object sender, PaintEventArgs e)
        {

        }       
	}
}
