namespace CameraInterface
{
    partial class CameraInterface
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.resetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.snapshot = new System.Windows.Forms.ToolStripMenuItem();
            this.enableDebug = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.serialPort = new System.IO.Ports.SerialPort(this.components);
            this.serialPortMonitor = new System.ComponentModel.BackgroundWorker();
            this.serialPortComs = new System.ComponentModel.BackgroundWorker();
            this.rawDataCapture = new System.ComponentModel.BackgroundWorker();
            this.msTimer = new System.Windows.Forms.Timer(this.components);
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.saveAllWorker = new System.ComponentModel.BackgroundWorker();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.prev = new System.Windows.Forms.Button();
            this.next = new System.Windows.Forms.Button();
            this.del = new System.Windows.Forms.Button();
            this.save = new System.Windows.Forms.Button();
            this.delAll = new System.Windows.Forms.Button();
            this.saveAll = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.imageNum = new System.Windows.Forms.Label();
            this.maxImages = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.imageOptions = new System.Windows.Forms.GroupBox();
            this.taskProgress = new System.Windows.Forms.ProgressBar();
            this.debugConsole = new System.Windows.Forms.GroupBox();
            this.clearDebug = new System.Windows.Forms.Button();
            this.cmdOutput = new System.Windows.Forms.RichTextBox();
            this.cmdBox = new System.Windows.Forms.TextBox();
            this.sendCmd = new System.Windows.Forms.Button();
            this.dispPanel = new System.Windows.Forms.Panel();
            this.startupHelper = new System.ComponentModel.BackgroundWorker();
            this.logoBox = new System.Windows.Forms.PictureBox();
            this.toolStripDropDown1 = new System.Windows.Forms.ToolStripDropDown();
            this.mainMenu.SuspendLayout();
            this.imageOptions.SuspendLayout();
            this.debugConsole.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.resetToolStripMenuItem,
            this.snapshot,
            this.enableDebug,
            this.toolStripComboBox1});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(877, 27);
            this.mainMenu.TabIndex = 27;
            this.mainMenu.Text = "menuStrip1";
            // 
            // resetToolStripMenuItem
            // 
            this.resetToolStripMenuItem.Name = "resetToolStripMenuItem";
            this.resetToolStripMenuItem.Size = new System.Drawing.Size(47, 23);
            this.resetToolStripMenuItem.Text = "Reset";
            this.resetToolStripMenuItem.ToolTipText = "Reset image information for when a new stack is plugged in";
            this.resetToolStripMenuItem.Click += new System.EventHandler(this.resetToolStripMenuItem_Click);
            // 
            // snapshot
            // 
            this.snapshot.Name = "snapshot";
            this.snapshot.Size = new System.Drawing.Size(68, 23);
            this.snapshot.Text = "Snapshot";
            this.snapshot.Click += new System.EventHandler(this.snapshot_Click);
            // 
            // enableDebug
            // 
            this.enableDebug.Name = "enableDebug";
            this.enableDebug.Size = new System.Drawing.Size(54, 23);
            this.enableDebug.Text = "Debug";
            this.enableDebug.Visible = false;
            this.enableDebug.Click += new System.EventHandler(this.enableDebug_Click);
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.toolStripComboBox1.BackColor = System.Drawing.SystemColors.Window;
            this.toolStripComboBox1.Items.AddRange(new object[] {
            "BMP",
            "JPG",
            "RAW"});
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Size = new System.Drawing.Size(75, 23);
            this.toolStripComboBox1.Text = "BMP";
            // 
            // serialPort
            // 
            this.serialPort.BaudRate = 115200;
            this.serialPort.DtrEnable = true;
            this.serialPort.RtsEnable = true;
            // 
            // serialPortMonitor
            // 
            this.serialPortMonitor.WorkerReportsProgress = true;
            this.serialPortMonitor.WorkerSupportsCancellation = true;
            this.serialPortMonitor.DoWork += new System.ComponentModel.DoWorkEventHandler(this.serialPortMonitor_DoWork);
            this.serialPortMonitor.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.serialPortMonitor_ProgressChanged);
            // 
            // serialPortComs
            // 
            this.serialPortComs.DoWork += new System.ComponentModel.DoWorkEventHandler(this.serialPortComs_DoWork);
            // 
            // rawDataCapture
            // 
            this.rawDataCapture.DoWork += new System.ComponentModel.DoWorkEventHandler(this.rawDataCapture_DoWork);
            // 
            // msTimer
            // 
            this.msTimer.Tick += new System.EventHandler(this.msTimer_Tick);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Bitmap Files (*.bmp)|*.bmp|All Files (*.*)|*.*";
            this.saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog_FileOk);
            // 
            // saveAllWorker
            // 
            this.saveAllWorker.WorkerReportsProgress = true;
            this.saveAllWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.saveAllWorker_DoWork);
            this.saveAllWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.saveAllWorker_ProgressChanged);
            this.saveAllWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.saveAllWorker_RunWorkerCompleted);
            // 
            // prev
            // 
            this.prev.Location = new System.Drawing.Point(6, 19);
            this.prev.Name = "prev";
            this.prev.Size = new System.Drawing.Size(100, 25);
            this.prev.TabIndex = 8;
            this.prev.Text = "<< Prev Image";
            this.toolTip.SetToolTip(this.prev, "Previous image saved on unit");
            this.prev.UseVisualStyleBackColor = true;
            this.prev.Click += new System.EventHandler(this.prev_Click);
            // 
            // next
            // 
            this.next.Location = new System.Drawing.Point(112, 19);
            this.next.Name = "next";
            this.next.Size = new System.Drawing.Size(100, 25);
            this.next.TabIndex = 9;
            this.next.Text = "Next Image >>";
            this.toolTip.SetToolTip(this.next, "Next image saved on unit");
            this.next.UseVisualStyleBackColor = true;
            this.next.Click += new System.EventHandler(this.next_Click);
            // 
            // del
            // 
            this.del.Location = new System.Drawing.Point(6, 50);
            this.del.Name = "del";
            this.del.Size = new System.Drawing.Size(206, 25);
            this.del.TabIndex = 12;
            this.del.Text = "Delete";
            this.toolTip.SetToolTip(this.del, "Delete current image from unit");
            this.del.UseVisualStyleBackColor = true;
            this.del.Click += new System.EventHandler(this.del_Click);
            // 
            // save
            // 
            this.save.Location = new System.Drawing.Point(6, 81);
            this.save.Name = "save";
            this.save.Size = new System.Drawing.Size(206, 25);
            this.save.TabIndex = 13;
            this.save.Text = "Save";
            this.toolTip.SetToolTip(this.save, "Save current image to PC");
            this.save.UseVisualStyleBackColor = true;
            this.save.Click += new System.EventHandler(this.save_Click);
            // 
            // delAll
            // 
            this.delAll.Location = new System.Drawing.Point(6, 112);
            this.delAll.Name = "delAll";
            this.delAll.Size = new System.Drawing.Size(206, 25);
            this.delAll.TabIndex = 14;
            this.delAll.Text = "Delete All";
            this.toolTip.SetToolTip(this.delAll, "Delete all images from unit");
            this.delAll.UseVisualStyleBackColor = true;
            this.delAll.Click += new System.EventHandler(this.delAll_Click);
            // 
            // saveAll
            // 
            this.saveAll.Location = new System.Drawing.Point(6, 143);
            this.saveAll.Name = "saveAll";
            this.saveAll.Size = new System.Drawing.Size(206, 25);
            this.saveAll.TabIndex = 15;
            this.saveAll.Text = "Save All";
            this.toolTip.SetToolTip(this.saveAll, "Save all images to PC");
            this.saveAll.UseVisualStyleBackColor = true;
            this.saveAll.Click += new System.EventHandler(this.saveAll_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(96, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(12, 13);
            this.label3.TabIndex = 19;
            this.label3.Text = "/";
            // 
            // imageNum
            // 
            this.imageNum.AutoSize = true;
            this.imageNum.Location = new System.Drawing.Point(62, 30);
            this.imageNum.Name = "imageNum";
            this.imageNum.Size = new System.Drawing.Size(28, 13);
            this.imageNum.TabIndex = 18;
            this.imageNum.Text = "XXX";
            // 
            // maxImages
            // 
            this.maxImages.AutoSize = true;
            this.maxImages.Location = new System.Drawing.Point(114, 30);
            this.maxImages.Name = "maxImages";
            this.maxImages.Size = new System.Drawing.Size(28, 13);
            this.maxImages.TabIndex = 20;
            this.maxImages.Text = "XXX";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 13);
            this.label1.TabIndex = 17;
            this.label1.Text = "Image #";
            // 
            // imageOptions
            // 
            this.imageOptions.Controls.Add(this.saveAll);
            this.imageOptions.Controls.Add(this.taskProgress);
            this.imageOptions.Controls.Add(this.delAll);
            this.imageOptions.Controls.Add(this.save);
            this.imageOptions.Controls.Add(this.del);
            this.imageOptions.Controls.Add(this.next);
            this.imageOptions.Controls.Add(this.prev);
            this.imageOptions.Enabled = false;
            this.imageOptions.Location = new System.Drawing.Point(10, 51);
            this.imageOptions.Name = "imageOptions";
            this.imageOptions.Size = new System.Drawing.Size(219, 208);
            this.imageOptions.TabIndex = 33;
            this.imageOptions.TabStop = false;
            this.imageOptions.Text = "Image Options";
            // 
            // taskProgress
            // 
            this.taskProgress.Location = new System.Drawing.Point(6, 177);
            this.taskProgress.Name = "taskProgress";
            this.taskProgress.Size = new System.Drawing.Size(206, 23);
            this.taskProgress.TabIndex = 32;
            // 
            // debugConsole
            // 
            this.debugConsole.Controls.Add(this.clearDebug);
            this.debugConsole.Controls.Add(this.cmdOutput);
            this.debugConsole.Controls.Add(this.cmdBox);
            this.debugConsole.Controls.Add(this.sendCmd);
            this.debugConsole.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.debugConsole.Enabled = false;
            this.debugConsole.Location = new System.Drawing.Point(0, 506);
            this.debugConsole.Margin = new System.Windows.Forms.Padding(2);
            this.debugConsole.Name = "debugConsole";
            this.debugConsole.Padding = new System.Windows.Forms.Padding(2);
            this.debugConsole.Size = new System.Drawing.Size(877, 196);
            this.debugConsole.TabIndex = 34;
            this.debugConsole.TabStop = false;
            this.debugConsole.Text = "Debug Console";
            this.debugConsole.Visible = false;
            // 
            // clearDebug
            // 
            this.clearDebug.Location = new System.Drawing.Point(790, 13);
            this.clearDebug.Name = "clearDebug";
            this.clearDebug.Size = new System.Drawing.Size(75, 23);
            this.clearDebug.TabIndex = 3;
            this.clearDebug.Text = "Clear";
            this.clearDebug.UseVisualStyleBackColor = true;
            this.clearDebug.Click += new System.EventHandler(this.clearDebug_Click);
            // 
            // cmdOutput
            // 
            this.cmdOutput.Location = new System.Drawing.Point(4, 41);
            this.cmdOutput.Margin = new System.Windows.Forms.Padding(2);
            this.cmdOutput.Name = "cmdOutput";
            this.cmdOutput.Size = new System.Drawing.Size(862, 151);
            this.cmdOutput.TabIndex = 2;
            this.cmdOutput.Text = "";
            // 
            // cmdBox
            // 
            this.cmdBox.Location = new System.Drawing.Point(65, 17);
            this.cmdBox.Margin = new System.Windows.Forms.Padding(2);
            this.cmdBox.Name = "cmdBox";
            this.cmdBox.Size = new System.Drawing.Size(164, 20);
            this.cmdBox.TabIndex = 1;
            // 
            // sendCmd
            // 
            this.sendCmd.Location = new System.Drawing.Point(4, 17);
            this.sendCmd.Margin = new System.Windows.Forms.Padding(2);
            this.sendCmd.Name = "sendCmd";
            this.sendCmd.Size = new System.Drawing.Size(56, 19);
            this.sendCmd.TabIndex = 0;
            this.sendCmd.Text = "Send";
            this.sendCmd.UseVisualStyleBackColor = true;
            this.sendCmd.Click += new System.EventHandler(this.sendCmd_Click);
            // 
            // dispPanel
            // 
            this.dispPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dispPanel.Location = new System.Drawing.Point(235, 27);
            this.dispPanel.Margin = new System.Windows.Forms.Padding(2);
            this.dispPanel.Name = "dispPanel";
            this.dispPanel.Size = new System.Drawing.Size(640, 480);
            this.dispPanel.TabIndex = 7;
            // 
            // startupHelper
            // 
            this.startupHelper.WorkerReportsProgress = true;
            this.startupHelper.DoWork += new System.ComponentModel.DoWorkEventHandler(this.startupHelper_DoWork);
            this.startupHelper.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.startupHelper_ProgressChanged);
            this.startupHelper.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.startupHelper_RunWorkerCompleted);
            // 
            // logoBox
            // 
            this.logoBox.Location = new System.Drawing.Point(10, 266);
            this.logoBox.Name = "logoBox";
            this.logoBox.Size = new System.Drawing.Size(219, 235);
            this.logoBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.logoBox.TabIndex = 35;
            this.logoBox.TabStop = false;
            // 
            // toolStripDropDown1
            // 
            this.toolStripDropDown1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStripDropDown1.Name = "toolStripDropDown1";
            this.toolStripDropDown1.Size = new System.Drawing.Size(2, 4);
            // 
            // CameraInterface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(877, 702);
            this.Controls.Add(this.logoBox);
            this.Controls.Add(this.dispPanel);
            this.Controls.Add(this.debugConsole);
            this.Controls.Add(this.mainMenu);
            this.Controls.Add(this.imageOptions);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.imageNum);
            this.Controls.Add(this.maxImages);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MainMenuStrip = this.mainMenu;
            this.Name = "CameraInterface";
            this.Text = "8537525 - Image Download v2.0 - Not Detected";
            this.Activated += new System.EventHandler(this.CameraInterface_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CameraInterface_FormClosed);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.imageOptions.ResumeLayout(false);
            this.debugConsole.ResumeLayout(false);
            this.debugConsole.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip mainMenu;
        private System.ComponentModel.BackgroundWorker serialPortMonitor;
        private System.ComponentModel.BackgroundWorker serialPortComs;
        public System.IO.Ports.SerialPort serialPort;
        private System.ComponentModel.BackgroundWorker rawDataCapture;
        private System.Windows.Forms.Timer msTimer;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.ComponentModel.BackgroundWorker saveAllWorker;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripMenuItem enableDebug;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label imageNum;
        private System.Windows.Forms.Label maxImages;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox imageOptions;
        private System.Windows.Forms.Button saveAll;
        private System.Windows.Forms.ProgressBar taskProgress;
        private System.Windows.Forms.Button delAll;
        private System.Windows.Forms.Button save;
        private System.Windows.Forms.Button del;
        private System.Windows.Forms.Button next;
        private System.Windows.Forms.Button prev;
        private System.Windows.Forms.GroupBox debugConsole;
        private System.Windows.Forms.RichTextBox cmdOutput;
        private System.Windows.Forms.TextBox cmdBox;
        private System.Windows.Forms.Button sendCmd;
        private System.Windows.Forms.Panel dispPanel;
        private System.Windows.Forms.Button clearDebug;
        private System.ComponentModel.BackgroundWorker startupHelper;
        private System.Windows.Forms.PictureBox logoBox;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox1;
        private System.Windows.Forms.ToolStripDropDown toolStripDropDown1;
        private System.Windows.Forms.ToolStripMenuItem resetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem snapshot;
    }
}
