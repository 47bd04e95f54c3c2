namespace FenviRex
{
  partial class frmConfig
  {
    private System.ComponentModel.IContainer components = null;

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.cfgTabs = new System.Windows.Forms.TabControl();
      this.cfgTabGeneral = new System.Windows.Forms.TabPage();
      this.grpFilter = new System.Windows.Forms.GroupBox();
      this.chkAirportPavedRwy = new System.Windows.Forms.CheckBox();
      this.trkAirportDistanceFilter = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.trkMaxRunwayFilter = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.chkMaxRunwayFilter = new System.Windows.Forms.CheckBox();
      this.chkMinRunwayFilter = new System.Windows.Forms.CheckBox();
      this.chkAirportDistanceFilter = new System.Windows.Forms.CheckBox();
      this.trkMinRunwayFilter = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.cfgGeneral = new System.Windows.Forms.GroupBox();
      this.chkNoTurbo = new System.Windows.Forms.CheckBox();
      this.chkDisableJetways = new System.Windows.Forms.CheckBox();
      this.chkTXControl = new System.Windows.Forms.CheckBox();
      this.chkNoAcceleration = new System.Windows.Forms.CheckBox();
      this.chkLastAirportWarn = new System.Windows.Forms.CheckBox();
      this.chkLandingSpeed = new System.Windows.Forms.CheckBox();
      this.chkShowDebug = new System.Windows.Forms.CheckBox();
      this.chkCrashDetect = new System.Windows.Forms.CheckBox();
      this.chkHideMinimized = new System.Windows.Forms.CheckBox();
      this.cfgTabPerf = new System.Windows.Forms.TabPage();
      this.cfgAutoSave = new System.Windows.Forms.GroupBox();
      this.trkRatio777X = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.lblRatio777X = new System.Windows.Forms.Label();
      this.lblRatioLP7X7 = new System.Windows.Forms.Label();
      this.lblRatioPMDGMD11 = new System.Windows.Forms.Label();
      this.trkRatioLP7X7 = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.trkRatioPMDGMD11 = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.lblRatioPMDG747 = new System.Windows.Forms.Label();
      this.trkRatioPMDG747 = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.lblRatioLDS767 = new System.Windows.Forms.Label();
      this.trkRatioLDS767 = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.lblRatio737NGX = new System.Windows.Forms.Label();
      this.trkRatio737NGX = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.chkAutoSaveMsg = new System.Windows.Forms.CheckBox();
      this.trkAutoSaveInterval = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.chkAutoSave = new System.Windows.Forms.CheckBox();
      this.cfgTabFailure = new System.Windows.Forms.TabPage();
      this.frmEquipment = new System.Windows.Forms.GroupBox();
      this.chkEngine3 = new System.Windows.Forms.CheckBox();
      this.chkEngine4 = new System.Windows.Forms.CheckBox();
      this.chkSpoilers = new System.Windows.Forms.CheckBox();
      this.chkReverser1 = new System.Windows.Forms.CheckBox();
      this.chkEngine1 = new System.Windows.Forms.CheckBox();
      this.chkFlaps = new System.Windows.Forms.CheckBox();
      this.chkGear = new System.Windows.Forms.CheckBox();
      this.chkReverser3 = new System.Windows.Forms.CheckBox();
      this.chkPitot = new System.Windows.Forms.CheckBox();
      this.chkReverser4 = new System.Windows.Forms.CheckBox();
      this.chkReverser2 = new System.Windows.Forms.CheckBox();
      this.chkEngine2 = new System.Windows.Forms.CheckBox();
      this.sldEquipFailure = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.lblCompFailureTypes = new System.Windows.Forms.Label();
      this.lblEQProbability = new System.Windows.Forms.Label();
      this.frmInst = new System.Windows.Forms.GroupBox();
      this.chkCOM1 = new System.Windows.Forms.CheckBox();
      this.chkADF = new System.Windows.Forms.CheckBox();
      this.chkAltimeter = new System.Windows.Forms.CheckBox();
      this.chkNAV1 = new System.Windows.Forms.CheckBox();
      this.chkAttitude = new System.Windows.Forms.CheckBox();
      this.chkASI = new System.Windows.Forms.CheckBox();
      this.chkCOM2 = new System.Windows.Forms.CheckBox();
      this.chkCompass = new System.Windows.Forms.CheckBox();
      this.chkVSI = new System.Windows.Forms.CheckBox();
      this.chkNAV2 = new System.Windows.Forms.CheckBox();
      this.chkTransponder = new System.Windows.Forms.CheckBox();
      this.chkFuel = new System.Windows.Forms.CheckBox();
      this.sldInstFailure = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.lblInstFailureTypes = new System.Windows.Forms.Label();
      this.lblInstProbability = new System.Windows.Forms.Label();
      this.lblMaxFailCount = new System.Windows.Forms.Label();
      this.lblFailureTitle = new System.Windows.Forms.Label();
      this.lblMaxFailures = new System.Windows.Forms.Label();
      this.sldFailureCount = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.lblRV = new System.Windows.Forms.Label();
      this.lblPV = new System.Windows.Forms.Label();
      this.lblRVolume = new System.Windows.Forms.Label();
      this.trkRVolume = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.trkPVolume = new Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar();
      this.lblPVolume = new System.Windows.Forms.Label();
      this.cboRecordDevice = new System.Windows.Forms.ComboBox();
      this.cboPlayDevice = new System.Windows.Forms.ComboBox();
      this.lblRecordDevice = new System.Windows.Forms.Label();
      this.lblPlayDevice = new System.Windows.Forms.Label();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.tmrJoyButton = new System.Windows.Forms.Timer(this.components);
      this.cfgTabs.SuspendLayout();
      this.cfgTabGeneral.SuspendLayout();
      this.grpFilter.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trkAirportDistanceFilter)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkMaxRunwayFilter)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkMinRunwayFilter)).BeginInit();
      this.cfgGeneral.SuspendLayout();
      this.cfgTabPerf.SuspendLayout();
      this.cfgAutoSave.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatio777X)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatioLP7X7)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatioPMDGMD11)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatioPMDG747)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatioLDS767)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatio737NGX)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkAutoSaveInterval)).BeginInit();
      this.cfgTabFailure.SuspendLayout();
      this.frmEquipment.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sldEquipFailure)).BeginInit();
      this.frmInst.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sldInstFailure)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sldFailureCount)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRVolume)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkPVolume)).BeginInit();
      this.SuspendLayout();
      // 
      // cfgTabs
      // 
      this.cfgTabs.Controls.Add(this.cfgTabGeneral);
      this.cfgTabs.Controls.Add(this.cfgTabPerf);
      this.cfgTabs.Controls.Add(this.cfgTabFailure);
      this.cfgTabs.Location = new System.Drawing.Point(3, 5);
      this.cfgTabs.Name = "cfgTabs";
      this.cfgTabs.SelectedIndex = 0;
      this.cfgTabs.Size = new System.Drawing.Size(428, 418);
      this.cfgTabs.TabIndex = 0;
      // 
      // cfgTabGeneral
      // 
      this.cfgTabGeneral.BackColor = System.Drawing.Color.Transparent;
      this.cfgTabGeneral.Controls.Add(this.grpFilter);
      this.cfgTabGeneral.Controls.Add(this.cfgGeneral);
      this.cfgTabGeneral.Location = new System.Drawing.Point(4, 22);
      this.cfgTabGeneral.Name = "cfgTabGeneral";
      this.cfgTabGeneral.Padding = new System.Windows.Forms.Padding(3);
      this.cfgTabGeneral.Size = new System.Drawing.Size(420, 392);
      this.cfgTabGeneral.TabIndex = 0;
      this.cfgTabGeneral.Text = "General";
      this.cfgTabGeneral.UseVisualStyleBackColor = true;
      // 
      // grpFilter
      // 
      this.grpFilter.Controls.Add(this.chkAirportPavedRwy);
      this.grpFilter.Controls.Add(this.trkAirportDistanceFilter);
      this.grpFilter.Controls.Add(this.trkMaxRunwayFilter);
      this.grpFilter.Controls.Add(this.chkMaxRunwayFilter);
      this.grpFilter.Controls.Add(this.chkMinRunwayFilter);
      this.grpFilter.Controls.Add(this.chkAirportDistanceFilter);
      this.grpFilter.Controls.Add(this.trkMinRunwayFilter);
      this.grpFilter.Location = new System.Drawing.Point(10, 148);
      this.grpFilter.Name = "grpFilter";
      this.grpFilter.Size = new System.Drawing.Size(400, 114);
      this.grpFilter.TabIndex = 1;
      this.grpFilter.TabStop = false;
      this.grpFilter.Text = "Airport / Aircraft Filtering";
      // 
      // chkAirportPavedRwy
      // 
      this.chkAirportPavedRwy.Location = new System.Drawing.Point(6, 87);
      this.chkAirportPavedRwy.Name = "chkAirportPavedRwy";
      this.chkAirportPavedRwy.Size = new System.Drawing.Size(236, 17);
      this.chkAirportPavedRwy.TabIndex = 9;
      this.chkAirportPavedRwy.Text = "Only Include Airports with Paved Runways";
      this.toolTip1.SetToolTip(this.chkAirportPavedRwy, "Check this box to only include Airports with paved runways.");
      this.chkAirportPavedRwy.UseVisualStyleBackColor = true;
      this.chkAirportPavedRwy.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // trkAirportDistanceFilter
      // 
      this.trkAirportDistanceFilter.AutoSize = false;
      this.trkAirportDistanceFilter.LargeChange = 100;
      this.trkAirportDistanceFilter.Location = new System.Drawing.Point(162, 17);
      this.trkAirportDistanceFilter.Maximum = 1000;
      this.trkAirportDistanceFilter.Name = "trkAirportDistanceFilter";
      this.trkAirportDistanceFilter.Size = new System.Drawing.Size(232, 18);
      this.trkAirportDistanceFilter.SmallChange = 10;
      this.trkAirportDistanceFilter.TabIndex = 8;
      this.trkAirportDistanceFilter.TabStop = false;
      this.trkAirportDistanceFilter.TickFrequency = 40;
      this.toolTip1.SetToolTip(this.trkAirportDistanceFilter, "Only display Airports within this distance of your position.");
      this.trkAirportDistanceFilter.Value = 30;
      this.trkAirportDistanceFilter.ValueChanged += new System.EventHandler(this.trkAirportDistanceFilter_ValueChanged);
      // 
      // trkMaxRunwayFilter
      // 
      this.trkMaxRunwayFilter.AutoSize = false;
      this.trkMaxRunwayFilter.LargeChange = 1000;
      this.trkMaxRunwayFilter.Location = new System.Drawing.Point(162, 63);
      this.trkMaxRunwayFilter.Maximum = 8000;
      this.trkMaxRunwayFilter.Minimum = 500;
      this.trkMaxRunwayFilter.Name = "trkMaxRunwayFilter";
      this.trkMaxRunwayFilter.Size = new System.Drawing.Size(232, 18);
      this.trkMaxRunwayFilter.SmallChange = 250;
      this.trkMaxRunwayFilter.TabIndex = 7;
      this.trkMaxRunwayFilter.TabStop = false;
      this.trkMaxRunwayFilter.TickFrequency = 500;
      this.toolTip1.SetToolTip(this.trkMaxRunwayFilter, "Only display Airports with no runways of at least this length.");
      this.trkMaxRunwayFilter.Value = 4500;
      this.trkMaxRunwayFilter.ValueChanged += new System.EventHandler(this.trkMaxRunwayFilter_ValueChanged);
      // 
      // chkMaxRunwayFilter
      // 
      this.chkMaxRunwayFilter.AutoSize = true;
      this.chkMaxRunwayFilter.Location = new System.Drawing.Point(6, 64);
      this.chkMaxRunwayFilter.Name = "chkMaxRunwayFilter";
      this.chkMaxRunwayFilter.Size = new System.Drawing.Size(158, 17);
      this.chkMaxRunwayFilter.TabIndex = 6;
      this.chkMaxRunwayFilter.Text = "Maximum Runway (XXXX ft)";
      this.toolTip1.SetToolTip(this.chkMaxRunwayFilter, "Only include Airports with no runway longer than this length.");
      this.chkMaxRunwayFilter.UseVisualStyleBackColor = true;
      this.chkMaxRunwayFilter.CheckedChanged += new System.EventHandler(this.enableTagTrack);
      // 
      // chkMinRunwayFilter
      // 
      this.chkMinRunwayFilter.AutoSize = true;
      this.chkMinRunwayFilter.Location = new System.Drawing.Point(6, 41);
      this.chkMinRunwayFilter.Name = "chkMinRunwayFilter";
      this.chkMinRunwayFilter.Size = new System.Drawing.Size(154, 17);
      this.chkMinRunwayFilter.TabIndex = 5;
      this.chkMinRunwayFilter.Text = "Minimum Runway (XXXX ft)";
      this.toolTip1.SetToolTip(this.chkMinRunwayFilter, "Only include Airports with a runway of at least this length.");
      this.chkMinRunwayFilter.UseVisualStyleBackColor = true;
      this.chkMinRunwayFilter.CheckedChanged += new System.EventHandler(this.enableTagTrack);
      // 
      // chkAirportDistanceFilter
      // 
      this.chkAirportDistanceFilter.AutoSize = true;
      this.chkAirportDistanceFilter.Location = new System.Drawing.Point(6, 18);
      this.chkAirportDistanceFilter.Name = "chkAirportDistanceFilter";
      this.chkAirportDistanceFilter.Size = new System.Drawing.Size(154, 17);
      this.chkAirportDistanceFilter.TabIndex = 4;
      this.chkAirportDistanceFilter.Text = "Only Airports within XXX mi";
      this.toolTip1.SetToolTip(this.chkAirportDistanceFilter, "Check this box to enable automatically saving\r\nyour Flight Simulator flight every few minutes.");
      this.chkAirportDistanceFilter.UseVisualStyleBackColor = true;
      this.chkAirportDistanceFilter.CheckedChanged += new System.EventHandler(this.enableTagTrack);
      // 
      // trkMinRunwayFilter
      // 
      this.trkMinRunwayFilter.AutoSize = false;
      this.trkMinRunwayFilter.LargeChange = 1000;
      this.trkMinRunwayFilter.Location = new System.Drawing.Point(162, 41);
      this.trkMinRunwayFilter.Maximum = 8000;
      this.trkMinRunwayFilter.Minimum = 500;
      this.trkMinRunwayFilter.Name = "trkMinRunwayFilter";
      this.trkMinRunwayFilter.Size = new System.Drawing.Size(232, 18);
      this.trkMinRunwayFilter.SmallChange = 250;
      this.trkMinRunwayFilter.TabIndex = 3;
      this.trkMinRunwayFilter.TabStop = false;
      this.trkMinRunwayFilter.TickFrequency = 500;
      this.toolTip1.SetToolTip(this.trkMinRunwayFilter, "Only display Airports with a runway of at least this length.");
      this.trkMinRunwayFilter.Value = 5000;
      this.trkMinRunwayFilter.ValueChanged += new System.EventHandler(this.trkMinRunwayFilter_ValueChanged);
      // 
      // cfgGeneral
      // 
      this.cfgGeneral.Controls.Add(this.chkNoTurbo);
      this.cfgGeneral.Controls.Add(this.chkDisableJetways);
      this.cfgGeneral.Controls.Add(this.chkTXControl);
      this.cfgGeneral.Controls.Add(this.chkNoAcceleration);
      this.cfgGeneral.Controls.Add(this.chkLastAirportWarn);
      this.cfgGeneral.Controls.Add(this.chkLandingSpeed);
      this.cfgGeneral.Controls.Add(this.chkShowDebug);
      this.cfgGeneral.Controls.Add(this.chkCrashDetect);
      this.cfgGeneral.Controls.Add(this.chkHideMinimized);
      this.cfgGeneral.Location = new System.Drawing.Point(10, 10);
      this.cfgGeneral.Name = "cfgGeneral";
      this.cfgGeneral.Size = new System.Drawing.Size(400, 131);
      this.cfgGeneral.TabIndex = 0;
      this.cfgGeneral.TabStop = false;
      this.cfgGeneral.Text = "General";
      // 
      // chkNoTurbo
      // 
      this.chkNoTurbo.AutoSize = true;
      this.chkNoTurbo.Location = new System.Drawing.Point(200, 41);
      this.chkNoTurbo.Name = "chkNoTurbo";
      this.chkNoTurbo.Size = new System.Drawing.Size(164, 17);
      this.chkNoTurbo.TabIndex = 16;
      this.chkNoTurbo.Text = "Disable Hi-Definition Updates";
      this.toolTip1.SetToolTip(this.chkNoTurbo, "Checking this box will prevent fenviRex from enabling high-definition\r\nposition updates even if your system configuration appears\r\npowerful enough to support this feature.");
      this.chkNoTurbo.UseVisualStyleBackColor = true;
      this.chkNoTurbo.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkDisableJetways
      // 
      this.chkDisableJetways.Location = new System.Drawing.Point(200, 108);
      this.chkDisableJetways.Name = "chkDisableJetways";
      this.chkDisableJetways.Size = new System.Drawing.Size(164, 17);
      this.chkDisableJetways.TabIndex = 14;
      this.chkDisableJetways.Text = "Disable Jetway Controls";
      this.toolTip1.SetToolTip(this.chkDisableJetways, "Check to disable FSX/Prepar3D Jetway controls.");
      this.chkDisableJetways.UseVisualStyleBackColor = true;
      this.chkDisableJetways.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkTXControl
      // 
      this.chkTXControl.AutoSize = true;
      this.chkTXControl.Location = new System.Drawing.Point(6, 85);
      this.chkTXControl.Name = "chkTXControl";
      this.chkTXControl.Size = new System.Drawing.Size(176, 17);
      this.chkTXControl.TabIndex = 5;
      this.chkTXControl.Text = "Automatic Transponder Control";
      this.toolTip1.SetToolTip(this.chkTXControl, "Check this box to automatically switch the transponder\r\nin and out of Mode C on takeoff and touchdown.");
      this.chkTXControl.UseVisualStyleBackColor = true;
      this.chkTXControl.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkNoAcceleration
      // 
      this.chkNoAcceleration.Location = new System.Drawing.Point(6, 64);
      this.chkNoAcceleration.Name = "chkNoAcceleration";
      this.chkNoAcceleration.Size = new System.Drawing.Size(164, 17);
      this.chkNoAcceleration.TabIndex = 13;
      this.chkNoAcceleration.Text = "Disable Time Acceleration";
      this.toolTip1.SetToolTip(this.chkNoAcceleration, "Check to prevent accelerated time in the Simulator.");
      this.chkNoAcceleration.UseVisualStyleBackColor = true;
      this.chkNoAcceleration.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkLastAirportWarn
      // 
      this.chkLastAirportWarn.Location = new System.Drawing.Point(6, 108);
      this.chkLastAirportWarn.Name = "chkLastAirportWarn";
      this.chkLastAirportWarn.Size = new System.Drawing.Size(174, 17);
      this.chkLastAirportWarn.TabIndex = 12;
      this.chkLastAirportWarn.Text = "Start from Last Airport";
      this.toolTip1.SetToolTip(this.chkLastAirportWarn, "Check to display a warning if attempting to start a\r\nflight from a different airport than you last landed at.");
      this.chkLastAirportWarn.UseVisualStyleBackColor = true;
      this.chkLastAirportWarn.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkLandingSpeed
      // 
      this.chkLandingSpeed.AutoSize = true;
      this.chkLandingSpeed.Location = new System.Drawing.Point(6, 42);
      this.chkLandingSpeed.Name = "chkLandingSpeed";
      this.chkLandingSpeed.Size = new System.Drawing.Size(125, 17);
      this.chkLandingSpeed.TabIndex = 8;
      this.chkLandingSpeed.Text = "Show Landing Speed";
      this.toolTip1.SetToolTip(this.chkLandingSpeed, "Checking this box will display your vertical speed\r\nat touchdown within the Simulator for several\r\nseconds once you have completed your rollout.");
      this.chkLandingSpeed.UseVisualStyleBackColor = true;
      this.chkLandingSpeed.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkShowDebug
      // 
      this.chkShowDebug.AutoSize = true;
      this.chkShowDebug.Location = new System.Drawing.Point(200, 86);
      this.chkShowDebug.Name = "chkShowDebug";
      this.chkShowDebug.Size = new System.Drawing.Size(136, 17);
      this.chkShowDebug.TabIndex = 7;
      this.chkShowDebug.Text = "Show Debug Messages";
      this.toolTip1.SetToolTip(this.chkShowDebug, "Check this box to display debug messages.");
      this.chkShowDebug.UseVisualStyleBackColor = true;
      this.chkShowDebug.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkCrashDetect
      // 
      this.chkCrashDetect.Location = new System.Drawing.Point(6, 20);
      this.chkCrashDetect.Name = "chkCrashDetect";
      this.chkCrashDetect.Size = new System.Drawing.Size(176, 17);
      this.chkCrashDetect.TabIndex = 6;
      this.chkCrashDetect.Text = "Crash Detection when Airborne";
      this.toolTip1.SetToolTip(this.chkCrashDetect, "Check this box to automatically turn on crash detection when Airborne.");
      this.chkCrashDetect.UseVisualStyleBackColor = true;
      this.chkCrashDetect.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkHideMinimized
      // 
      this.chkHideMinimized.AutoSize = true;
      this.chkHideMinimized.Location = new System.Drawing.Point(200, 64);
      this.chkHideMinimized.Name = "chkHideMinimized";
      this.chkHideMinimized.Size = new System.Drawing.Size(124, 17);
      this.chkHideMinimized.TabIndex = 5;
      this.chkHideMinimized.Text = "Hide when Minimized";
      this.toolTip1.SetToolTip(this.chkHideMinimized, "Check this box to remove fenviRex from the task\r\nbar when minimized. An icon will appear at the\r\nbottom right of your task bar to restore fenviRex.");
      this.chkHideMinimized.UseVisualStyleBackColor = true;
      this.chkHideMinimized.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // cfgTabPerf
      // 
      this.cfgTabPerf.Controls.Add(this.cfgAutoSave);
      this.cfgTabPerf.Location = new System.Drawing.Point(4, 22);
      this.cfgTabPerf.Name = "cfgTabPerf";
      this.cfgTabPerf.Size = new System.Drawing.Size(420, 392);
      this.cfgTabPerf.TabIndex = 5;
      this.cfgTabPerf.Text = "Performance";
      this.cfgTabPerf.UseVisualStyleBackColor = true;
      // 
      // cfgAutoSave
      // 
      this.cfgAutoSave.Controls.Add(this.trkRatio777X);
      this.cfgAutoSave.Controls.Add(this.lblRatio777X);
      this.cfgAutoSave.Controls.Add(this.lblRatioLP7X7);
      this.cfgAutoSave.Controls.Add(this.lblRatioPMDGMD11);
      this.cfgAutoSave.Controls.Add(this.trkRatioLP7X7);
      this.cfgAutoSave.Controls.Add(this.trkRatioPMDGMD11);
      this.cfgAutoSave.Controls.Add(this.lblRatioPMDG747);
      this.cfgAutoSave.Controls.Add(this.trkRatioPMDG747);
      this.cfgAutoSave.Controls.Add(this.lblRatioLDS767);
      this.cfgAutoSave.Controls.Add(this.trkRatioLDS767);
      this.cfgAutoSave.Controls.Add(this.lblRatio737NGX);
      this.cfgAutoSave.Controls.Add(this.trkRatio737NGX);
      this.cfgAutoSave.Controls.Add(this.chkAutoSaveMsg);
      this.cfgAutoSave.Controls.Add(this.trkAutoSaveInterval);
      this.cfgAutoSave.Controls.Add(this.chkAutoSave);
      this.cfgAutoSave.Location = new System.Drawing.Point(10, 10);
      this.cfgAutoSave.Name = "cfgAutoSave";
      this.cfgAutoSave.Size = new System.Drawing.Size(400, 220);
      this.cfgAutoSave.TabIndex = 3;
      this.cfgAutoSave.TabStop = false;
      this.cfgAutoSave.Text = "Automatic Flight Saving";
      // 
      // trkRatio777X
      // 
      this.trkRatio777X.AutoSize = false;
      this.trkRatio777X.LargeChange = 2;
      this.trkRatio777X.Location = new System.Drawing.Point(182, 94);
      this.trkRatio777X.Maximum = 6;
      this.trkRatio777X.Minimum = 1;
      this.trkRatio777X.Name = "trkRatio777X";
      this.trkRatio777X.Size = new System.Drawing.Size(205, 18);
      this.trkRatio777X.TabIndex = 21;
      this.trkRatio777X.TabStop = false;
      this.trkRatio777X.Tag = "";
      this.toolTip1.SetToolTip(this.trkRatio777X, "This adjusts the save interval ratio for the PMDG\r\n777X aircraft to prevent simulator pauses.");
      this.trkRatio777X.Value = 1;
      this.trkRatio777X.ValueChanged += new System.EventHandler(this.trkRatio_ValueChanged);
      // 
      // lblRatio777X
      // 
      this.lblRatio777X.AutoSize = true;
      this.lblRatio777X.Location = new System.Drawing.Point(7, 95);
      this.lblRatio777X.Name = "lblRatio777X";
      this.lblRatio777X.Size = new System.Drawing.Size(137, 13);
      this.lblRatio777X.TabIndex = 20;
      this.lblRatio777X.Text = "PMDG 777X Interval (xxxs)";
      // 
      // lblRatioLP7X7
      // 
      this.lblRatioLP7X7.AutoSize = true;
      this.lblRatioLP7X7.Location = new System.Drawing.Point(7, 191);
      this.lblRatioLP7X7.Name = "lblRatioLP7X7";
      this.lblRatioLP7X7.Size = new System.Drawing.Size(165, 13);
      this.lblRatioLP7X7.TabIndex = 19;
      this.lblRatioLP7X7.Text = "Lonny Payne 7X7 Interval (xxxs)";
      // 
      // lblRatioPMDGMD11
      // 
      this.lblRatioPMDGMD11.AutoSize = true;
      this.lblRatioPMDGMD11.Location = new System.Drawing.Point(7, 167);
      this.lblRatioPMDGMD11.Name = "lblRatioPMDGMD11";
      this.lblRatioPMDGMD11.Size = new System.Drawing.Size(144, 13);
      this.lblRatioPMDGMD11.TabIndex = 18;
      this.lblRatioPMDGMD11.Text = "PMDG MD-11 Interval (xxxs)";
      // 
      // trkRatioLP7X7
      // 
      this.trkRatioLP7X7.AutoSize = false;
      this.trkRatioLP7X7.LargeChange = 2;
      this.trkRatioLP7X7.Location = new System.Drawing.Point(182, 190);
      this.trkRatioLP7X7.Maximum = 6;
      this.trkRatioLP7X7.Minimum = 1;
      this.trkRatioLP7X7.Name = "trkRatioLP7X7";
      this.trkRatioLP7X7.Size = new System.Drawing.Size(205, 18);
      this.trkRatioLP7X7.TabIndex = 17;
      this.trkRatioLP7X7.TabStop = false;
      this.trkRatioLP7X7.Tag = "";
      this.toolTip1.SetToolTip(this.trkRatioLP7X7, "This adjusts the save interval ratio for aicraft using\r\nthe Lonny Payne 757/767 panel to prevent flashing\r\nwhen saving panel state.");
      this.trkRatioLP7X7.Value = 1;
      this.trkRatioLP7X7.ValueChanged += new System.EventHandler(this.trkRatio_ValueChanged);
      // 
      // trkRatioPMDGMD11
      // 
      this.trkRatioPMDGMD11.AutoSize = false;
      this.trkRatioPMDGMD11.LargeChange = 2;
      this.trkRatioPMDGMD11.Location = new System.Drawing.Point(182, 166);
      this.trkRatioPMDGMD11.Maximum = 6;
      this.trkRatioPMDGMD11.Minimum = 1;
      this.trkRatioPMDGMD11.Name = "trkRatioPMDGMD11";
      this.trkRatioPMDGMD11.Size = new System.Drawing.Size(205, 18);
      this.trkRatioPMDGMD11.TabIndex = 16;
      this.trkRatioPMDGMD11.TabStop = false;
      this.trkRatioPMDGMD11.Tag = "";
      this.toolTip1.SetToolTip(this.trkRatioPMDGMD11, "This adjusts the save interval ratio for the PMDG\r\nMD-11 aircraft to prevent simulator pauses.");
      this.trkRatioPMDGMD11.Value = 1;
      this.trkRatioPMDGMD11.ValueChanged += new System.EventHandler(this.trkRatio_ValueChanged);
      // 
      // lblRatioPMDG747
      // 
      this.lblRatioPMDG747.AutoSize = true;
      this.lblRatioPMDG747.Location = new System.Drawing.Point(7, 119);
      this.lblRatioPMDG747.Name = "lblRatioPMDG747";
      this.lblRatioPMDG747.Size = new System.Drawing.Size(131, 13);
      this.lblRatioPMDG747.TabIndex = 15;
      this.lblRatioPMDG747.Text = "PMDG 747 Interval (xxxs)";
      // 
      // trkRatioPMDG747
      // 
      this.trkRatioPMDG747.AutoSize = false;
      this.trkRatioPMDG747.LargeChange = 2;
      this.trkRatioPMDG747.Location = new System.Drawing.Point(182, 118);
      this.trkRatioPMDG747.Maximum = 6;
      this.trkRatioPMDG747.Minimum = 1;
      this.trkRatioPMDG747.Name = "trkRatioPMDG747";
      this.trkRatioPMDG747.Size = new System.Drawing.Size(205, 18);
      this.trkRatioPMDG747.TabIndex = 14;
      this.trkRatioPMDG747.TabStop = false;
      this.trkRatioPMDG747.Tag = "";
      this.toolTip1.SetToolTip(this.trkRatioPMDG747, "This adjusts the save interval ratio for the PMDG\r\n747X aircraft to prevent simulator pauses.");
      this.trkRatioPMDG747.Value = 1;
      this.trkRatioPMDG747.ValueChanged += new System.EventHandler(this.trkRatio_ValueChanged);
      // 
      // lblRatioLDS767
      // 
      this.lblRatioLDS767.AutoSize = true;
      this.lblRatioLDS767.Location = new System.Drawing.Point(7, 143);
      this.lblRatioLDS767.Name = "lblRatioLDS767";
      this.lblRatioLDS767.Size = new System.Drawing.Size(139, 13);
      this.lblRatioLDS767.TabIndex = 13;
      this.lblRatioLDS767.Text = "Level-D 767 Interval (xxxs)";
      // 
      // trkRatioLDS767
      // 
      this.trkRatioLDS767.AutoSize = false;
      this.trkRatioLDS767.LargeChange = 2;
      this.trkRatioLDS767.Location = new System.Drawing.Point(182, 144);
      this.trkRatioLDS767.Maximum = 6;
      this.trkRatioLDS767.Minimum = 1;
      this.trkRatioLDS767.Name = "trkRatioLDS767";
      this.trkRatioLDS767.Size = new System.Drawing.Size(205, 18);
      this.trkRatioLDS767.TabIndex = 12;
      this.trkRatioLDS767.TabStop = false;
      this.toolTip1.SetToolTip(this.trkRatioLDS767, "This adjusts the save interval ratio for the Level-D\r\nSimulations 767 aircraft to avoid simulator pauses.");
      this.trkRatioLDS767.Value = 1;
      this.trkRatioLDS767.ValueChanged += new System.EventHandler(this.trkRatio_ValueChanged);
      // 
      // lblRatio737NGX
      // 
      this.lblRatio737NGX.AutoSize = true;
      this.lblRatio737NGX.Location = new System.Drawing.Point(7, 71);
      this.lblRatio737NGX.Name = "lblRatio737NGX";
      this.lblRatio737NGX.Size = new System.Drawing.Size(151, 13);
      this.lblRatio737NGX.TabIndex = 11;
      this.lblRatio737NGX.Text = "PMDG 737NGX Interval (xxxs)";
      // 
      // trkRatio737NGX
      // 
      this.trkRatio737NGX.AutoSize = false;
      this.trkRatio737NGX.LargeChange = 2;
      this.trkRatio737NGX.Location = new System.Drawing.Point(182, 70);
      this.trkRatio737NGX.Maximum = 6;
      this.trkRatio737NGX.Minimum = 1;
      this.trkRatio737NGX.Name = "trkRatio737NGX";
      this.trkRatio737NGX.Size = new System.Drawing.Size(205, 18);
      this.trkRatio737NGX.TabIndex = 10;
      this.trkRatio737NGX.TabStop = false;
      this.trkRatio737NGX.Tag = "";
      this.toolTip1.SetToolTip(this.trkRatio737NGX, "This adjusts the save interval ratio for the PMDG\r\n737NGX aircraft to prevent simulator pauses.");
      this.trkRatio737NGX.Value = 1;
      this.trkRatio737NGX.ValueChanged += new System.EventHandler(this.trkRatio_ValueChanged);
      // 
      // chkAutoSaveMsg
      // 
      this.chkAutoSaveMsg.AutoSize = true;
      this.chkAutoSaveMsg.Location = new System.Drawing.Point(10, 43);
      this.chkAutoSaveMsg.Name = "chkAutoSaveMsg";
      this.chkAutoSaveMsg.Size = new System.Drawing.Size(158, 17);
      this.chkAutoSaveMsg.TabIndex = 9;
      this.chkAutoSaveMsg.Text = "Log Automatic Flight Saving";
      this.toolTip1.SetToolTip(this.chkAutoSaveMsg, "Checking this box will display a message each time your flight is automtically saved.");
      this.chkAutoSaveMsg.UseVisualStyleBackColor = true;
      this.chkAutoSaveMsg.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // trkAutoSaveInterval
      // 
      this.trkAutoSaveInterval.AutoSize = false;
      this.trkAutoSaveInterval.LargeChange = 15;
      this.trkAutoSaveInterval.Location = new System.Drawing.Point(182, 19);
      this.trkAutoSaveInterval.Maximum = 330;
      this.trkAutoSaveInterval.Minimum = 30;
      this.trkAutoSaveInterval.Name = "trkAutoSaveInterval";
      this.trkAutoSaveInterval.Size = new System.Drawing.Size(205, 18);
      this.trkAutoSaveInterval.SmallChange = 5;
      this.trkAutoSaveInterval.TabIndex = 2;
      this.trkAutoSaveInterval.TabStop = false;
      this.trkAutoSaveInterval.TickFrequency = 15;
      this.toolTip1.SetToolTip(this.trkAutoSaveInterval, "The automatic flight save interval, in seconds.");
      this.trkAutoSaveInterval.Value = 30;
      this.trkAutoSaveInterval.ValueChanged += new System.EventHandler(this.trkAutoSaveInterval_ValueChanged);
      // 
      // chkAutoSave
      // 
      this.chkAutoSave.AutoSize = true;
      this.chkAutoSave.Location = new System.Drawing.Point(10, 20);
      this.chkAutoSave.Name = "chkAutoSave";
      this.chkAutoSave.Size = new System.Drawing.Size(166, 17);
      this.chkAutoSave.TabIndex = 1;
      this.chkAutoSave.Text = "Automatic Flight Saving (xxs)";
      this.toolTip1.SetToolTip(this.chkAutoSave, "Check this box to enable automatically saving\r\nyour Flight Simulator flight every few minutes.");
      this.chkAutoSave.UseVisualStyleBackColor = true;
      this.chkAutoSave.CheckedChanged += new System.EventHandler(this.chkAutoSave_CheckedChanged);
      // 
      // cfgTabFailure
      // 
      this.cfgTabFailure.BackColor = System.Drawing.Color.Transparent;
      this.cfgTabFailure.Controls.Add(this.frmEquipment);
      this.cfgTabFailure.Controls.Add(this.frmInst);
      this.cfgTabFailure.Controls.Add(this.lblMaxFailCount);
      this.cfgTabFailure.Controls.Add(this.lblFailureTitle);
      this.cfgTabFailure.Controls.Add(this.lblMaxFailures);
      this.cfgTabFailure.Controls.Add(this.sldFailureCount);
      this.cfgTabFailure.Location = new System.Drawing.Point(4, 22);
      this.cfgTabFailure.Name = "cfgTabFailure";
      this.cfgTabFailure.Padding = new System.Windows.Forms.Padding(3);
      this.cfgTabFailure.Size = new System.Drawing.Size(420, 392);
      this.cfgTabFailure.TabIndex = 1;
      this.cfgTabFailure.Text = "Failures";
      this.cfgTabFailure.UseVisualStyleBackColor = true;
      // 
      // frmEquipment
      // 
      this.frmEquipment.Controls.Add(this.chkEngine3);
      this.frmEquipment.Controls.Add(this.chkEngine4);
      this.frmEquipment.Controls.Add(this.chkSpoilers);
      this.frmEquipment.Controls.Add(this.chkReverser1);
      this.frmEquipment.Controls.Add(this.chkEngine1);
      this.frmEquipment.Controls.Add(this.chkFlaps);
      this.frmEquipment.Controls.Add(this.chkGear);
      this.frmEquipment.Controls.Add(this.chkReverser3);
      this.frmEquipment.Controls.Add(this.chkPitot);
      this.frmEquipment.Controls.Add(this.chkReverser4);
      this.frmEquipment.Controls.Add(this.chkReverser2);
      this.frmEquipment.Controls.Add(this.chkEngine2);
      this.frmEquipment.Controls.Add(this.sldEquipFailure);
      this.frmEquipment.Controls.Add(this.lblCompFailureTypes);
      this.frmEquipment.Controls.Add(this.lblEQProbability);
      this.frmEquipment.Location = new System.Drawing.Point(6, 227);
      this.frmEquipment.Name = "frmEquipment";
      this.frmEquipment.Size = new System.Drawing.Size(400, 154);
      this.frmEquipment.TabIndex = 12;
      this.frmEquipment.TabStop = false;
      this.frmEquipment.Text = "Aircraft Equipment Failures";
      // 
      // chkEngine3
      // 
      this.chkEngine3.AutoSize = true;
      this.chkEngine3.Enabled = false;
      this.chkEngine3.Location = new System.Drawing.Point(12, 107);
      this.chkEngine3.Name = "chkEngine3";
      this.chkEngine3.Size = new System.Drawing.Size(75, 17);
      this.chkEngine3.TabIndex = 5;
      this.chkEngine3.Text = "Engine #3";
      this.chkEngine3.UseVisualStyleBackColor = true;
      this.chkEngine3.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkEngine4
      // 
      this.chkEngine4.AutoSize = true;
      this.chkEngine4.Enabled = false;
      this.chkEngine4.Location = new System.Drawing.Point(12, 130);
      this.chkEngine4.Name = "chkEngine4";
      this.chkEngine4.Size = new System.Drawing.Size(75, 17);
      this.chkEngine4.TabIndex = 6;
      this.chkEngine4.Text = "Engine #4";
      this.chkEngine4.UseVisualStyleBackColor = true;
      this.chkEngine4.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkSpoilers
      // 
      this.chkSpoilers.AutoSize = true;
      this.chkSpoilers.Location = new System.Drawing.Point(135, 84);
      this.chkSpoilers.Name = "chkSpoilers";
      this.chkSpoilers.Size = new System.Drawing.Size(63, 17);
      this.chkSpoilers.TabIndex = 8;
      this.chkSpoilers.Text = "Spoilers";
      this.chkSpoilers.UseVisualStyleBackColor = true;
      this.chkSpoilers.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkReverser1
      // 
      this.chkReverser1.AutoSize = true;
      this.chkReverser1.Location = new System.Drawing.Point(256, 61);
      this.chkReverser1.Name = "chkReverser1";
      this.chkReverser1.Size = new System.Drawing.Size(121, 17);
      this.chkReverser1.TabIndex = 11;
      this.chkReverser1.Text = "Thrust Reverser #1";
      this.chkReverser1.UseVisualStyleBackColor = true;
      this.chkReverser1.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkEngine1
      // 
      this.chkEngine1.AutoSize = true;
      this.chkEngine1.Location = new System.Drawing.Point(12, 61);
      this.chkEngine1.Name = "chkEngine1";
      this.chkEngine1.Size = new System.Drawing.Size(75, 17);
      this.chkEngine1.TabIndex = 3;
      this.chkEngine1.Text = "Engine #1";
      this.chkEngine1.UseVisualStyleBackColor = true;
      this.chkEngine1.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkFlaps
      // 
      this.chkFlaps.AutoSize = true;
      this.chkFlaps.Location = new System.Drawing.Point(135, 61);
      this.chkFlaps.Name = "chkFlaps";
      this.chkFlaps.Size = new System.Drawing.Size(78, 17);
      this.chkFlaps.TabIndex = 7;
      this.chkFlaps.Text = "Wing Flaps";
      this.chkFlaps.UseVisualStyleBackColor = true;
      this.chkFlaps.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkGear
      // 
      this.chkGear.AutoSize = true;
      this.chkGear.Location = new System.Drawing.Point(135, 107);
      this.chkGear.Name = "chkGear";
      this.chkGear.Size = new System.Drawing.Size(89, 17);
      this.chkGear.TabIndex = 9;
      this.chkGear.Text = "Landing Gear";
      this.chkGear.UseVisualStyleBackColor = true;
      this.chkGear.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkReverser3
      // 
      this.chkReverser3.AutoSize = true;
      this.chkReverser3.Enabled = false;
      this.chkReverser3.Location = new System.Drawing.Point(256, 107);
      this.chkReverser3.Name = "chkReverser3";
      this.chkReverser3.Size = new System.Drawing.Size(121, 17);
      this.chkReverser3.TabIndex = 13;
      this.chkReverser3.Text = "Thrust Reverser #3";
      this.chkReverser3.UseVisualStyleBackColor = true;
      this.chkReverser3.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkPitot
      // 
      this.chkPitot.AutoSize = true;
      this.chkPitot.Location = new System.Drawing.Point(135, 130);
      this.chkPitot.Name = "chkPitot";
      this.chkPitot.Size = new System.Drawing.Size(74, 17);
      this.chkPitot.TabIndex = 10;
      this.chkPitot.Text = "Pitot Heat";
      this.chkPitot.UseVisualStyleBackColor = true;
      this.chkPitot.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkReverser4
      // 
      this.chkReverser4.AutoSize = true;
      this.chkReverser4.Enabled = false;
      this.chkReverser4.Location = new System.Drawing.Point(256, 130);
      this.chkReverser4.Name = "chkReverser4";
      this.chkReverser4.Size = new System.Drawing.Size(121, 17);
      this.chkReverser4.TabIndex = 14;
      this.chkReverser4.Text = "Thrust Reverser #4";
      this.chkReverser4.UseVisualStyleBackColor = true;
      this.chkReverser4.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkReverser2
      // 
      this.chkReverser2.AutoSize = true;
      this.chkReverser2.Location = new System.Drawing.Point(256, 84);
      this.chkReverser2.Name = "chkReverser2";
      this.chkReverser2.Size = new System.Drawing.Size(121, 17);
      this.chkReverser2.TabIndex = 12;
      this.chkReverser2.Text = "Thrust Reverser #2";
      this.chkReverser2.UseVisualStyleBackColor = true;
      this.chkReverser2.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkEngine2
      // 
      this.chkEngine2.AutoSize = true;
      this.chkEngine2.Location = new System.Drawing.Point(12, 84);
      this.chkEngine2.Name = "chkEngine2";
      this.chkEngine2.Size = new System.Drawing.Size(75, 17);
      this.chkEngine2.TabIndex = 4;
      this.chkEngine2.Text = "Engine #2";
      this.chkEngine2.UseVisualStyleBackColor = true;
      this.chkEngine2.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // sldEquipFailure
      // 
      this.sldEquipFailure.AutoSize = false;
      this.sldEquipFailure.Location = new System.Drawing.Point(205, 20);
      this.sldEquipFailure.Maximum = 100;
      this.sldEquipFailure.Name = "sldEquipFailure";
      this.sldEquipFailure.Size = new System.Drawing.Size(188, 18);
      this.sldEquipFailure.TabIndex = 1;
      this.sldEquipFailure.TickFrequency = 10;
      this.sldEquipFailure.ValueChanged += new System.EventHandler(this.sldEquipFailure_ValueChanged);
      // 
      // lblCompFailureTypes
      // 
      this.lblCompFailureTypes.AutoSize = true;
      this.lblCompFailureTypes.Location = new System.Drawing.Point(7, 41);
      this.lblCompFailureTypes.Name = "lblCompFailureTypes";
      this.lblCompFailureTypes.Size = new System.Drawing.Size(191, 13);
      this.lblCompFailureTypes.TabIndex = 2;
      this.lblCompFailureTypes.Text = "Allow the following equipment failures:";
      // 
      // lblEQProbability
      // 
      this.lblEQProbability.Location = new System.Drawing.Point(6, 20);
      this.lblEQProbability.Name = "lblEQProbability";
      this.lblEQProbability.Size = new System.Drawing.Size(193, 13);
      this.lblEQProbability.TabIndex = 0;
      this.lblEQProbability.Text = "Failure Probability";
      // 
      // frmInst
      // 
      this.frmInst.Controls.Add(this.chkCOM1);
      this.frmInst.Controls.Add(this.chkADF);
      this.frmInst.Controls.Add(this.chkAltimeter);
      this.frmInst.Controls.Add(this.chkNAV1);
      this.frmInst.Controls.Add(this.chkAttitude);
      this.frmInst.Controls.Add(this.chkASI);
      this.frmInst.Controls.Add(this.chkCOM2);
      this.frmInst.Controls.Add(this.chkCompass);
      this.frmInst.Controls.Add(this.chkVSI);
      this.frmInst.Controls.Add(this.chkNAV2);
      this.frmInst.Controls.Add(this.chkTransponder);
      this.frmInst.Controls.Add(this.chkFuel);
      this.frmInst.Controls.Add(this.sldInstFailure);
      this.frmInst.Controls.Add(this.lblInstFailureTypes);
      this.frmInst.Controls.Add(this.lblInstProbability);
      this.frmInst.Location = new System.Drawing.Point(6, 65);
      this.frmInst.Name = "frmInst";
      this.frmInst.Size = new System.Drawing.Size(400, 156);
      this.frmInst.TabIndex = 11;
      this.frmInst.TabStop = false;
      this.frmInst.Text = "Instrumentation Failures";
      // 
      // chkCOM1
      // 
      this.chkCOM1.AutoSize = true;
      this.chkCOM1.Location = new System.Drawing.Point(135, 61);
      this.chkCOM1.Name = "chkCOM1";
      this.chkCOM1.Size = new System.Drawing.Size(85, 17);
      this.chkCOM1.TabIndex = 7;
      this.chkCOM1.Text = "COM1 Radio";
      this.chkCOM1.UseVisualStyleBackColor = true;
      this.chkCOM1.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkADF
      // 
      this.chkADF.AutoSize = true;
      this.chkADF.Location = new System.Drawing.Point(12, 61);
      this.chkADF.Name = "chkADF";
      this.chkADF.Size = new System.Drawing.Size(76, 17);
      this.chkADF.TabIndex = 3;
      this.chkADF.Text = "ADF Radio";
      this.chkADF.UseVisualStyleBackColor = true;
      this.chkADF.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkAltimeter
      // 
      this.chkAltimeter.AutoSize = true;
      this.chkAltimeter.Location = new System.Drawing.Point(12, 84);
      this.chkAltimeter.Name = "chkAltimeter";
      this.chkAltimeter.Size = new System.Drawing.Size(69, 17);
      this.chkAltimeter.TabIndex = 4;
      this.chkAltimeter.Text = "Altimeter";
      this.chkAltimeter.UseVisualStyleBackColor = true;
      this.chkAltimeter.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkNAV1
      // 
      this.chkNAV1.AutoSize = true;
      this.chkNAV1.Location = new System.Drawing.Point(256, 61);
      this.chkNAV1.Name = "chkNAV1";
      this.chkNAV1.Size = new System.Drawing.Size(82, 17);
      this.chkNAV1.TabIndex = 11;
      this.chkNAV1.Text = "NAV1 Radio";
      this.chkNAV1.UseVisualStyleBackColor = true;
      this.chkNAV1.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkAttitude
      // 
      this.chkAttitude.AutoSize = true;
      this.chkAttitude.Location = new System.Drawing.Point(12, 107);
      this.chkAttitude.Name = "chkAttitude";
      this.chkAttitude.Size = new System.Drawing.Size(111, 17);
      this.chkAttitude.TabIndex = 5;
      this.chkAttitude.Text = "Attitude Indicator";
      this.chkAttitude.UseVisualStyleBackColor = true;
      this.chkAttitude.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkASI
      // 
      this.chkASI.AutoSize = true;
      this.chkASI.Location = new System.Drawing.Point(12, 130);
      this.chkASI.Name = "chkASI";
      this.chkASI.Size = new System.Drawing.Size(114, 17);
      this.chkASI.TabIndex = 6;
      this.chkASI.Text = "Airspeed Indicator";
      this.chkASI.UseVisualStyleBackColor = true;
      this.chkASI.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkCOM2
      // 
      this.chkCOM2.AutoSize = true;
      this.chkCOM2.Location = new System.Drawing.Point(135, 84);
      this.chkCOM2.Name = "chkCOM2";
      this.chkCOM2.Size = new System.Drawing.Size(85, 17);
      this.chkCOM2.TabIndex = 8;
      this.chkCOM2.Text = "COM2 Radio";
      this.chkCOM2.UseVisualStyleBackColor = true;
      this.chkCOM2.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkCompass
      // 
      this.chkCompass.AutoSize = true;
      this.chkCompass.Location = new System.Drawing.Point(135, 107);
      this.chkCompass.Name = "chkCompass";
      this.chkCompass.Size = new System.Drawing.Size(69, 17);
      this.chkCompass.TabIndex = 9;
      this.chkCompass.Text = "Compass";
      this.chkCompass.UseVisualStyleBackColor = true;
      this.chkCompass.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkVSI
      // 
      this.chkVSI.AutoSize = true;
      this.chkVSI.Location = new System.Drawing.Point(256, 130);
      this.chkVSI.Name = "chkVSI";
      this.chkVSI.Size = new System.Drawing.Size(128, 17);
      this.chkVSI.TabIndex = 14;
      this.chkVSI.Text = "Vertical Speed Gauge";
      this.chkVSI.UseVisualStyleBackColor = true;
      this.chkVSI.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkNAV2
      // 
      this.chkNAV2.AutoSize = true;
      this.chkNAV2.Location = new System.Drawing.Point(256, 84);
      this.chkNAV2.Name = "chkNAV2";
      this.chkNAV2.Size = new System.Drawing.Size(82, 17);
      this.chkNAV2.TabIndex = 12;
      this.chkNAV2.Text = "NAV2 Radio";
      this.chkNAV2.UseVisualStyleBackColor = true;
      this.chkNAV2.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkTransponder
      // 
      this.chkTransponder.AutoSize = true;
      this.chkTransponder.Location = new System.Drawing.Point(256, 107);
      this.chkTransponder.Name = "chkTransponder";
      this.chkTransponder.Size = new System.Drawing.Size(87, 17);
      this.chkTransponder.TabIndex = 13;
      this.chkTransponder.Text = "Transponder";
      this.chkTransponder.UseVisualStyleBackColor = true;
      this.chkTransponder.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // chkFuel
      // 
      this.chkFuel.AutoSize = true;
      this.chkFuel.Location = new System.Drawing.Point(135, 130);
      this.chkFuel.Name = "chkFuel";
      this.chkFuel.Size = new System.Drawing.Size(80, 17);
      this.chkFuel.TabIndex = 10;
      this.chkFuel.Text = "Fuel Gauge";
      this.chkFuel.UseVisualStyleBackColor = true;
      this.chkFuel.CheckedChanged += new System.EventHandler(this.isChanged);
      // 
      // sldInstFailure
      // 
      this.sldInstFailure.AutoSize = false;
      this.sldInstFailure.Location = new System.Drawing.Point(205, 20);
      this.sldInstFailure.Maximum = 100;
      this.sldInstFailure.Name = "sldInstFailure";
      this.sldInstFailure.Size = new System.Drawing.Size(188, 18);
      this.sldInstFailure.TabIndex = 1;
      this.sldInstFailure.TickFrequency = 10;
      this.sldInstFailure.ValueChanged += new System.EventHandler(this.sldInstFailure_ValueChanged);
      // 
      // lblInstFailureTypes
      // 
      this.lblInstFailureTypes.AutoSize = true;
      this.lblInstFailureTypes.Location = new System.Drawing.Point(7, 41);
      this.lblInstFailureTypes.Name = "lblInstFailureTypes";
      this.lblInstFailureTypes.Size = new System.Drawing.Size(192, 13);
      this.lblInstFailureTypes.TabIndex = 2;
      this.lblInstFailureTypes.Text = "Allow the following instrument failures:";
      // 
      // lblInstProbability
      // 
      this.lblInstProbability.Location = new System.Drawing.Point(6, 20);
      this.lblInstProbability.Name = "lblInstProbability";
      this.lblInstProbability.Size = new System.Drawing.Size(193, 13);
      this.lblInstProbability.TabIndex = 0;
      this.lblInstProbability.Text = "Failure Probability";
      // 
      // lblMaxFailCount
      // 
      this.lblMaxFailCount.Location = new System.Drawing.Point(208, 41);
      this.lblMaxFailCount.Name = "lblMaxFailCount";
      this.lblMaxFailCount.Size = new System.Drawing.Size(25, 13);
      this.lblMaxFailCount.TabIndex = 9;
      this.lblMaxFailCount.Text = "0";
      this.lblMaxFailCount.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // lblFailureTitle
      // 
      this.lblFailureTitle.AutoSize = true;
      this.lblFailureTitle.Location = new System.Drawing.Point(6, 3);
      this.lblFailureTitle.Name = "lblFailureTitle";
      this.lblFailureTitle.Size = new System.Drawing.Size(340, 26);
      this.lblFailureTitle.TabIndex = 7;
      this.lblFailureTitle.Text = "Select the type of equipment failures you wish to simulate at random.\r\nFailures may only be simulated on training flights.";
      // 
      // lblMaxFailures
      // 
      this.lblMaxFailures.AutoSize = true;
      this.lblMaxFailures.Location = new System.Drawing.Point(6, 41);
      this.lblMaxFailures.Name = "lblMaxFailures";
      this.lblMaxFailures.Size = new System.Drawing.Size(196, 13);
      this.lblMaxFailures.TabIndex = 8;
      this.lblMaxFailures.Text = "Maximum Number of Failures per Flight:";
      // 
      // sldFailureCount
      // 
      this.sldFailureCount.AutoSize = false;
      this.sldFailureCount.Location = new System.Drawing.Point(239, 41);
      this.sldFailureCount.Name = "sldFailureCount";
      this.sldFailureCount.Size = new System.Drawing.Size(164, 18);
      this.sldFailureCount.TabIndex = 10;
      this.sldFailureCount.Value = 1;
      this.sldFailureCount.ValueChanged += new System.EventHandler(this.sldFailureCount_ValueChanged);
      // 
      // lblRV
      // 
      this.lblRV.Location = new System.Drawing.Point(0, 0);
      this.lblRV.Name = "lblRV";
      this.lblRV.Size = new System.Drawing.Size(100, 23);
      this.lblRV.TabIndex = 0;
      // 
      // lblPV
      // 
      this.lblPV.Location = new System.Drawing.Point(0, 0);
      this.lblPV.Name = "lblPV";
      this.lblPV.Size = new System.Drawing.Size(100, 23);
      this.lblPV.TabIndex = 0;
      // 
      // lblRVolume
      // 
      this.lblRVolume.Location = new System.Drawing.Point(0, 0);
      this.lblRVolume.Name = "lblRVolume";
      this.lblRVolume.Size = new System.Drawing.Size(100, 23);
      this.lblRVolume.TabIndex = 0;
      // 
      // trkRVolume
      // 
      this.trkRVolume.Location = new System.Drawing.Point(0, 0);
      this.trkRVolume.Name = "trkRVolume";
      this.trkRVolume.Size = new System.Drawing.Size(104, 45);
      this.trkRVolume.TabIndex = 0;
      // 
      // trkPVolume
      // 
      this.trkPVolume.Location = new System.Drawing.Point(0, 0);
      this.trkPVolume.Name = "trkPVolume";
      this.trkPVolume.Size = new System.Drawing.Size(104, 45);
      this.trkPVolume.TabIndex = 0;
      // 
      // lblPVolume
      // 
      this.lblPVolume.Location = new System.Drawing.Point(0, 0);
      this.lblPVolume.Name = "lblPVolume";
      this.lblPVolume.Size = new System.Drawing.Size(100, 23);
      this.lblPVolume.TabIndex = 0;
      // 
      // cboRecordDevice
      // 
      this.cboRecordDevice.Location = new System.Drawing.Point(0, 0);
      this.cboRecordDevice.Name = "cboRecordDevice";
      this.cboRecordDevice.Size = new System.Drawing.Size(121, 21);
      this.cboRecordDevice.TabIndex = 0;
      // 
      // cboPlayDevice
      // 
      this.cboPlayDevice.Location = new System.Drawing.Point(0, 0);
      this.cboPlayDevice.Name = "cboPlayDevice";
      this.cboPlayDevice.Size = new System.Drawing.Size(121, 21);
      this.cboPlayDevice.TabIndex = 0;
      // 
      // lblRecordDevice
      // 
      this.lblRecordDevice.Location = new System.Drawing.Point(0, 0);
      this.lblRecordDevice.Name = "lblRecordDevice";
      this.lblRecordDevice.Size = new System.Drawing.Size(100, 23);
      this.lblRecordDevice.TabIndex = 0;
      // 
      // lblPlayDevice
      // 
      this.lblPlayDevice.Location = new System.Drawing.Point(0, 0);
      this.lblPlayDevice.Name = "lblPlayDevice";
      this.lblPlayDevice.Size = new System.Drawing.Size(100, 23);
      this.lblPlayDevice.TabIndex = 0;
      // 
      // frmConfig
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(434, 426);
      this.Controls.Add(this.cfgTabs);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmConfig";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Text = "fenviRex Configuration";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmConfig_FormClosing);
      this.Load += new System.EventHandler(this.frmConfig_Load);
      this.cfgTabs.ResumeLayout(false);
      this.cfgTabGeneral.ResumeLayout(false);
      this.grpFilter.ResumeLayout(false);
      this.grpFilter.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trkAirportDistanceFilter)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkMaxRunwayFilter)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkMinRunwayFilter)).EndInit();
      this.cfgGeneral.ResumeLayout(false);
      this.cfgGeneral.PerformLayout();
      this.cfgTabPerf.ResumeLayout(false);
      this.cfgAutoSave.ResumeLayout(false);
      this.cfgAutoSave.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatio777X)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatioLP7X7)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatioPMDGMD11)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatioPMDG747)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatioLDS767)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRatio737NGX)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkAutoSaveInterval)).EndInit();
      this.cfgTabFailure.ResumeLayout(false);
      this.cfgTabFailure.PerformLayout();
      this.frmEquipment.ResumeLayout(false);
      this.frmEquipment.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sldEquipFailure)).EndInit();
      this.frmInst.ResumeLayout(false);
      this.frmInst.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sldInstFailure)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sldFailureCount)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkRVolume)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trkPVolume)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TabControl cfgTabs;
    private System.Windows.Forms.TabPage cfgTabGeneral;
    private System.Windows.Forms.TabPage cfgTabFailure;
    private System.Windows.Forms.GroupBox frmEquipment;
    private System.Windows.Forms.CheckBox chkEngine3;
    private System.Windows.Forms.CheckBox chkEngine4;
    private System.Windows.Forms.CheckBox chkSpoilers;
    private System.Windows.Forms.CheckBox chkReverser1;
    private System.Windows.Forms.CheckBox chkEngine1;
    private System.Windows.Forms.CheckBox chkFlaps;
    private System.Windows.Forms.CheckBox chkGear;
    private System.Windows.Forms.CheckBox chkReverser3;
    private System.Windows.Forms.CheckBox chkPitot;
    private System.Windows.Forms.CheckBox chkReverser4;
    private System.Windows.Forms.CheckBox chkReverser2;
    private System.Windows.Forms.CheckBox chkEngine2;
    private System.Windows.Forms.Label lblCompFailureTypes;
    private System.Windows.Forms.Label lblEQProbability;
    private System.Windows.Forms.GroupBox frmInst;
    private System.Windows.Forms.CheckBox chkCOM1;
    private System.Windows.Forms.CheckBox chkADF;
    private System.Windows.Forms.CheckBox chkAltimeter;
    private System.Windows.Forms.CheckBox chkNAV1;
    private System.Windows.Forms.CheckBox chkAttitude;
    private System.Windows.Forms.CheckBox chkASI;
    private System.Windows.Forms.CheckBox chkCOM2;
    private System.Windows.Forms.CheckBox chkCompass;
    private System.Windows.Forms.CheckBox chkVSI;
    private System.Windows.Forms.CheckBox chkNAV2;
    private System.Windows.Forms.CheckBox chkTransponder;
    private System.Windows.Forms.CheckBox chkFuel;
    private System.Windows.Forms.Label lblInstFailureTypes;
    private System.Windows.Forms.Label lblInstProbability;
    private System.Windows.Forms.Label lblMaxFailCount;
    private System.Windows.Forms.Label lblFailureTitle;
    private System.Windows.Forms.Label lblMaxFailures;
    private System.Windows.Forms.GroupBox cfgGeneral;
    private System.Windows.Forms.CheckBox chkCrashDetect;
    private System.Windows.Forms.CheckBox chkHideMinimized;
    private System.Windows.Forms.CheckBox chkShowDebug;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.CheckBox chkLandingSpeed;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar sldEquipFailure;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar sldInstFailure;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar sldFailureCount;
    private System.Windows.Forms.CheckBox chkTXControl;
    private System.Windows.Forms.ComboBox cboRecordDevice;
    private System.Windows.Forms.ComboBox cboPlayDevice;
    private System.Windows.Forms.Label lblRecordDevice;
    private System.Windows.Forms.Label lblPlayDevice;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkPVolume;
    private System.Windows.Forms.Label lblPVolume;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkRVolume;
    private System.Windows.Forms.Label lblRVolume;
    private System.Windows.Forms.Label lblRV;
    private System.Windows.Forms.Label lblPV;
    private System.Windows.Forms.CheckBox chkLastAirportWarn;
    private System.Windows.Forms.CheckBox chkNoAcceleration;
    private System.Windows.Forms.TabPage cfgTabPerf;
    private System.Windows.Forms.GroupBox cfgAutoSave;
    private System.Windows.Forms.CheckBox chkAutoSaveMsg;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkAutoSaveInterval;
    private System.Windows.Forms.CheckBox chkAutoSave;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkRatio737NGX;
    private System.Windows.Forms.Label lblRatio737NGX;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkRatioLDS767;
    private System.Windows.Forms.Label lblRatioLDS767;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkRatioPMDG747;
    private System.Windows.Forms.Label lblRatioPMDG747;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkRatioPMDGMD11;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkRatioLP7X7;
    private System.Windows.Forms.Label lblRatioPMDGMD11;
    private System.Windows.Forms.Label lblRatioLP7X7;
    private System.Windows.Forms.CheckBox chkDisableJetways;
    private System.Windows.Forms.Timer tmrJoyButton;
    private System.Windows.Forms.CheckBox chkNoTurbo;
    private System.Windows.Forms.GroupBox grpFilter;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkMinRunwayFilter;
    private System.Windows.Forms.CheckBox chkAirportDistanceFilter;
    private System.Windows.Forms.CheckBox chkMinRunwayFilter;
    private System.Windows.Forms.CheckBox chkMaxRunwayFilter;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkMaxRunwayFilter;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkAirportDistanceFilter;
    private System.Windows.Forms.Label lblRatio777X;
    private Fusionbird.FusionToolkit.FusionTrackBar.FusionTrackBar trkRatio777X;
    private System.Windows.Forms.CheckBox chkAirportPavedRwy;
  }
}
