/*
 * Loads the settings held in Main.config into a tabbed dialog when the form loads. Every edit
 * raises one _isChanged flag, and on closing the user is asked whether to save, which writes the
 * controls back to Main.config and a freshly built Failures object. The constructor links controls
 * through their Tag properties, and the shared handlers trkRatio_ValueChanged and enableTagTrack
 * depend on those links. ShowTabPage hides or restores tabs while keeping the General,
 * Performance, Failure order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Forms = FenviRex.Forms;

namespace FenviRex
{
  public partial class frmConfig : Form
  {
    #region Constructor / Destructor / Dispose

    public frmConfig()
    {
      InitializeComponent();

      // chkAutoSave_CheckedChanged enables or disables this whole group at once, so a control
      // added to the auto-save panel must also be listed here to follow the checkbox.
      AUTOSAVE_CONTROLS = new Control[] { trkAutoSaveInterval, chkAutoSaveMsg, lblRatio737NGX, lblRatio777X, lblRatioLDS767, lblRatioPMDG747, lblRatioPMDGMD11, lblRatioLP7X7, trkRatio737NGX, trkRatio777X, trkRatioLDS767, trkRatioPMDG747, trkRatioPMDGMD11, trkRatioLP7X7 };
      AUTOSAVE_TRACKBARS  = new TrackBar[] { trkRatio737NGX, trkRatio777X, trkRatioLDS767, trkRatioPMDG747, trkRatioPMDGMD11, trkRatioLP7X7 };

      // These Tag values replace the empty string Tags set by the designer. trkRatio_ValueChanged
      // reads Tag as the Label whose text it rewrites, so these links must be in place before any
      // ratio handler runs.
      trkRatio737NGX.Tag = lblRatio737NGX;
      trkRatio777X.Tag = lblRatio777X;
      trkRatioLDS767.Tag = lblRatioLDS767;
      trkRatioPMDG747.Tag = lblRatioPMDG747;
      trkRatioPMDGMD11.Tag = lblRatioPMDGMD11;
      trkRatioLP7X7.Tag = lblRatioLP7X7;

      // enableTagTrack reads each checkbox's Tag to find the trackbar it enables or disables.
      chkMaxRunwayFilter.Tag = trkMaxRunwayFilter;
      chkMinRunwayFilter.Tag = trkMinRunwayFilter;
      chkAirportDistanceFilter.Tag = trkAirportDistanceFilter;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      // Clears the shared Forms.Config reference so it no longer points at this disposed form.
      Forms.Config = null;
      base.Dispose(disposing);
    }

    #endregion


    #region Private Methods / Event Handlers

    /// <summary>
    /// Set by every change handler, including changes made in code. frmConfig_Load therefore resets
    /// it at the end, after its own assignments have fired those handlers.
    /// </summary>
    private bool _isChanged = false;
    private readonly IEnumerable<Control> AUTOSAVE_CONTROLS;
    private readonly IEnumerable<TrackBar> AUTOSAVE_TRACKBARS;


    /// <summary>
    /// Hide or show tab pages.
    /// </summary>
    internal enum TabPages : byte { General, Performance, Failure }
    internal void ShowTabPage(TabPages page, bool bShow)
    {
      // The enum value is used as an index into pages, so the enum order must match the array
      // order.
      int idx = (byte)page;
      var pages = new TabPage[] { cfgTabGeneral, cfgTabPerf, cfgTabFailure };
      if (!bShow)
      {
        // remove tab page to hide it
        cfgTabs.TabPages.Remove(pages[idx]);
      }
      else
      {
        // When showing a page, the loop below walks back to the nearest earlier page that is still
        // present and inserts after it. For example, to show Failure while Performance is hidden,
        // idx goes 1 (absent) and then 0 (General, present), so Failure is placed right after
        // General. If no earlier page is present, it goes in at index 0.
        if (cfgTabs.TabPages.IndexOf(pages[idx]) != -1)
          return; // visible already

        // compute page insert index based on existing page indicies
        for (--idx; idx >= 0 && cfgTabs.TabPages.IndexOf(pages[idx]) == -1; --idx) ;
        if (idx == -1)
          cfgTabs.TabPages.Insert(0, pages[(byte)page]);
        else
          cfgTabs.TabPages.Insert(cfgTabs.TabPages.IndexOf(pages[idx]) + 1, pages[(byte)page]);
      }
    }

    /// <summary>
    /// Initialize the configuration form.
    /// </summary>
    private void frmConfig_Load(object sender, EventArgs e)
    {
      chkLandingSpeed.Checked = Main.config.ShowLandingSpeed;
      chkHideMinimized.Checked = Main.config.HideWhenMinimized;
      chkCrashDetect.Checked = Main.config.CrashDetect;
      chkShowDebug.Checked = Main.config.ShowDebug;
      chkNoTurbo.Checked = Main.config.NoTurboMode;

      chkAutoSaveMsg.Checked = Main.config.AutoSaveMessage;

      chkTXControl.Checked = Main.config.TXControl;
      chkNoAcceleration.Checked = Main.config.NoAcceleration;
      chkLastAirportWarn.Checked = Main.config.LastAirportWarning;
      chkDisableJetways.Checked = Main.config.NoJetwayControl;
      chkAirportPavedRwy.Checked = Main.config.AirportOnlyPavedRunways;

      // airport filtering information
      chkMaxRunwayFilter.Checked = Main.config.AirportMaxRunwayFilter > 0;
      trkMaxRunwayFilter.Enabled = chkMaxRunwayFilter.Checked;
      // Clamps the stored value into the trackbar range, so a stored 0 ("filter off") shows as 500
      // and 12000 shows as 8000. The assignment can also fire the rounding handler.
      trkMaxRunwayFilter.Value = Math.Max(trkMaxRunwayFilter.Minimum, Math.Min(trkMaxRunwayFilter.Maximum, Main.config.AirportMaxRunwayFilter));
      chkMinRunwayFilter.Checked = Main.config.AirportMinRunwayFilter > 0;
      trkMinRunwayFilter.Enabled = chkMinRunwayFilter.Checked;
      trkMinRunwayFilter.Value = Math.Max(trkMinRunwayFilter.Minimum, Math.Min(trkMinRunwayFilter.Maximum, Main.config.AirportMinRunwayFilter));
      chkAirportDistanceFilter.Checked = Main.config.AirportDistanceFilter > 0;
      trkAirportDistanceFilter.Enabled = chkAirportDistanceFilter.Checked;
      trkAirportDistanceFilter.Value = Math.Max(trkAirportDistanceFilter.Minimum, Math.Min(trkAirportDistanceFilter.Maximum, Main.config.AirportDistanceFilter));

      // ValueChanged fires only when Value actually changes, so the handlers are called directly
      // to make the checkbox captions show the value even when it matched the designer default.
      EventArgs dummy = new EventArgs();
      trkMaxRunwayFilter_ValueChanged(trkMaxRunwayFilter, dummy);
      trkMinRunwayFilter_ValueChanged(trkMinRunwayFilter, dummy);
      trkAirportDistanceFilter_ValueChanged(trkAirportDistanceFilter, dummy);

      // automatic flight save
      chkAutoSaveMsg.Enabled = !Main.config.DisableAutoSave;
      chkAutoSave.Checked = !Main.config.DisableAutoSave;
      // Unlike the filter values above, the interval and ratios are assigned without clamping.
      // Stored values are expected to lie within the designer ranges of 30..330 and 1..6.
      trkAutoSaveInterval.Value = Main.config.AutoSaveInterval;
      trkAutoSaveInterval.Enabled = !Main.config.DisableAutoSave;
      trkRatio737NGX.Value = Main.config.GetAutoSaveRatio(AircraftSDK.PMCommunity737NGX);
      trkRatio777X.Value = Main.config.GetAutoSaveRatio(AircraftSDK.PMCommunity777X);
      trkRatioLDS767.Value = Main.config.GetAutoSaveRatio(AircraftSDK.LevelD767);
      trkRatioLP7X7.Value = Main.config.GetAutoSaveRatio(AircraftSDK.LonnyPayne7X7);
      trkRatioPMDG747.Value = Main.config.GetAutoSaveRatio(AircraftSDK.PMComuinty747QOTSII);
      trkRatioPMDGMD11.Value = Main.config.GetAutoSaveRatio(AircraftSDK.PMCommunityMD11);
      chkAutoSave.Text = string.Format("Automatic Flight Saving ({0}s)", trkAutoSaveInterval.Value);
      // Runs after both the interval and every ratio are set, so each label shows the final
      // interval × ratio.
      foreach (var trk in AUTOSAVE_TRACKBARS)
        trkRatio_ValueChanged(trk, dummy);

      // read failure configuration and populate controls.
      Failures fail = Main.config.FailureConfig;
      sldFailureCount.Value = fail.MaxFailures;
      sldInstFailure.Value = fail.InstrumentFailureProbability;
      sldEquipFailure.Value = fail.EquipmentFailureProbability;
      chkADF.Checked = fail.ADF;
      chkAltimeter.Checked = fail.Altimeter;
      chkAttitude.Checked = fail.Attitude;
      chkASI.Checked = fail.Airspeed;
      chkCOM1.Checked = fail.COM1;
      chkCOM2.Checked = fail.COM2;
      chkCompass.Checked = fail.Compass;
      chkFuel.Checked = fail.Fuel;
      chkNAV1.Checked = fail.NAV1;
      chkNAV2.Checked = fail.NAV2;
      chkTransponder.Checked = fail.Transponder;
      chkVSI.Checked = fail.VerticalSpeed;
      chkFlaps.Checked = fail.Flaps;
      chkSpoilers.Checked = fail.Spoilers;
      chkGear.Checked = fail.Gear;
      chkPitot.Checked = fail.PitotHeat;
      // Falls back to two engines when no aircraft info is available. Engines and reversers beyond
      // the count are disabled but still show their stored checked state. Index 0 of both arrays
      // is null so that i matches the engine number 1..4.
      int count = (Main.acInfo != null) ? (int)Main.acInfo.EngineCount : 2;
      CheckBox[] engines = new CheckBox[] { null, chkEngine1, chkEngine2, chkEngine3, chkEngine4 };
      CheckBox[] reversers = new CheckBox[] { null, chkReverser1, chkReverser2, chkReverser3, chkReverser4 };
      for (short i = 1; i <= 4; ++i)
      {
        engines[i].Enabled = (count >= i);
        engines[i].Checked = fail.EngineFailure(i);
        reversers[i].Enabled = (count >= i);
        reversers[i].Checked = fail.ReverserFailure(i);
      }
      // Discards the changes flagged by the assignments above, so merely opening and closing the
      // form does not prompt to save.
      _isChanged = false;

      // display this form with an fixed tool window border
      DPI.SetFormBorder(this, FormBorderStyle.FixedToolWindow);
      Forms.Position.Load(this, true);
    }

    /// <summary>
    /// Update the config based on the current state of the UI
    /// </summary>
    private void updateConfig()
    {
      Main.config.HideWhenMinimized = chkHideMinimized.Checked;
      Main.config.CrashDetect = chkCrashDetect.Checked;
      Main.config.NoTurboMode = chkNoTurbo.Checked;
      Main.config.ShowDebug = chkShowDebug.Checked;

      Main.config.ShowLandingSpeed = chkLandingSpeed.Checked;
      Main.config.TXControl = chkTXControl.Checked;
      Main.config.NoJetwayControl = chkDisableJetways.Checked;
      Main.config.NoAcceleration = chkNoAcceleration.Checked;
      Main.config.LastAirportWarning = chkLastAirportWarn.Checked;

      Main.config.DisableAutoSave = !chkAutoSave.Checked;
      Main.config.AutoSaveMessage = chkAutoSaveMsg.Checked;
      // Rounds the interval down to a multiple of 5, for example 247 becomes 245.
      Main.config.AutoSaveInterval = trkAutoSaveInterval.Value - (trkAutoSaveInterval.Value % 5);
      Main.config.SetAutoSaveRatio(AircraftSDK.LevelD767, trkRatioLDS767.Value);
      Main.config.SetAutoSaveRatio(AircraftSDK.LonnyPayne7X7, trkRatioLP7X7.Value);
      Main.config.SetAutoSaveRatio(AircraftSDK.PMCommunity737NGX, trkRatio737NGX.Value);
      Main.config.SetAutoSaveRatio(AircraftSDK.PMCommunity777X, trkRatio777X.Value);
      Main.config.SetAutoSaveRatio(AircraftSDK.PMComuinty747QOTSII, trkRatioPMDG747.Value);
      Main.config.SetAutoSaveRatio(AircraftSDK.PMCommunityMD11, trkRatioPMDGMD11.Value);

      // Airport display filtering information.
      Main.config.AirportDistanceFilter = chkAirportDistanceFilter.Checked ? trkAirportDistanceFilter.Value : 0;
      Main.config.AirportMaxRunwayFilter = chkMaxRunwayFilter.Checked ? trkMaxRunwayFilter.Value : 0;
      Main.config.AirportMinRunwayFilter = chkMinRunwayFilter.Checked ? trkMinRunwayFilter.Value : 0;
      Main.config.AirportOnlyPavedRunways = chkAirportPavedRwy.Checked;
      Forms.Main.UpdateAirportFilter(true); // refresh airport display
    }

    /// <summary>
    /// Update the failure configuration based on the current state of the UI.
    /// </summary>
    private void updateFailures()
    {
      // Builds the failure set from scratch and replaces FailureConfig as a whole. Disabled engine
      // and reverser boxes are still written with their checked state.
      Failures fail = new Failures();
      fail.InstrumentFailureProbability = (short)sldInstFailure.Value;
      fail.EquipmentFailureProbability = (short)sldEquipFailure.Value;
      fail.MaxFailures = (ushort)sldFailureCount.Value;
      fail.ADF = chkADF.Checked;
      fail.Altimeter = chkAltimeter.Checked;
      fail.Attitude = chkAttitude.Checked;
      fail.Airspeed = chkASI.Checked;
      fail.COM1 = chkCOM1.Checked;
      fail.COM2 = chkCOM2.Checked;
      fail.Compass = chkCompass.Checked;
      fail.Fuel = chkFuel.Checked;
      fail.NAV1 = chkNAV1.Checked;
      fail.NAV2 = chkNAV2.Checked;
      fail.Transponder = chkTransponder.Checked;
      fail.VerticalSpeed = chkVSI.Checked;
      fail.Flaps = chkFlaps.Checked;
      fail.Spoilers = chkSpoilers.Checked;
      fail.Gear = chkGear.Checked;
      fail.PitotHeat = chkPitot.Checked;
      fail.SetEngineFailure(1, chkEngine1.Checked);
      fail.SetReverserFailure(1, chkReverser1.Checked);
      fail.SetEngineFailure(2, chkEngine2.Checked);
      fail.SetReverserFailure(2, chkReverser2.Checked);
      fail.SetEngineFailure(3, chkEngine3.Checked);
      fail.SetReverserFailure(3, chkReverser3.Checked);
      fail.SetEngineFailure(4, chkEngine4.Checked);
      fail.SetReverserFailure(4, chkReverser4.Checked);
      Main.config.FailureConfig = fail;
    }

    /// <summary>
    /// Any change to a control raises the isChanged flag.
    /// </summary>
    private void isChanged(object sender, EventArgs e)
    {
      _isChanged = true;
    }

    private void sldEquipFailure_ValueChanged(object sender, EventArgs e)
    {
      _isChanged = true;
      lblEQProbability.Text = "Failure Probability (" + sldEquipFailure.Value.ToString() + "% per hour)";
    }

    private void sldFailureCount_ValueChanged(object sender, EventArgs e)
    {
      _isChanged = true;
      lblMaxFailCount.Text = sldFailureCount.Value.ToString();
    }

    private void sldInstFailure_ValueChanged(object sender, EventArgs e)
    {
      _isChanged = true;
      lblInstProbability.Text = "Failure Probability (" + sldInstFailure.Value.ToString() + "% per hour)";
    }

    private void chkAutoSave_CheckedChanged(object sender, EventArgs e)
    {
      // Turning auto-save off disables the interval, the log option and every ratio trackbar and
      // label together.
      _isChanged = true;

      // enable / disable dependent controls
      foreach (Control c in AUTOSAVE_CONTROLS)
        c.Enabled = chkAutoSave.Checked;
    }

    /// <summary>
    /// If anything was changed, we need to update our configuration singletons.
    /// </summary>
    private void frmConfig_FormClosing(object sender, FormClosingEventArgs e)
    {
      // The timer is stopped before the save prompt, even if closing is later cancelled.
      tmrJoyButton.Enabled = false;
      if (!_isChanged)
        return;  // just close without checking
      // Cancel keeps the form open. No closes without writing anything. Yes writes the settings,
      // the failures and the window position, then refreshes the main menu. The position is saved
      // only on this path.
      DialogResult result = MessageBox.Show("Do you want to save your changes?", "Save Configuration", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
      if (result == DialogResult.Cancel)
      {
        e.Cancel = true;  // user cancels closing the form
        return;
      }
      else if (result == DialogResult.No)
        return; // user doesn't want to save changes
      updateConfig();   // store our UI state to the config singleton
      updateFailures(); // store our failure state in the config singleton
      Forms.Position.Save(this); // window's position
      Forms.Main.UpdateSettingsMenu();  // update main window menu
    }

    private void trkAutoSaveInterval_ValueChanged(object sender, EventArgs e)
    {
      _isChanged = true;
      // Each ratio label shows interval × ratio, so a change to the interval refreshes all of
      // them.
      chkAutoSave.Text = string.Format("Automatic Flight Saving ({0}s)", trkAutoSaveInterval.Value);
      // update all of the labels
      EventArgs dummy = new EventArgs();
      foreach (var trk in AUTOSAVE_TRACKBARS)
        trkRatio_ValueChanged(trk, dummy);
    }

    private void trkRatio_ValueChanged(object sender, EventArgs e)
    {
      TrackBar trk = sender as TrackBar;
      Label lbl = trk.Tag as Label;
      // For example, an interval of 30 with a ratio of 4 gives 120, so the label becomes "PMDG
      // 777X Interval (120s)".
      int seconds = trkAutoSaveInterval.Value * trk.Value;
      _isChanged = true;
      // need to update the label text
      string txt = lbl.Text;
      // Keeps the text up to the last '(' and replaces the rest. If the text has no '(', idx is
      // -1, the prefix is empty, and the label becomes just "120s)".
      int idx = txt.LastIndexOf('(');
      lbl.Text = txt.Substring(0, idx + 1) + seconds.ToString() + "s)";
    }

    private void trkAirportDistanceFilter_ValueChanged(object sender, EventArgs e)
    {
      _isChanged = true;
      // Snaps down to a multiple of 10, for example 347 becomes 340. The assignment raises
      // ValueChanged once more, but the remainder is then 0, so the value stops changing.
      trkAirportDistanceFilter.Value -= (trkAirportDistanceFilter.Value % 10);
      chkAirportDistanceFilter.Text = string.Format("Only Airports within {0} mi", trkAirportDistanceFilter.Value);
    }

    private void trkMinRunwayFilter_ValueChanged(object sender, EventArgs e)
    {
      _isChanged = true;
      // Snaps down to a multiple of 100, for example 4567 becomes 4500. The minimum of 500 is
      // already a multiple of 100, so rounding never goes below the range.
      trkMinRunwayFilter.Value -= (trkMinRunwayFilter.Value % 100);
      chkMinRunwayFilter.Text = string.Format("Minimum Runway ({0} ft)", trkMinRunwayFilter.Value);

    }

    private void trkMaxRunwayFilter_ValueChanged(object sender, EventArgs e)
    {
      _isChanged = true;
      // Uses the same snapping to hundreds as the minimum-runway handler. Both trackbars span
      // 500..8000, and nothing here stops the minimum from being set above the maximum.
      trkMaxRunwayFilter.Value -= (trkMaxRunwayFilter.Value % 100);
      chkMaxRunwayFilter.Text = string.Format("Maximum Runway ({0} ft)", trkMaxRunwayFilter.Value);

    }

    /// <summary>
    /// UI Handler:  Enable/Disable controls based on a bound checkbox
    /// </summary>
    private void enableTagTrack(object sender, EventArgs e)
    {
      // Handles the distance and runway checkboxes. The paved-runway checkbox only raises the flag
      // through isChanged, because it has no linked trackbar.
      _isChanged = true;
      var chk = sender as CheckBox;
      var other = chk.Tag as Control;
      if (other != null)
        other.Enabled = chk.Checked;
    }

    #endregion

  }
}
