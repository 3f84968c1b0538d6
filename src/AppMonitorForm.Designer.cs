using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace AppMonitor
{
    partial class AppMonitorForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppMonitorForm));
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.appendToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.portNameToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.portSpeedToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tbMeasuretime = new System.Windows.Forms.TextBox();
            this.tbInterval = new System.Windows.Forms.TextBox();
            this.lbInterval = new System.Windows.Forms.Label();
            this.tbTimeToNext = new System.Windows.Forms.TextBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gbRecorder = new System.Windows.Forms.GroupBox();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.lbTimeLeft = new System.Windows.Forms.Label();
            this.tbTimeLeft = new System.Windows.Forms.TextBox();
            this.lbCount = new System.Windows.Forms.Label();
            this.lbTimeToNext = new System.Windows.Forms.Label();
            this.tbCount = new System.Windows.Forms.TextBox();
            this.btStart = new System.Windows.Forms.Button();
            this.lbMeasuretime = new System.Windows.Forms.Label();
            this.btPause = new System.Windows.Forms.Button();
            this.btStop = new System.Windows.Forms.Button();
            this.gbCmdList = new System.Windows.Forms.GroupBox();
            this.clbCmdList = new System.Windows.Forms.CheckedListBox();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.btCheck = new System.Windows.Forms.Button();
            this.lbResponses = new System.Windows.Forms.Label();
            this.lbCurrentAddr = new System.Windows.Forms.Label();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.clbUnits = new System.Windows.Forms.CheckedListBox();
            this.tbTData = new System.Windows.Forms.TextBox();
            this.menuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.gbRecorder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).BeginInit();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            this.gbCmdList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.portNameToolStripComboBox,
            this.portSpeedToolStripComboBox});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(540, 27);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "MenuStrip";
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.appendToolStripMenuItem,
            this.toolStripSeparator3,
            this.closeToolStripMenuItem,
            this.toolStripSeparator4,
            this.exitToolStripMenuItem});
            this.fileMenu.ImageTransparentColor = System.Drawing.SystemColors.ActiveBorder;
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Size = new System.Drawing.Size(37, 23);
            this.fileMenu.Text = "&File";
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("newToolStripMenuItem.Image")));
            this.newToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Black;
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.newToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.newToolStripMenuItem.Text = "&New";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.NewFile);
            // 
            // appendToolStripMenuItem
            // 
            this.appendToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("appendToolStripMenuItem.Image")));
            this.appendToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Black;
            this.appendToolStripMenuItem.Name = "appendToolStripMenuItem";
            this.appendToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.appendToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.appendToolStripMenuItem.Text = "&Append";
            this.appendToolStripMenuItem.Click += new System.EventHandler(this.OpenFile);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(155, 6);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.closeToolStripMenuItem.Text = "&Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.CloseFile);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(155, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolsStripMenuItem_Click);
            // 
            // portNameToolStripComboBox
            // 
            this.portNameToolStripComboBox.Name = "portNameToolStripComboBox";
            this.portNameToolStripComboBox.Size = new System.Drawing.Size(75, 23);
            // 
            // portSpeedToolStripComboBox
            // 
            this.portSpeedToolStripComboBox.Name = "portSpeedToolStripComboBox";
            this.portSpeedToolStripComboBox.Size = new System.Drawing.Size(75, 23);
            // 
            // tbMeasuretime
            // 
            this.tbMeasuretime.Location = new System.Drawing.Point(96, 30);
            this.tbMeasuretime.Name = "tbMeasuretime";
            this.tbMeasuretime.Size = new System.Drawing.Size(88, 20);
            this.tbMeasuretime.TabIndex = 5;
            this.tbMeasuretime.Text = "01:00:00";
            this.tbMeasuretime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toolTip.SetToolTip(this.tbMeasuretime, "hh:mm:ss");
            // 
            // tbInterval
            // 
            this.tbInterval.Location = new System.Drawing.Point(96, 56);
            this.tbInterval.Name = "tbInterval";
            this.tbInterval.Size = new System.Drawing.Size(88, 20);
            this.tbInterval.TabIndex = 1;
            this.tbInterval.Text = "00:00:20";
            this.tbInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toolTip.SetToolTip(this.tbInterval, "Time between measurements");
            // 
            // lbInterval
            // 
            this.lbInterval.AutoSize = true;
            this.lbInterval.Location = new System.Drawing.Point(3, 59);
            this.lbInterval.Name = "lbInterval";
            this.lbInterval.Size = new System.Drawing.Size(42, 13);
            this.lbInterval.TabIndex = 4;
            this.lbInterval.Text = "Interval";
            this.toolTip.SetToolTip(this.lbInterval, "Time between measurements");
            // 
            // tbTimeToNext
            // 
            this.tbTimeToNext.Location = new System.Drawing.Point(96, 82);
            this.tbTimeToNext.Name = "tbTimeToNext";
            this.tbTimeToNext.Size = new System.Drawing.Size(88, 20);
            this.tbTimeToNext.TabIndex = 7;
            this.tbTimeToNext.Text = "0";
            this.tbTimeToNext.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toolTip.SetToolTip(this.tbTimeToNext, "Time to next measurement");
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 27);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gbRecorder);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(540, 318);
            this.splitContainer1.SplitterDistance = 195;
            this.splitContainer1.TabIndex = 1;
            // 
            // gbRecorder
            // 
            this.gbRecorder.Controls.Add(this.splitContainer4);
            this.gbRecorder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbRecorder.Location = new System.Drawing.Point(0, 0);
            this.gbRecorder.Name = "gbRecorder";
            this.gbRecorder.Size = new System.Drawing.Size(195, 318);
            this.gbRecorder.TabIndex = 0;
            this.gbRecorder.TabStop = false;
            this.gbRecorder.Text = "Recorder";
            // 
            // splitContainer4
            // 
            this.splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer4.Location = new System.Drawing.Point(3, 16);
            this.splitContainer4.Name = "splitContainer4";
            this.splitContainer4.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer4.Panel1
            // 
            this.splitContainer4.Panel1.Controls.Add(this.lbTimeLeft);
            this.splitContainer4.Panel1.Controls.Add(this.tbTimeLeft);
            this.splitContainer4.Panel1.Controls.Add(this.lbCount);
            this.splitContainer4.Panel1.Controls.Add(this.lbTimeToNext);
            this.splitContainer4.Panel1.Controls.Add(this.tbCount);
            this.splitContainer4.Panel1.Controls.Add(this.tbTimeToNext);
            this.splitContainer4.Panel1.Controls.Add(this.btStart);
            this.splitContainer4.Panel1.Controls.Add(this.lbMeasuretime);
            this.splitContainer4.Panel1.Controls.Add(this.btPause);
            this.splitContainer4.Panel1.Controls.Add(this.tbMeasuretime);
            this.splitContainer4.Panel1.Controls.Add(this.btStop);
            this.splitContainer4.Panel1.Controls.Add(this.lbInterval);
            this.splitContainer4.Panel1.Controls.Add(this.tbInterval);
            // 
            // splitContainer4.Panel2
            // 
            this.splitContainer4.Panel2.Controls.Add(this.gbCmdList);
            this.splitContainer4.Size = new System.Drawing.Size(189, 299);
            this.splitContainer4.SplitterDistance = 160;
            this.splitContainer4.TabIndex = 7;
            // 
            // lbTimeLeft
            // 
            this.lbTimeLeft.AutoSize = true;
            this.lbTimeLeft.Location = new System.Drawing.Point(3, 137);
            this.lbTimeLeft.Name = "lbTimeLeft";
            this.lbTimeLeft.Size = new System.Drawing.Size(83, 13);
            this.lbTimeLeft.TabIndex = 12;
            this.lbTimeLeft.Text = "Remaining Time";
            // 
            // tbTimeLeft
            // 
            this.tbTimeLeft.Location = new System.Drawing.Point(96, 134);
            this.tbTimeLeft.Name = "tbTimeLeft";
            this.tbTimeLeft.Size = new System.Drawing.Size(88, 20);
            this.tbTimeLeft.TabIndex = 11;
            this.tbTimeLeft.Text = "0";
            this.tbTimeLeft.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbCount
            // 
            this.lbCount.AutoSize = true;
            this.lbCount.Location = new System.Drawing.Point(3, 111);
            this.lbCount.Name = "lbCount";
            this.lbCount.Size = new System.Drawing.Size(73, 13);
            this.lbCount.TabIndex = 10;
            this.lbCount.Text = "Sample Count";
            // 
            // lbTimeToNext
            // 
            this.lbTimeToNext.AutoSize = true;
            this.lbTimeToNext.Location = new System.Drawing.Point(3, 85);
            this.lbTimeToNext.Name = "lbTimeToNext";
            this.lbTimeToNext.Size = new System.Drawing.Size(70, 13);
            this.lbTimeToNext.TabIndex = 9;
            this.lbTimeToNext.Text = "Next Sample:";
            // 
            // tbCount
            // 
            this.tbCount.Location = new System.Drawing.Point(96, 108);
            this.tbCount.Name = "tbCount";
            this.tbCount.Size = new System.Drawing.Size(88, 20);
            this.tbCount.TabIndex = 8;
            this.tbCount.Text = "0";
            this.tbCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // btStart
            // 
            this.btStart.Enabled = false;
            this.btStart.Location = new System.Drawing.Point(0, 3);
            this.btStart.Name = "btStart";
            this.btStart.Size = new System.Drawing.Size(60, 21);
            this.btStart.TabIndex = 0;
            this.btStart.Text = "Start";
            this.btStart.UseVisualStyleBackColor = true;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // lbMeasuretime
            // 
            this.lbMeasuretime.AutoSize = true;
            this.lbMeasuretime.Location = new System.Drawing.Point(3, 33);
            this.lbMeasuretime.Name = "lbMeasuretime";
            this.lbMeasuretime.Size = new System.Drawing.Size(70, 13);
            this.lbMeasuretime.TabIndex = 6;
            this.lbMeasuretime.Text = "Mesaure time";
            // 
            // btPause
            // 
            this.btPause.Enabled = false;
            this.btPause.Location = new System.Drawing.Point(63, 3);
            this.btPause.Name = "btPause";
            this.btPause.Size = new System.Drawing.Size(60, 21);
            this.btPause.TabIndex = 1;
            this.btPause.Text = "Pause";
            this.btPause.UseVisualStyleBackColor = true;
            this.btPause.Click += new System.EventHandler(this.btPause_Click);
            // 
            // btStop
            // 
            this.btStop.Enabled = false;
            this.btStop.Location = new System.Drawing.Point(126, 3);
            this.btStop.Name = "btStop";
            this.btStop.Size = new System.Drawing.Size(60, 21);
            this.btStop.TabIndex = 2;
            this.btStop.Text = "Stop";
            this.btStop.UseVisualStyleBackColor = true;
            this.btStop.Click += new System.EventHandler(this.btStop_Click);
            // 
            // gbCmdList
            // 
            this.gbCmdList.Controls.Add(this.clbCmdList);
            this.gbCmdList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbCmdList.Location = new System.Drawing.Point(0, 0);
            this.gbCmdList.Name = "gbCmdList";
            this.gbCmdList.Size = new System.Drawing.Size(189, 135);
            this.gbCmdList.TabIndex = 1;
            this.gbCmdList.TabStop = false;
            this.gbCmdList.Text = "Command List";
            // 
            // clbCmdList
            // 
            this.clbCmdList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clbCmdList.FormattingEnabled = true;
            this.clbCmdList.Location = new System.Drawing.Point(3, 16);
            this.clbCmdList.Name = "clbCmdList";
            this.clbCmdList.Size = new System.Drawing.Size(183, 116);
            this.clbCmdList.TabIndex = 0;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.btCheck);
            this.splitContainer2.Panel1.Controls.Add(this.lbResponses);
            this.splitContainer2.Panel1.Controls.Add(this.lbCurrentAddr);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new System.Drawing.Size(341, 318);
            this.splitContainer2.SplitterDistance = 25;
            this.splitContainer2.TabIndex = 1;
            // 
            // btCheck
            // 
            this.btCheck.Location = new System.Drawing.Point(3, 3);
            this.btCheck.Name = "btCheck";
            this.btCheck.Size = new System.Drawing.Size(60, 21);
            this.btCheck.TabIndex = 2;
            this.btCheck.Text = "Check";
            this.btCheck.UseVisualStyleBackColor = true;
            this.btCheck.Click += new System.EventHandler(this.btCheck_Click);
            // 
            // lbResponses
            // 
            this.lbResponses.AutoSize = true;
            this.lbResponses.Location = new System.Drawing.Point(181, 7);
            this.lbResponses.Name = "lbResponses";
            this.lbResponses.Size = new System.Drawing.Size(60, 13);
            this.lbResponses.TabIndex = 1;
            this.lbResponses.Text = "Responses";
            // 
            // lbCurrentAddr
            // 
            this.lbCurrentAddr.AutoSize = true;
            this.lbCurrentAddr.Location = new System.Drawing.Point(87, 7);
            this.lbCurrentAddr.Name = "lbCurrentAddr";
            this.lbCurrentAddr.Size = new System.Drawing.Size(13, 13);
            this.lbCurrentAddr.TabIndex = 3;
            this.lbCurrentAddr.Text = "0";
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.clbUnits);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.tbTData);
            this.splitContainer3.Size = new System.Drawing.Size(341, 289);
            this.splitContainer3.SplitterDistance = 149;
            this.splitContainer3.TabIndex = 0;
            // 
            // clbUnits
            // 
            this.clbUnits.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.clbUnits.CheckOnClick = true;
            this.clbUnits.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clbUnits.FormattingEnabled = true;
            this.clbUnits.Location = new System.Drawing.Point(0, 0);
            this.clbUnits.Name = "clbUnits";
            this.clbUnits.Size = new System.Drawing.Size(149, 289);
            this.clbUnits.TabIndex = 4;
            // 
            // tbTData
            // 
            this.tbTData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbTData.Location = new System.Drawing.Point(0, 0);
            this.tbTData.Multiline = true;
            this.tbTData.Name = "tbTData";
            this.tbTData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbTData.Size = new System.Drawing.Size(188, 289);
            this.tbTData.TabIndex = 0;
            this.tbTData.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbTData_KeyPress);
            // 
            // AppMonitorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(540, 345);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.Name = "AppMonitorForm";
            this.Text = "AppMonitor 2.4";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.gbRecorder.ResumeLayout(false);
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel1.PerformLayout();
            this.splitContainer4.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).EndInit();
            this.splitContainer4.ResumeLayout(false);
            this.gbCmdList.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private MenuStrip menuStrip;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem fileMenu;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem appendToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolTip toolTip;
        private ToolStripComboBox portNameToolStripComboBox;
        private ToolStripComboBox portSpeedToolStripComboBox;
        private SplitContainer splitContainer1;
        private GroupBox gbRecorder;
        private Button btStop;
        private Button btPause;
        private Button btStart;
        private TextBox tbTData;
        private Label lbMeasuretime;
        private TextBox tbMeasuretime;
        private Label lbInterval;
        private TextBox tbInterval;
        private Button btCheck;              
        private Label lbResponses;
        private Label lbCurrentAddr;
        private CheckedListBox clbUnits;
        private SplitContainer splitContainer3;
        private SplitContainer splitContainer4;
        private CheckedListBox clbCmdList;
        private GroupBox gbCmdList;
        private Label lbCount;
        private Label lbTimeToNext;
        private TextBox tbCount;
        private TextBox tbTimeToNext;
        private TextBox tbTimeLeft;
        private Label lbTimeLeft;
        private SplitContainer splitContainer2;
    }
}
