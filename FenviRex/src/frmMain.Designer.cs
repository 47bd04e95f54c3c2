using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Management;
namespace FenviRex
{
    public partial class frmMain
        : System.Windows.Forms.Form
    {
        #region Windows Form Designer generated code
		
            /// <summary>
            /// Layout stays suspended until every control is added, so it runs once; the three
            /// timers start disabled.
            /// </summary>
            private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.mainMenu1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuOpenFlightPlan = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSaveFlightPlan = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSubmitFlight = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuConfig = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuUpdateDataFiles = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFlight = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuWeatherReport = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuProgress = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFailures = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFailuresEnabled = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFailuresSilent = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuErrorTest = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.authFrame = new System.Windows.Forms.GroupBox();
			this.lblHasKey = new System.Windows.Forms.Label();
			this.txtUserID = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.flightInfoFrame = new System.Windows.Forms.GroupBox();
			this.pnlFlightInfo = new System.Windows.Forms.Panel();
			this.txtPaxCount = new FenviRex.NumberBox();
			this.lblPax = new System.Windows.Forms.Label();
			this.txtEquipment = new System.Windows.Forms.TextBox();
			this.cboVA = new System.Windows.Forms.ComboBox();
			this.lblVA = new System.Windows.Forms.Label();
			this.pnlType = new System.Windows.Forms.Panel();
			this.rdoIFR = new System.Windows.Forms.RadioButton();
			this.rdoVFR = new System.Windows.Forms.RadioButton();
			this.lblType = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.cboNetwork = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.lblNetwork = new System.Windows.Forms.Label();
			this.txtRoute = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.txtRemarks = new System.Windows.Forms.TextBox();
			this.txtCruiseAlt = new System.Windows.Forms.TextBox();
			this.txtAirportL = new System.Windows.Forms.TextBox();
			this.cboEquipment = new System.Windows.Forms.ComboBox();
			this.lblAirportL = new System.Windows.Forms.Label();
			this.lblCallsign = new System.Windows.Forms.Label();
			this.cboAirportL = new System.Windows.Forms.ComboBox();
			this.cboAirportA = new System.Windows.Forms.ComboBox();
			this.txtAirportA = new System.Windows.Forms.TextBox();
			this.lblEQ = new System.Windows.Forms.LinkLabel();
			this.lblAirportA = new System.Windows.Forms.Label();
			this.txtAirportD = new System.Windows.Forms.TextBox();
			this.txtCallsign = new System.Windows.Forms.TextBox();
			this.lblAirportD = new System.Windows.Forms.LinkLabel();
			this.cboAirportD = new System.Windows.Forms.ComboBox();
			this.cmdStartStopFlight = new System.Windows.Forms.Button();
			this.cmdPIREP = new System.Windows.Forms.Button();
			this.SSTab1 = new System.Windows.Forms.TabControl();
			this.tabPageChat = new System.Windows.Forms.TabPage();
			this.rtfText = new FenviRex.BoundedRichTextBox();
			this.mnuRTF = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuRTFSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRTFCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRTFCopyAll = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRTFClearAll = new System.Windows.Forms.ToolStripMenuItem();
			this.txtCmd = new System.Windows.Forms.TextBox();
			this.tabpageProgress = new System.Windows.Forms.TabPage();
			this.grpProgressInfo = new System.Windows.Forms.GroupBox();
			this.lblProgDivertAirport = new System.Windows.Forms.Label();
			this.lblDivertAprort = new System.Windows.Forms.Label();
			this.lblProgAirportL = new System.Windows.Forms.Label();
			this.lblDistAirportA = new System.Windows.Forms.Label();
			this.lblProgExhaustTime = new System.Windows.Forms.Label();
			this.lblProgExhaustDistance = new System.Windows.Forms.Label();
			this.label30 = new System.Windows.Forms.Label();
			this.label29 = new System.Windows.Forms.Label();
			this.label28 = new System.Windows.Forms.Label();
			this.label27 = new System.Windows.Forms.Label();
			this.lblProgFuel = new System.Windows.Forms.Label();
			this.lblProgWeight = new System.Windows.Forms.Label();
			this.lblProgClosestAirport = new System.Windows.Forms.Label();
			this.label26 = new System.Windows.Forms.Label();
			this.lblArrivalTime = new System.Windows.Forms.Label();
			this.label25 = new System.Windows.Forms.Label();
			this.lblProgTimeRemaining = new System.Windows.Forms.Label();
			this.label24 = new System.Windows.Forms.Label();
			this.pnlProgress = new System.Windows.Forms.Panel();
			this.lblProgAirportA = new System.Windows.Forms.Label();
			this.lblProgAirportD = new System.Windows.Forms.Label();
			this.prgFlightDistance = new System.Windows.Forms.ProgressBar();
			this.sbMain = new System.Windows.Forms.StatusStrip();
			this._sbMain_Panel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this._sbMain_Panel2 = new System.Windows.Forms.ToolStripStatusLabel();
			this._sbMain_Panel3 = new System.Windows.Forms.ToolStripStatusLabel();
			this._sbMain_Panel4 = new System.Windows.Forms.ToolStripStatusLabel();
			this.mnuTray = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuSysTrayRestore = new System.Windows.Forms.ToolStripMenuItem();
			this.tmrFailures = new System.Windows.Forms.Timer(this.components);
			this.tmrStartCheck = new System.Windows.Forms.Timer(this.components);
			this.tmrFlightTime = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.grpAccountInfo = new System.Windows.Forms.GroupBox();
			this.lblAcctStatus = new System.Windows.Forms.Label();
			this.mainMenu1.SuspendLayout();
			this.authFrame.SuspendLayout();
			this.flightInfoFrame.SuspendLayout();
			this.pnlFlightInfo.SuspendLayout();
			this.pnlType.SuspendLayout();
			this.SSTab1.SuspendLayout();
			this.tabPageChat.SuspendLayout();
			this.mnuRTF.SuspendLayout();
			this.tabpageProgress.SuspendLayout();
			this.grpProgressInfo.SuspendLayout();
			this.pnlProgress.SuspendLayout();
			this.sbMain.SuspendLayout();
			this.mnuTray.SuspendLayout();
			this.grpAccountInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.mainMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.mnuFlight,
			this.mnuFailures,
			this.mnuHelp});
			this.mainMenu1.Location = new System.Drawing.Point(0, 0);
			this.mainMenu1.Name = "mainMenu1";
			this.mainMenu1.Size = new System.Drawing.Size(630, 24);
			this.mainMenu1.TabIndex = 0;
			this.mainMenu1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuOpenFlightPlan,
			this.mnuSaveFlightPlan,
			this.mnuSubmitFlight,
			this.toolStripSeparator2,
			this.mnuConfig,
			this.mnuUpdateDataFiles,
			this.toolStripSeparator6,
			this.mnuExit});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// mnuOpenFlightPlan
			// 
			this.mnuOpenFlightPlan.Name = "mnuOpenFlightPlan";
			this.mnuOpenFlightPlan.Size = new System.Drawing.Size(161, 22);
			this.mnuOpenFlightPlan.Text = "&Open Flight Plan";
			this.mnuOpenFlightPlan.Click += new System.EventHandler(this.mnuOpenFlightPlan_Click);
			// 
			// mnuSaveFlightPlan
			// 
			this.mnuSaveFlightPlan.Name = "mnuSaveFlightPlan";
			this.mnuSaveFlightPlan.Size = new System.Drawing.Size(161, 22);
			this.mnuSaveFlightPlan.Text = "&Save Flight Plan";
			this.mnuSaveFlightPlan.Click += new System.EventHandler(this.mnuSaveFlightPlan_Click);
			// 
			// mnuSubmitFlight
			// 
			this.mnuSubmitFlight.Name = "mnuSubmitFlight";
			this.mnuSubmitFlight.Size = new System.Drawing.Size(161, 22);
			this.mnuSubmitFlight.Text = "Submit Flight &Data";
			this.mnuSubmitFlight.Click += new System.EventHandler(this.mnuSubmitFlight_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(158, 6);
			// 
			// mnuConfig
			// 
			this.mnuConfig.Name = "mnuConfig";
			this.mnuConfig.Size = new System.Drawing.Size(161, 22);
			this.mnuConfig.Text = "S&ettings";
			this.mnuConfig.Click += new System.EventHandler(this.mnuConfig_Click);
			// 
			// mnuUpdateDataFiles
			// 
			this.mnuUpdateDataFiles.Enabled = false;
			this.mnuUpdateDataFiles.Name = "mnuUpdateDataFiles";
			this.mnuUpdateDataFiles.Size = new System.Drawing.Size(161, 22);
			this.mnuUpdateDataFiles.Text = "&Update Data Files";
			this.mnuUpdateDataFiles.Click += new System.EventHandler(this.mnuUpdateDataFiles_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(158, 6);
			// 
			// mnuExit
			// 
			this.mnuExit.Name = "mnuExit";
			this.mnuExit.Size = new System.Drawing.Size(161, 22);
			this.mnuExit.Text = "E&xit";
			this.mnuExit.Click += new System.EventHandler(this.mnuFlightExit_Click);
			// 
			// mnuFlight
			// 
			this.mnuFlight.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuWeatherReport,
			this.mnuProgress});
			this.mnuFlight.Name = "mnuFlight";
			this.mnuFlight.Size = new System.Drawing.Size(45, 20);
			this.mnuFlight.Text = "F&light";
			// 
			// mnuWeatherReport
			// 
			this.mnuWeatherReport.Enabled = false;
			this.mnuWeatherReport.Name = "mnuWeatherReport";
			this.mnuWeatherReport.Size = new System.Drawing.Size(174, 22);
			this.mnuWeatherReport.Text = "&Weather Report...";
			this.mnuWeatherReport.Click += new System.EventHandler(this.mnuWeatherReport_Click);
			// 
			// mnuProgress
			// 
			this.mnuProgress.Enabled = false;
			this.mnuProgress.Name = "mnuProgress";
			this.mnuProgress.Size = new System.Drawing.Size(174, 22);
			this.mnuProgress.Text = "Show Flight Pro&gress";
			this.mnuProgress.Click += new System.EventHandler(this.mnuProgress_Click);
			// 
			// mnuFailures
			// 
			this.mnuFailures.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuFailuresEnabled,
			this.mnuFailuresSilent});
			this.mnuFailures.Name = "mnuFailures";
			this.mnuFailures.Size = new System.Drawing.Size(56, 20);
			this.mnuFailures.Text = "F&ailures";
			this.mnuFailures.Visible = false;
			// 
			// mnuFailuresEnabled
			// 
			this.mnuFailuresEnabled.Name = "mnuFailuresEnabled";
			this.mnuFailuresEnabled.Size = new System.Drawing.Size(195, 22);
			this.mnuFailuresEnabled.Text = "&Enable Simulated Failures";
			this.mnuFailuresEnabled.Click += new System.EventHandler(this.mnuFailuresEnabled_Click);
			// 
			// mnuFailuresSilent
			// 
			this.mnuFailuresSilent.Name = "mnuFailuresSilent";
			this.mnuFailuresSilent.Size = new System.Drawing.Size(195, 22);
			this.mnuFailuresSilent.Text = "&Silent Failures";
			this.mnuFailuresSilent.Click += new System.EventHandler(this.mnuFailuresSilent_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuErrorTest,
			this.mnuHelpAbout});
			this.mnuHelp.Name = "mnuHelp";
			this.mnuHelp.Size = new System.Drawing.Size(40, 20);
			this.mnuHelp.Text = "&Help";
			// 
			// mnuErrorTest
			// 
			this.mnuErrorTest.Name = "mnuErrorTest";
			this.mnuErrorTest.Size = new System.Drawing.Size(177, 22);
			this.mnuErrorTest.Text = "&Error Submission Test";
			this.mnuErrorTest.Click += new System.EventHandler(this.mnuErrorTest_Click);
			// 
			// mnuHelpAbout
			// 
			this.mnuHelpAbout.Name = "mnuHelpAbout";
			this.mnuHelpAbout.Size = new System.Drawing.Size(177, 22);
			this.mnuHelpAbout.Text = "&About fenviRex";
			this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
			// 
			// authFrame
			// 
			this.authFrame.Controls.Add(this.lblHasKey);
			this.authFrame.Controls.Add(this.txtUserID);
			this.authFrame.Controls.Add(this.label8);
			this.authFrame.Location = new System.Drawing.Point(13, 28);
			this.authFrame.Name = "authFrame";
			this.authFrame.Size = new System.Drawing.Size(303, 52);
			this.authFrame.TabIndex = 1;
			this.authFrame.TabStop = false;
			this.authFrame.Text = "User Authentication";
			// 
			// lblHasKey
			// 
			this.lblHasKey.AutoSize = true;
			this.lblHasKey.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblHasKey.ForeColor = System.Drawing.Color.Green;
			this.lblHasKey.Location = new System.Drawing.Point(144, 23);
			this.lblHasKey.Name = "lblHasKey";
			this.lblHasKey.Size = new System.Drawing.Size(138, 13);
			this.lblHasKey.TabIndex = 6;
			this.lblHasKey.Text = "Valid fenviRex Client Key";
			this.lblHasKey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblHasKey.Visible = false;
			// 
			// txtUserID
			// 
			this.txtUserID.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtUserID.Location = new System.Drawing.Point(58, 19);
			this.txtUserID.MaxLength = 8;
			this.txtUserID.Name = "txtUserID";
			this.txtUserID.ReadOnly = true;
			this.txtUserID.Size = new System.Drawing.Size(69, 21);
			this.txtUserID.TabIndex = 3;
			this.toolTip1.SetToolTip(this.txtUserID, "This is your Pilot ID.");
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label8.Location = new System.Drawing.Point(8, 22);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(45, 15);
			this.label8.TabIndex = 2;
			this.label8.Text = "Pilot ID:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// flightInfoFrame
			// 
			this.flightInfoFrame.Controls.Add(this.pnlFlightInfo);
			this.flightInfoFrame.Location = new System.Drawing.Point(13, 86);
			this.flightInfoFrame.Name = "flightInfoFrame";
			this.flightInfoFrame.Size = new System.Drawing.Size(604, 272);
			this.flightInfoFrame.TabIndex = 2;
			this.flightInfoFrame.TabStop = false;
			this.flightInfoFrame.Text = "Flight Information";
			// 
			// pnlFlightInfo
			// 
			this.pnlFlightInfo.AutoSize = true;
			this.pnlFlightInfo.Controls.Add(this.txtPaxCount);
			this.pnlFlightInfo.Controls.Add(this.lblPax);
			this.pnlFlightInfo.Controls.Add(this.txtEquipment);
			this.pnlFlightInfo.Controls.Add(this.cboVA);
			this.pnlFlightInfo.Controls.Add(this.lblVA);
			this.pnlFlightInfo.Controls.Add(this.pnlType);
			this.pnlFlightInfo.Controls.Add(this.lblType);
			this.pnlFlightInfo.Controls.Add(this.label5);
			this.pnlFlightInfo.Controls.Add(this.cboNetwork);
			this.pnlFlightInfo.Controls.Add(this.label4);
			this.pnlFlightInfo.Controls.Add(this.lblNetwork);
			this.pnlFlightInfo.Controls.Add(this.txtRoute);
			this.pnlFlightInfo.Controls.Add(this.label9);
			this.pnlFlightInfo.Controls.Add(this.txtRemarks);
			this.pnlFlightInfo.Controls.Add(this.txtCruiseAlt);
			this.pnlFlightInfo.Controls.Add(this.txtAirportL);
			this.pnlFlightInfo.Controls.Add(this.cboEquipment);
			this.pnlFlightInfo.Controls.Add(this.lblAirportL);
			this.pnlFlightInfo.Controls.Add(this.lblCallsign);
			this.pnlFlightInfo.Controls.Add(this.cboAirportL);
			this.pnlFlightInfo.Controls.Add(this.cboAirportA);
			this.pnlFlightInfo.Controls.Add(this.txtAirportA);
			this.pnlFlightInfo.Controls.Add(this.lblEQ);
			this.pnlFlightInfo.Controls.Add(this.lblAirportA);
			this.pnlFlightInfo.Controls.Add(this.txtAirportD);
			this.pnlFlightInfo.Controls.Add(this.txtCallsign);
			this.pnlFlightInfo.Controls.Add(this.lblAirportD);
			this.pnlFlightInfo.Controls.Add(this.cboAirportD);
			this.pnlFlightInfo.Location = new System.Drawing.Point(4, 15);
			this.pnlFlightInfo.Name = "pnlFlightInfo";
			this.pnlFlightInfo.Size = new System.Drawing.Size(593, 249);
			this.pnlFlightInfo.TabIndex = 0;
			// 
			// txtPaxCount
			// 
			this.txtPaxCount.Enabled = false;
			this.txtPaxCount.Location = new System.Drawing.Point(560, 32);
			this.txtPaxCount.Maximum = 800;
			this.txtPaxCount.MaxLength = 3;
			this.txtPaxCount.Name = "txtPaxCount";
			this.txtPaxCount.Size = new System.Drawing.Size(30, 21);
			this.txtPaxCount.TabIndex = 31;
			this.toolTip1.SetToolTip(this.txtPaxCount, "The number of passengers on this flight.");
			this.txtPaxCount.Visible = false;
			// 
			// lblPax
			// 
			this.lblPax.AutoSize = true;
			this.lblPax.Location = new System.Drawing.Point(491, 35);
			this.lblPax.Name = "lblPax";
			this.lblPax.Size = new System.Drawing.Size(66, 13);
			this.lblPax.TabIndex = 0;
			this.lblPax.Text = "Passengers:";
			this.lblPax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblPax.Visible = false;
			// 
			// txtEquipment
			// 
			this.txtEquipment.Location = new System.Drawing.Point(242, 114);
			this.txtEquipment.MaxLength = 4;
			this.txtEquipment.Name = "txtEquipment";
			this.txtEquipment.Size = new System.Drawing.Size(38, 21);
			this.txtEquipment.TabIndex = 8;
			this.txtEquipment.TabStop = false;
			this.toolTip1.SetToolTip(this.txtEquipment, "You can enter the ICAO code here.");
			this.txtEquipment.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtEquipment_KeyPress);
			// 
			// cboVA
			// 
			this.cboVA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboVA.Location = new System.Drawing.Point(390, 5);
			this.cboVA.Name = "cboVA";
			this.cboVA.Size = new System.Drawing.Size(200, 21);
			this.cboVA.TabIndex = 30;
			this.cboVA.TabStop = false;
			this.cboVA.SelectedIndexChanged += new System.EventHandler(this.cboVA_SelectedIndexChanged);
			// 
			// lblVA
			// 
			this.lblVA.AutoSize = true;
			this.lblVA.Location = new System.Drawing.Point(316, 9);
			this.lblVA.Name = "lblVA";
			this.lblVA.Size = new System.Drawing.Size(73, 13);
			this.lblVA.TabIndex = 29;
			this.lblVA.Text = "Virtual Airline:";
			this.lblVA.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pnlType
			// 
			this.pnlType.Controls.Add(this.rdoIFR);
			this.pnlType.Controls.Add(this.rdoVFR);
			this.pnlType.Location = new System.Drawing.Point(492, 86);
			this.pnlType.Name = "pnlType";
			this.pnlType.Size = new System.Drawing.Size(98, 21);
			this.pnlType.TabIndex = 28;
			// 
			// rdoIFR
			// 
			this.rdoIFR.AutoSize = true;
			this.rdoIFR.Location = new System.Drawing.Point(3, 1);
			this.rdoIFR.Name = "rdoIFR";
			this.rdoIFR.Size = new System.Drawing.Size(42, 17);
			this.rdoIFR.TabIndex = 9;
			this.rdoIFR.TabStop = true;
			this.rdoIFR.Text = "IFR";
			this.rdoIFR.UseVisualStyleBackColor = true;
			this.rdoIFR.CheckedChanged += new System.EventHandler(this.IFRVFR_CheckedChanged);
			// 
			// rdoVFR
			// 
			this.rdoVFR.AutoSize = true;
			this.rdoVFR.Location = new System.Drawing.Point(51, 1);
			this.rdoVFR.Name = "rdoVFR";
			this.rdoVFR.Size = new System.Drawing.Size(44, 17);
			this.rdoVFR.TabIndex = 10;
			this.rdoVFR.TabStop = true;
			this.rdoVFR.Text = "VFR";
			this.rdoVFR.UseVisualStyleBackColor = true;
			this.rdoVFR.CheckedChanged += new System.EventHandler(this.IFRVFR_CheckedChanged);
			// 
			// lblType
			// 
			this.lblType.AutoSize = true;
			this.lblType.Location = new System.Drawing.Point(426, 89);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(66, 13);
			this.lblType.TabIndex = 25;
			this.lblType.Text = "Flight Rules:";
			this.lblType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(32, 192);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(52, 13);
			this.label5.TabIndex = 24;
			this.label5.Text = "Remarks:";
			// 
			// cboNetwork
			// 
			this.cboNetwork.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboNetwork.FormattingEnabled = true;
			this.cboNetwork.Items.AddRange(new object[] {
			"-",
			"Offline",
			"VATSIM",
			"IVAO"});
			this.cboNetwork.Location = new System.Drawing.Point(228, 5);
			this.cboNetwork.Name = "cboNetwork";
			this.cboNetwork.Size = new System.Drawing.Size(64, 21);
			this.cboNetwork.TabIndex = 3;
			this.toolTip1.SetToolTip(this.cboNetwork, "The online network used to operate this Flight, if any.");
			this.cboNetwork.SelectedIndexChanged += new System.EventHandler(this.cboNetwork_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(15, 144);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(69, 13);
			this.label4.TabIndex = 22;
			this.label4.Text = "Flight Route:";
			// 
			// lblNetwork
			// 
			this.lblNetwork.AutoSize = true;
			this.lblNetwork.Location = new System.Drawing.Point(176, 9);
			this.lblNetwork.Name = "lblNetwork";
			this.lblNetwork.Size = new System.Drawing.Size(51, 13);
			this.lblNetwork.TabIndex = 20;
			this.lblNetwork.Text = "Network:";
			this.lblNetwork.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtRoute
			// 
			this.txtRoute.AcceptsReturn = true;
			this.txtRoute.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txtRoute.Location = new System.Drawing.Point(86, 141);
			this.txtRoute.Multiline = true;
			this.txtRoute.Name = "txtRoute";
			this.txtRoute.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtRoute.Size = new System.Drawing.Size(504, 42);
			this.txtRoute.TabIndex = 11;
			this.toolTip1.SetToolTip(this.txtRoute, "The Planned route of this Flight.");
			this.txtRoute.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtRoute_KeyPress);
			this.txtRoute.Leave += new System.EventHandler(this.txtRoute_Leave);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(4, 116);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(81, 13);
			this.label9.TabIndex = 0;
			this.label9.Text = "Cruise Altitude:";
			// 
			// txtRemarks
			// 
			this.txtRemarks.AcceptsReturn = true;
			this.txtRemarks.Location = new System.Drawing.Point(86, 189);
			this.txtRemarks.MaxLength = 3072;
			this.txtRemarks.Multiline = true;
			this.txtRemarks.Name = "txtRemarks";
			this.txtRemarks.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtRemarks.Size = new System.Drawing.Size(504, 55);
			this.txtRemarks.TabIndex = 12;
			this.toolTip1.SetToolTip(this.txtRemarks, "This contains any remarks you wish to include within\r\nyour filed Flight Report.");
			this.txtRemarks.TextChanged += new System.EventHandler(this.txtRemarks_TextChanged);
			// 
			// txtCruiseAlt
			// 
			this.txtCruiseAlt.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txtCruiseAlt.Location = new System.Drawing.Point(86, 114);
			this.txtCruiseAlt.MaxLength = 5;
			this.txtCruiseAlt.Name = "txtCruiseAlt";
			this.txtCruiseAlt.Size = new System.Drawing.Size(44, 21);
			this.txtCruiseAlt.TabIndex = 7;
			this.toolTip1.SetToolTip(this.txtCruiseAlt, "Your Cruising Altitude for this flight, either as a Flight\r\nLevel, or in feet abov" +
			"e Mean Sea Level.");
			this.txtCruiseAlt.TextChanged += new System.EventHandler(this.txtCruiseAlt_TextChanged);
			this.txtCruiseAlt.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCruiseAlt_KeyPress);
			// 
			// txtAirportL
			// 
			this.txtAirportL.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txtAirportL.Location = new System.Drawing.Point(305, 86);
			this.txtAirportL.MaxLength = 4;
			this.txtAirportL.Name = "txtAirportL";
			this.txtAirportL.Size = new System.Drawing.Size(37, 21);
			this.txtAirportL.TabIndex = 6;
			this.toolTip1.SetToolTip(this.txtAirportL, "Your alternate airport IATA/ICAO code.");
			this.txtAirportL.Leave += new System.EventHandler(this.txtAirportL_Leave);
			// 
			// cboEquipment
			// 
			this.cboEquipment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboEquipment.FormattingEnabled = true;
			this.cboEquipment.ItemHeight = 13;
			this.cboEquipment.Location = new System.Drawing.Point(286, 114);
			this.cboEquipment.Name = "cboEquipment";
			this.cboEquipment.Size = new System.Drawing.Size(304, 21);
			this.cboEquipment.TabIndex = 15;
			this.toolTip1.SetToolTip(this.cboEquipment, "The aircraft type used on this Flight.");
			this.cboEquipment.SelectedIndexChanged += new System.EventHandler(this.cboEquipment_SelectedIndexChanged);
			// 
			// lblAirportL
			// 
			this.lblAirportL.AutoSize = true;
			this.lblAirportL.Location = new System.Drawing.Point(29, 89);
			this.lblAirportL.Name = "lblAirportL";
			this.lblAirportL.Size = new System.Drawing.Size(56, 13);
			this.lblAirportL.TabIndex = 14;
			this.lblAirportL.Text = "Alternate:";
			// 
			// lblCallsign
			// 
			this.lblCallsign.AutoSize = true;
			this.lblCallsign.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lblCallsign.Location = new System.Drawing.Point(38, 9);
			this.lblCallsign.Name = "lblCallsign";
			this.lblCallsign.Size = new System.Drawing.Size(47, 13);
			this.lblCallsign.TabIndex = 2;
			this.lblCallsign.TabStop = true;
			this.lblCallsign.Text = "Callsign:";
			this.lblCallsign.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.toolTip1.SetToolTip(this.lblCallsign, "The callsign for your flight.");
			// 
			// cboAirportL
			// 
			this.cboAirportL.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboAirportL.FormattingEnabled = true;
			this.cboAirportL.Location = new System.Drawing.Point(86, 86);
			this.cboAirportL.Name = "cboAirportL";
			this.cboAirportL.Size = new System.Drawing.Size(213, 21);
			this.cboAirportL.TabIndex = 11;
			this.cboAirportL.TabStop = false;
			this.toolTip1.SetToolTip(this.cboAirportL, "Your alternate airport. This is optional.");
			this.cboAirportL.SelectedIndexChanged += new System.EventHandler(this.cboAirportL_SelectedIndexChanged);
			// 
			// cboAirportA
			// 
			this.cboAirportA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboAirportA.FormattingEnabled = true;
			this.cboAirportA.Location = new System.Drawing.Point(86, 59);
			this.cboAirportA.Name = "cboAirportA";
			this.cboAirportA.Size = new System.Drawing.Size(213, 21);
			this.cboAirportA.TabIndex = 8;
			this.cboAirportA.TabStop = false;
			this.toolTip1.SetToolTip(this.cboAirportA, "The Airport your flight is arriving at.");
			this.cboAirportA.SelectedIndexChanged += new System.EventHandler(this.cboAirportA_SelectedIndexChanged);
			// 
			// txtAirportA
			// 
			this.txtAirportA.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txtAirportA.Location = new System.Drawing.Point(305, 59);
			this.txtAirportA.MaxLength = 4;
			this.txtAirportA.Name = "txtAirportA";
			this.txtAirportA.Size = new System.Drawing.Size(37, 21);
			this.txtAirportA.TabIndex = 5;
			this.toolTip1.SetToolTip(this.txtAirportA, "Your arrival airport ICAO code.");
			this.txtAirportA.Leave += new System.EventHandler(this.txtAirportA_Leave);
			// 
			// lblEQ
			// 
			this.lblEQ.ActiveLinkColor = System.Drawing.Color.Blue;
			this.lblEQ.AutoSize = true;
			this.lblEQ.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lblEQ.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
			this.lblEQ.LinkColor = System.Drawing.Color.Black;
			this.lblEQ.Location = new System.Drawing.Point(194, 117);
			this.lblEQ.Name = "lblEQ";
			this.lblEQ.Size = new System.Drawing.Size(47, 13);
			this.lblEQ.TabIndex = 6;
			this.lblEQ.TabStop = true;
			this.lblEQ.Text = "Aircraft:";
			this.lblEQ.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.toolTip1.SetToolTip(this.lblEQ, "Click here to try and auto-detect your Aircraft.");
			this.lblEQ.VisitedLinkColor = System.Drawing.Color.Black;
			this.lblEQ.Click += new System.EventHandler(this.lblEQ_Click);
			// 
			// lblAirportA
			// 
			this.lblAirportA.AutoSize = true;
			this.lblAirportA.Location = new System.Drawing.Point(24, 61);
			this.lblAirportA.Name = "lblAirportA";
			this.lblAirportA.Size = new System.Drawing.Size(61, 13);
			this.lblAirportA.TabIndex = 11;
			this.lblAirportA.TabStop = true;
			this.lblAirportA.Text = "Arriving at:";
			this.lblAirportA.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtAirportD
			// 
			this.txtAirportD.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txtAirportD.Location = new System.Drawing.Point(305, 32);
			this.txtAirportD.MaxLength = 4;
			this.txtAirportD.Name = "txtAirportD";
			this.txtAirportD.Size = new System.Drawing.Size(37, 21);
			this.txtAirportD.TabIndex = 4;
			this.toolTip1.SetToolTip(this.txtAirportD, "Your departure airport ICAO code.");
			this.txtAirportD.Leave += new System.EventHandler(this.txtAirportD_Leave);
			// 
			// txtCallsign
			// 
			this.txtCallsign.Location = new System.Drawing.Point(88, 5);
			this.txtCallsign.MaxLength = 8;
			this.txtCallsign.Name = "txtCallsign";
			this.txtCallsign.Size = new System.Drawing.Size(70, 21);
			this.txtCallsign.TabIndex = 2;
			this.toolTip1.SetToolTip(this.txtCallsign, "The Callsign for this Flight.");
			this.txtCallsign.TextChanged += new System.EventHandler(this.txtCallsign_TextChanged);
			this.txtCallsign.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCallsign_KeyPress);
			// 
			// lblAirportD
			// 
			this.lblAirportD.ActiveLinkColor = System.Drawing.Color.Blue;
			this.lblAirportD.AutoSize = true;
			this.lblAirportD.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
			this.lblAirportD.LinkColor = System.Drawing.Color.Black;
			this.lblAirportD.Location = new System.Drawing.Point(2, 35);
			this.lblAirportD.Name = "lblAirportD";
			this.lblAirportD.Size = new System.Drawing.Size(83, 13);
			this.lblAirportD.TabIndex = 8;
			this.lblAirportD.TabStop = true;
			this.lblAirportD.Text = "Departing from:";
			this.toolTip1.SetToolTip(this.lblAirportD, "Click here to select the closest airport to your current location.");
			this.lblAirportD.VisitedLinkColor = System.Drawing.Color.Black;
			this.lblAirportD.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblAirportD_LinkClicked);
			// 
			// cboAirportD
			// 
			this.cboAirportD.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboAirportD.FormattingEnabled = true;
			this.cboAirportD.Location = new System.Drawing.Point(86, 32);
			this.cboAirportD.Name = "cboAirportD";
			this.cboAirportD.Size = new System.Drawing.Size(213, 21);
			this.cboAirportD.TabIndex = 5;
			this.cboAirportD.TabStop = false;
			this.toolTip1.SetToolTip(this.cboAirportD, "The Airport your flight is departing from.");
			this.cboAirportD.SelectedIndexChanged += new System.EventHandler(this.cboAirportD_SelectedIndexChanged);
			// 
			// cmdStartStopFlight
			// 
			this.cmdStartStopFlight.Location = new System.Drawing.Point(544, 34);
			this.cmdStartStopFlight.Name = "cmdStartStopFlight";
			this.cmdStartStopFlight.Size = new System.Drawing.Size(74, 23);
			this.cmdStartStopFlight.TabIndex = 4;
			this.cmdStartStopFlight.Text = "Start Flight";
			this.toolTip1.SetToolTip(this.cmdStartStopFlight, "Starts and Stops the Flight.");
			this.cmdStartStopFlight.UseVisualStyleBackColor = true;
			this.cmdStartStopFlight.Click += new System.EventHandler(this.cmdStartStopFlight_Click);
			// 
			// cmdPIREP
			// 
			this.cmdPIREP.Location = new System.Drawing.Point(543, 60);
			this.cmdPIREP.Name = "cmdPIREP";
			this.cmdPIREP.Size = new System.Drawing.Size(74, 23);
			this.cmdPIREP.TabIndex = 5;
			this.cmdPIREP.Text = "Submit Data";
			this.toolTip1.SetToolTip(this.cmdPIREP, "Click this button to file a Flight Report.");
			this.cmdPIREP.UseVisualStyleBackColor = true;
			this.cmdPIREP.Visible = false;
			this.cmdPIREP.Click += new System.EventHandler(this.cmdPIREP_Click);
			// 
			// SSTab1
			// 
			this.SSTab1.Controls.Add(this.tabPageChat);
			this.SSTab1.Controls.Add(this.tabpageProgress);
			this.SSTab1.HotTrack = true;
			this.SSTab1.Location = new System.Drawing.Point(13, 364);
			this.SSTab1.Name = "SSTab1";
			this.SSTab1.SelectedIndex = 0;
			this.SSTab1.ShowToolTips = true;
			this.SSTab1.Size = new System.Drawing.Size(604, 282);
			this.SSTab1.TabIndex = 6;
			this.SSTab1.TabStop = false;
			// 
			// tabPageChat
			// 
			this.tabPageChat.Controls.Add(this.rtfText);
			this.tabPageChat.Controls.Add(this.txtCmd);
			this.tabPageChat.Location = new System.Drawing.Point(4, 22);
			this.tabPageChat.Name = "tabPageChat";
			this.tabPageChat.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageChat.Size = new System.Drawing.Size(596, 256);
			this.tabPageChat.TabIndex = 0;
			this.tabPageChat.Text = "fenviRex Status";
			this.tabPageChat.ToolTipText = "fenviRex Status messages";
			this.tabPageChat.UseVisualStyleBackColor = true;
			// 
			// rtfText
			// 
			this.rtfText.BackColor = System.Drawing.SystemColors.Window;
			this.rtfText.ContextMenuStrip = this.mnuRTF;
			this.rtfText.Location = new System.Drawing.Point(3, 6);
			this.rtfText.MaxLength = 524288;
			this.rtfText.Name = "rtfText";
			this.rtfText.ReadOnly = true;
			this.rtfText.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.rtfText.Size = new System.Drawing.Size(587, 218);
			this.rtfText.TabIndex = 0;
			this.rtfText.TabStop = false;
			this.rtfText.Text = "";
			this.toolTip1.SetToolTip(this.rtfText, "fenviRex status messages.");
			this.rtfText.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtfText_LinkClicked);
			this.rtfText.SelectionChanged += new System.EventHandler(this.rtfText_SelectionChanged);
			// 
			// mnuRTF
			// 
			this.mnuRTF.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.mnuRTF.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuRTFSelectAll,
			this.mnuRTFCopy,
			this.mnuRTFCopyAll,
			this.mnuRTFClearAll});
			this.mnuRTF.Name = "mnuRTF";
			this.mnuRTF.ShowImageMargin = false;
			this.mnuRTF.Size = new System.Drawing.Size(150, 92);
			// 
			// mnuRTFSelectAll
			// 
			this.mnuRTFSelectAll.Name = "mnuRTFSelectAll";
			this.mnuRTFSelectAll.Size = new System.Drawing.Size(149, 22);
			this.mnuRTFSelectAll.Text = "Select &All";
			this.mnuRTFSelectAll.Click += new System.EventHandler(this.mnuRTFSelectAll_Click);
			// 
			// mnuRTFCopy
			// 
			this.mnuRTFCopy.Name = "mnuRTFCopy";
			this.mnuRTFCopy.Size = new System.Drawing.Size(149, 22);
			this.mnuRTFCopy.Text = "&Copy to Clipboard";
			this.mnuRTFCopy.Visible = false;
			this.mnuRTFCopy.Click += new System.EventHandler(this.mnuRTFCopy_Click);
			// 
			// mnuRTFCopyAll
			// 
			this.mnuRTFCopyAll.Name = "mnuRTFCopyAll";
			this.mnuRTFCopyAll.Size = new System.Drawing.Size(149, 22);
			this.mnuRTFCopyAll.Text = "Copy All to Clipboard";
			this.mnuRTFCopyAll.Click += new System.EventHandler(this.mnuRTFCopyAll_Click);
			// 
			// mnuRTFClearAll
			// 
			this.mnuRTFClearAll.Name = "mnuRTFClearAll";
			this.mnuRTFClearAll.Size = new System.Drawing.Size(149, 22);
			this.mnuRTFClearAll.Text = "C&lear All";
			this.mnuRTFClearAll.Click += new System.EventHandler(this.mnuRTFClearAll_Click);
			// 
			// txtCmd
			// 
			this.txtCmd.AcceptsReturn = true;
			this.txtCmd.Location = new System.Drawing.Point(3, 229);
			this.txtCmd.Name = "txtCmd";
			this.txtCmd.Size = new System.Drawing.Size(587, 21);
			this.txtCmd.TabIndex = 18;
			this.txtCmd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtCmd_KeyDown);
			this.txtCmd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCmd_KeyPress);
			// 
			// tabpageProgress
			// 
			this.tabpageProgress.Controls.Add(this.grpProgressInfo);
			this.tabpageProgress.Location = new System.Drawing.Point(4, 22);
			this.tabpageProgress.Name = "tabpageProgress";
			this.tabpageProgress.Padding = new System.Windows.Forms.Padding(3);
			this.tabpageProgress.Size = new System.Drawing.Size(596, 256);
			this.tabpageProgress.TabIndex = 5;
			this.tabpageProgress.Text = "Flight Progress";
			this.tabpageProgress.ToolTipText = "Flight Progress Information";
			this.tabpageProgress.UseVisualStyleBackColor = true;
			// 
			// grpProgressInfo
			// 
			this.grpProgressInfo.Controls.Add(this.lblProgDivertAirport);
			this.grpProgressInfo.Controls.Add(this.lblDivertAprort);
			this.grpProgressInfo.Controls.Add(this.lblProgAirportL);
			this.grpProgressInfo.Controls.Add(this.lblDistAirportA);
			this.grpProgressInfo.Controls.Add(this.lblProgExhaustTime);
			this.grpProgressInfo.Controls.Add(this.lblProgExhaustDistance);
			this.grpProgressInfo.Controls.Add(this.label30);
			this.grpProgressInfo.Controls.Add(this.label29);
			this.grpProgressInfo.Controls.Add(this.label28);
			this.grpProgressInfo.Controls.Add(this.label27);
			this.grpProgressInfo.Controls.Add(this.lblProgFuel);
			this.grpProgressInfo.Controls.Add(this.lblProgWeight);
			this.grpProgressInfo.Controls.Add(this.lblProgClosestAirport);
			this.grpProgressInfo.Controls.Add(this.label26);
			this.grpProgressInfo.Controls.Add(this.lblArrivalTime);
			this.grpProgressInfo.Controls.Add(this.label25);
			this.grpProgressInfo.Controls.Add(this.lblProgTimeRemaining);
			this.grpProgressInfo.Controls.Add(this.label24);
			this.grpProgressInfo.Controls.Add(this.pnlProgress);
			this.grpProgressInfo.Location = new System.Drawing.Point(4, 6);
			this.grpProgressInfo.Name = "grpProgressInfo";
			this.grpProgressInfo.Size = new System.Drawing.Size(583, 202);
			this.grpProgressInfo.TabIndex = 0;
			this.grpProgressInfo.TabStop = false;
			this.grpProgressInfo.Text = "DALXXX Flight Progress Information";
			// 
			// lblProgDivertAirport
			// 
			this.lblProgDivertAirport.AutoSize = true;
			this.lblProgDivertAirport.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProgDivertAirport.ForeColor = System.Drawing.Color.Navy;
			this.lblProgDivertAirport.Location = new System.Drawing.Point(192, 66);
			this.lblProgDivertAirport.Name = "lblProgDivertAirport";
			this.lblProgDivertAirport.Size = new System.Drawing.Size(230, 13);
			this.lblProgDivertAirport.TabIndex = 23;
			this.lblProgDivertAirport.Text = "Winston-Salem NC (KWNS) - X,XXX miles";
			this.toolTip1.SetToolTip(this.lblProgDivertAirport, "This is the most appropriate diversion Airport.");
			// 
			// lblDivertAprort
			// 
			this.lblDivertAprort.AutoSize = true;
			this.lblDivertAprort.Location = new System.Drawing.Point(16, 66);
			this.lblDivertAprort.Name = "lblDivertAprort";
			this.lblDivertAprort.Size = new System.Drawing.Size(176, 13);
			this.lblDivertAprort.TabIndex = 22;
			this.lblDivertAprort.Text = "Most appropriate Diversion Airport:";
			this.lblDivertAprort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblProgAirportL
			// 
			this.lblProgAirportL.AutoSize = true;
			this.lblProgAirportL.Location = new System.Drawing.Point(192, 88);
			this.lblProgAirportL.Name = "lblProgAirportL";
			this.lblProgAirportL.Size = new System.Drawing.Size(227, 13);
			this.lblProgAirportL.TabIndex = 21;
			this.lblProgAirportL.Text = "Knoxville TN (KTYS) - X,XXX miles (XX minutes)";
			// 
			// lblDistAirportA
			// 
			this.lblDistAirportA.AutoSize = true;
			this.lblDistAirportA.Location = new System.Drawing.Point(53, 88);
			this.lblDistAirportA.Name = "lblDistAirportA";
			this.lblDistAirportA.Size = new System.Drawing.Size(138, 13);
			this.lblDistAirportA.TabIndex = 20;
			this.lblDistAirportA.Text = "Distance to Filed Alternate:";
			this.lblDistAirportA.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblProgExhaustTime
			// 
			this.lblProgExhaustTime.AutoSize = true;
			this.lblProgExhaustTime.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProgExhaustTime.ForeColor = System.Drawing.Color.Black;
			this.lblProgExhaustTime.Location = new System.Drawing.Point(508, 179);
			this.lblProgExhaustTime.Name = "lblProgExhaustTime";
			this.lblProgExhaustTime.Size = new System.Drawing.Size(38, 13);
			this.lblProgExhaustTime.TabIndex = 19;
			this.lblProgExhaustTime.Text = "XX:XX";
			// 
			// lblProgExhaustDistance
			// 
			this.lblProgExhaustDistance.AutoSize = true;
			this.lblProgExhaustDistance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProgExhaustDistance.ForeColor = System.Drawing.Color.Black;
			this.lblProgExhaustDistance.Location = new System.Drawing.Point(148, 179);
			this.lblProgExhaustDistance.Name = "lblProgExhaustDistance";
			this.lblProgExhaustDistance.Size = new System.Drawing.Size(71, 13);
			this.lblProgExhaustDistance.TabIndex = 18;
			this.lblProgExhaustDistance.Text = "X,XXX miles";
			// 
			// label30
			// 
			this.label30.AutoSize = true;
			this.label30.Location = new System.Drawing.Point(393, 179);
			this.label30.Name = "label30";
			this.label30.Size = new System.Drawing.Size(112, 13);
			this.label30.TabIndex = 17;
			this.label30.Text = "Fuel Exhaustion Time:";
			this.label30.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label29
			// 
			this.label29.AutoSize = true;
			this.label29.Location = new System.Drawing.Point(438, 157);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(68, 13);
			this.label29.TabIndex = 16;
			this.label29.Text = "Fuel Weight:";
			// 
			// label28
			// 
			this.label28.AutoSize = true;
			this.label28.Location = new System.Drawing.Point(31, 157);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(111, 13);
			this.label28.TabIndex = 15;
			this.label28.Text = "Total Aircraft Weight:";
			this.label28.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label27
			// 
			this.label27.AutoSize = true;
			this.label27.Location = new System.Drawing.Point(11, 179);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(131, 13);
			this.label27.TabIndex = 14;
			this.label27.Text = "Fuel Exhaustion Distance:";
			this.label27.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblProgFuel
			// 
			this.lblProgFuel.AutoSize = true;
			this.lblProgFuel.Location = new System.Drawing.Point(508, 157);
			this.lblProgFuel.Name = "lblProgFuel";
			this.lblProgFuel.Size = new System.Drawing.Size(63, 13);
			this.lblProgFuel.TabIndex = 13;
			this.lblProgFuel.Text = "XXX,XXX lbs";
			this.lblProgFuel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblProgWeight
			// 
			this.lblProgWeight.AutoSize = true;
			this.lblProgWeight.Location = new System.Drawing.Point(148, 157);
			this.lblProgWeight.Name = "lblProgWeight";
			this.lblProgWeight.Size = new System.Drawing.Size(63, 13);
			this.lblProgWeight.TabIndex = 12;
			this.lblProgWeight.Text = "XXX,XXX lbs";
			this.lblProgWeight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblProgClosestAirport
			// 
			this.lblProgClosestAirport.AutoSize = true;
			this.lblProgClosestAirport.ForeColor = System.Drawing.Color.Black;
			this.lblProgClosestAirport.Location = new System.Drawing.Point(192, 44);
			this.lblProgClosestAirport.Name = "lblProgClosestAirport";
			this.lblProgClosestAirport.Size = new System.Drawing.Size(188, 13);
			this.lblProgClosestAirport.TabIndex = 11;
			this.lblProgClosestAirport.Text = "Chattanooga TN (KCHA) - X,XXX miles";
			// 
			// label26
			// 
			this.label26.AutoSize = true;
			this.label26.Location = new System.Drawing.Point(18, 44);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(173, 13);
			this.label26.TabIndex = 10;
			this.label26.Text = "Closest Airport to current position:";
			this.label26.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblArrivalTime
			// 
			this.lblArrivalTime.AutoSize = true;
			this.lblArrivalTime.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblArrivalTime.ForeColor = System.Drawing.Color.Navy;
			this.lblArrivalTime.Location = new System.Drawing.Point(538, 22);
			this.lblArrivalTime.Name = "lblArrivalTime";
			this.lblArrivalTime.Size = new System.Drawing.Size(38, 13);
			this.lblArrivalTime.TabIndex = 9;
			this.lblArrivalTime.Text = "XX:XX";
			this.lblArrivalTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label25
			// 
			this.label25.AutoSize = true;
			this.label25.Location = new System.Drawing.Point(432, 22);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(107, 13);
			this.label25.TabIndex = 8;
			this.label25.Text = "Local Time at Arrival:";
			this.label25.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblProgTimeRemaining
			// 
			this.lblProgTimeRemaining.AutoSize = true;
			this.lblProgTimeRemaining.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProgTimeRemaining.ForeColor = System.Drawing.Color.Navy;
			this.lblProgTimeRemaining.Location = new System.Drawing.Point(192, 22);
			this.lblProgTimeRemaining.Name = "lblProgTimeRemaining";
			this.lblProgTimeRemaining.Size = new System.Drawing.Size(38, 13);
			this.lblProgTimeRemaining.TabIndex = 7;
			this.lblProgTimeRemaining.Text = "XX:XX";
			this.lblProgTimeRemaining.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label24
			// 
			this.label24.AutoSize = true;
			this.label24.Location = new System.Drawing.Point(10, 22);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(181, 13);
			this.label24.TabIndex = 6;
			this.label24.Text = "Flight Time remaining to Destination:";
			this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pnlProgress
			// 
			this.pnlProgress.Controls.Add(this.lblProgAirportA);
			this.pnlProgress.Controls.Add(this.lblProgAirportD);
			this.pnlProgress.Controls.Add(this.prgFlightDistance);
			this.pnlProgress.Location = new System.Drawing.Point(7, 114);
			this.pnlProgress.Name = "pnlProgress";
			this.pnlProgress.Size = new System.Drawing.Size(564, 35);
			this.pnlProgress.TabIndex = 5;
			// 
			// lblProgAirportA
			// 
			this.lblProgAirportA.AutoSize = true;
			this.lblProgAirportA.Dock = System.Windows.Forms.DockStyle.Right;
			this.lblProgAirportA.Location = new System.Drawing.Point(367, 0);
			this.lblProgAirportA.Name = "lblProgAirportA";
			this.lblProgAirportA.Size = new System.Drawing.Size(197, 13);
			this.lblProgAirportA.TabIndex = 7;
			this.lblProgAirportA.Text = "Chicago-O\'Hare IL (KORD) - X,XXX miles";
			this.lblProgAirportA.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblProgAirportD
			// 
			this.lblProgAirportD.AutoSize = true;
			this.lblProgAirportD.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblProgAirportD.Location = new System.Drawing.Point(0, 0);
			this.lblProgAirportD.Name = "lblProgAirportD";
			this.lblProgAirportD.Size = new System.Drawing.Size(148, 13);
			this.lblProgAirportD.TabIndex = 6;
			this.lblProgAirportD.Text = "Atlanta GA (KATL) - XXX miles";
			this.lblProgAirportD.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// prgFlightDistance
			// 
			this.prgFlightDistance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right));
			this.prgFlightDistance.Location = new System.Drawing.Point(0, 16);
			this.prgFlightDistance.Name = "prgFlightDistance";
			this.prgFlightDistance.Size = new System.Drawing.Size(564, 18);
			this.prgFlightDistance.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.prgFlightDistance.TabIndex = 5;
			this.prgFlightDistance.Value = 50;
			// 
			// sbMain
			// 
			this.sbMain.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.sbMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._sbMain_Panel1,
			this._sbMain_Panel2,
			this._sbMain_Panel3,
			this._sbMain_Panel4});
			this.sbMain.Location = new System.Drawing.Point(0, 657);
			this.sbMain.Name = "sbMain";
			this.sbMain.Size = new System.Drawing.Size(630, 26);
			this.sbMain.SizingGrip = false;
			this.sbMain.TabIndex = 7;
			this.sbMain.Text = "SS";
			// 
			// _sbMain_Panel1
			// 
			this._sbMain_Panel1.AutoSize = false;
			this._sbMain_Panel1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this._sbMain_Panel1.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this._sbMain_Panel1.Name = "_sbMain_Panel1";
			this._sbMain_Panel1.Size = new System.Drawing.Size(172, 21);
			this._sbMain_Panel1.Text = "Status: fenviRex Started";
			this._sbMain_Panel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _sbMain_Panel2
			// 
			this._sbMain_Panel2.AutoSize = false;
			this._sbMain_Panel2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this._sbMain_Panel2.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this._sbMain_Panel2.Name = "_sbMain_Panel2";
			this._sbMain_Panel2.Size = new System.Drawing.Size(140, 21);
			this._sbMain_Panel2.Text = "Phase: Airborne";
			// 
			// _sbMain_Panel3
			// 
			this._sbMain_Panel3.AutoSize = false;
			this._sbMain_Panel3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this._sbMain_Panel3.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this._sbMain_Panel3.Name = "_sbMain_Panel3";
			this._sbMain_Panel3.Size = new System.Drawing.Size(182, 21);
			this._sbMain_Panel3.Text = "Last Position Report: 02:38:03Z";
			// 
			// _sbMain_Panel4
			// 
			this._sbMain_Panel4.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this._sbMain_Panel4.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this._sbMain_Panel4.Name = "_sbMain_Panel4";
			this._sbMain_Panel4.Size = new System.Drawing.Size(121, 21);
			this._sbMain_Panel4.Spring = true;
			this._sbMain_Panel4.Text = "Flight Time: 00:00:00";
			// 
			// mnuTray
			// 
			this.mnuTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuSysTrayRestore});
			this.mnuTray.Name = "mnuTray";
			this.mnuTray.Size = new System.Drawing.Size(156, 26);
			// 
			// mnuSysTrayRestore
			// 
			this.mnuSysTrayRestore.Name = "mnuSysTrayRestore";
			this.mnuSysTrayRestore.Size = new System.Drawing.Size(155, 22);
			this.mnuSysTrayRestore.Text = "Display fenviRex";
			this.mnuSysTrayRestore.Click += new System.EventHandler(this.mnuSysTrayRestore_Click);
			// 
			// tmrFailures
			// 
			this.tmrFailures.Interval = 60000;
			this.tmrFailures.Tick += new System.EventHandler(this.tmrFailures_Tick);
			// 
			// tmrStartCheck
			// 
			this.tmrStartCheck.Interval = 1250;
			this.tmrStartCheck.Tick += new System.EventHandler(this.tmrStartCheck_Tick);
			// 
			// tmrFlightTime
			// 
			this.tmrFlightTime.Interval = 500;
			this.tmrFlightTime.Tick += new System.EventHandler(this.tmrFlightTime_Tick);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.BalloonTipText = "fenviRex has been minimized to the system tray.";
			this.notifyIcon1.BalloonTipTitle = "fenviRex";
			this.notifyIcon1.ContextMenuStrip = this.mnuTray;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "fenviRex";
			this.notifyIcon1.BalloonTipClicked += new System.EventHandler(this.notifyIcon1_DoubleClick);
			this.notifyIcon1.Click += new System.EventHandler(this.notifyIcon1_DoubleClick);
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			// 
			// grpAccountInfo
			// 
			this.grpAccountInfo.Controls.Add(this.lblAcctStatus);
			this.grpAccountInfo.Location = new System.Drawing.Point(322, 28);
			this.grpAccountInfo.Name = "grpAccountInfo";
			this.grpAccountInfo.Size = new System.Drawing.Size(211, 51);
			this.grpAccountInfo.TabIndex = 8;
			this.grpAccountInfo.TabStop = false;
			this.grpAccountInfo.Text = "fenviRex Account Status";
			// 
			// lblAcctStatus
			// 
			this.lblAcctStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblAcctStatus.Location = new System.Drawing.Point(11, 23);
			this.lblAcctStatus.Name = "lblAcctStatus";
			this.lblAcctStatus.Size = new System.Drawing.Size(194, 13);
			this.lblAcctStatus.TabIndex = 0;
			this.lblAcctStatus.Text = "ACTIVE";
			this.lblAcctStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(630, 683);
			this.Controls.Add(this.grpAccountInfo);
			this.Controls.Add(this.SSTab1);
			this.Controls.Add(this.sbMain);
			this.Controls.Add(this.flightInfoFrame);
			this.Controls.Add(this.cmdPIREP);
			this.Controls.Add(this.cmdStartStopFlight);
			this.Controls.Add(this.authFrame);
			this.Controls.Add(this.mainMenu1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MainMenuStrip = this.mainMenu1;
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.Text = "fenviRex v2";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.Shown += new System.EventHandler(this.frmMain_Shown);
			this.Resize += new System.EventHandler(this.frmMain_Resize);
			this.mainMenu1.ResumeLayout(false);
			this.mainMenu1.PerformLayout();
			this.authFrame.ResumeLayout(false);
			this.authFrame.PerformLayout();
			this.flightInfoFrame.ResumeLayout(false);
			this.flightInfoFrame.PerformLayout();
			this.pnlFlightInfo.ResumeLayout(false);
			this.pnlFlightInfo.PerformLayout();
			this.pnlType.ResumeLayout(false);
			this.pnlType.PerformLayout();
			this.SSTab1.ResumeLayout(false);
			this.tabPageChat.ResumeLayout(false);
			this.tabPageChat.PerformLayout();
			this.mnuRTF.ResumeLayout(false);
			this.tabpageProgress.ResumeLayout(false);
			this.grpProgressInfo.ResumeLayout(false);
			this.grpProgressInfo.PerformLayout();
			this.pnlProgress.ResumeLayout(false);
			this.pnlProgress.PerformLayout();
			this.sbMain.ResumeLayout(false);
			this.sbMain.PerformLayout();
			this.mnuTray.ResumeLayout(false);
			this.grpAccountInfo.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
#endregion
    }
}
