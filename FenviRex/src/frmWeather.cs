/*
 * Shows METAR and TAF weather reports for up to four airports (departure, arrival, alternate and a
 * user-requested one) in stacked group boxes. Each airport has a fixed slot index. The four
 * control arrays share that index, so a slot picks its group, its two text boxes and its ILS
 * label. Setting an airport property fills its slot, updates the link label and restacks the
 * visible groups. Reports arrive through ShowWX, which matches them to a slot by airport. Clicking
 * an airport link fetches fresh weather on a background task, and a user close only hides the
 * form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace FenviRex
{
	public class frmWeather : Form
	{
		/// <summary>
		/// Slot 0 is departure, 1 arrival, 2 alternate and 3 user-requested. The index returned by
		/// IndexOf on this list selects entries in grps, metars, tafs and ilsCats.
		/// </summary>
		readonly IList<Airport> airports = new List<Airport>(4);
		readonly GroupBox[] grps;
		readonly TextBox[] metars;
		readonly TextBox[] tafs;
		readonly Label[] ilsCats;
		/// <summary>
		/// Indexed by the numeric ILS category, so category 0 shows black and category 3 shows red.
		/// </summary>
		readonly Color[] ILSCOLORS = new[] {
			Color.Black,
			Color.DarkSlateBlue,
			Color.DarkOrange,
			Color.Red
		};

		public Airport AirportD
		{
			get { return airports[0]; }
			set
			{
				airports[0] = value;
				// Assigning null empties the slot but leaves the label text, Tag and group layout
				// as they were, because SetLabel runs only for non-null values.
				if (value != null) {
					SetLabel(lblDeparture, Format.Airport(value));
					// lbl_LinkClicked reads the airport back from this Tag when the link is
					// clicked.
					lblDeparture.Tag = value;
				}
			}
		}
		public Airport AirportA
		{
			get { return airports[1]; }
			set
			{
				airports[1] = value;
				if (value != null) {
					SetLabel(lblArrival, Format.Airport(value));
					lblArrival.Tag = value;
				}
			}
		}
		public Airport AirportL
		{
			get { return airports[2]; }
			set
			{
				airports[2] = value;
				if (value != null) {
					SetLabel(lblAlternate, Format.Airport(value));
					lblAlternate.Tag = value;
				}
			}
		}
		public Airport AirportU
		{
			get { return airports[3]; }
			set
			{
				// An airport already shown in any slot is ignored, so the user slot never
				// duplicates departure, arrival or alternate.
				if (airports.Contains(value))
					return;
				// A value already held in slot 3 also hits the Contains check above, so
				// reassigning it changes nothing.
				airports[3] = value;
				if (value != null) {
					SetLabel(lblAdditional, Format.Airport(value));
					lblAdditional.Tag = value;
				}
			}
		}

		/// <summary>
		/// Returns a new list of the assigned airports only, in slot order, skipping empty slots.
		/// </summary>
		public IList<Airport> Airports
		{
			get
			{
				IList<Airport> apts = new List<Airport>();
				foreach (Airport a in airports) {
					if (a != null)
						apts.Add(a);
				}
				return apts;
			}
		}

		public frmWeather(string szFlight)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Fills the four slots with null so the indexers in the Airport properties can assign
			// by position; List capacity alone gives no elements.
			for (ushort i = 0; i < 4; ++i)
				airports.Add(null);
			// Array order must follow the slot order of airports, or reports and visibility would
			// land on the wrong group.
			grps = new[] { grpDeparture, grpArrival, grpAlternate, grpAdditional };
			tafs = new[] { txtDepTAF, txtArrTAF, txtAltTAF, txtAddlTAF };
			metars = new[] { txtDepMETAR, txtArrMETAR, txtAltMETAR, txtAddlMETAR };
			ilsCats = new[] { lblILSD, lblILSA, lblILSL, lblILSU };

			// A null or empty flight gives the plain title without a flight number.
			if (string.IsNullOrEmpty(szFlight))
				Text = "Weather Report";
			else Text = string.Format("Weather Report for Flight {0}", szFlight);
		}

		/// <summary>
		/// Visible groups stack without gaps, each 164 pixels below the last; e.g. two airports
		/// place groups at y=8 and y=172 and set Height to 28+2*172=372.
		/// </summary>
		void UpdateGroupVisibility() {
			int y = 0;
			for (int i = 0; i < grps.Length; ++i) {
				// Hidden groups do not advance y, so later groups move up to close the gap.
				grps[i].Visible = airports[i] != null;
				if (airports[i] != null) {
					grps[i].Location = new Point(12, 8 + y*164);
					++y;
				}
			}
			Height = 28 + y*172;
		}

		public void ShowWX(WeatherInfo wx)
		{
			// Reports for an airport not held in any slot are dropped; the slot index picks the
			// matching text boxes and ILS label.
			int i = airports.IndexOf(wx.Airport);
			if (i == -1)
				return;
			// Any report type other than TAF goes to the METAR box.
			TextBox tb = wx.Type == WeatherDataType.TAF ? tafs[i] : metars[i];
			// Only METARs update the ILS label; a TAF passes null so the label is left as it was.
			Label lbl = wx.Type == WeatherDataType.METAR ? ilsCats[i] : null;
			SetWeatherText(tb, wx, lbl);
		}

		private delegate void SetLabelCallback(Label l, string data);
		/// <summary>
		/// Invoke waits until the UI thread has run the update, so the calling thread blocks until
		/// the label is set.
		/// </summary>
		private void SetLabel(Label l, string lblData) {
			// Callers may set airports from worker threads, so label updates are marshalled to the
			// UI thread.
			if (InvokeRequired)
				Invoke(new SetLabelCallback(SetLabel), new object[] { l, lblData });
			else {
				l.Text = lblData;
				// Relayout runs after every label change, because a newly filled slot has to
				// become visible and shift the groups below it.
				UpdateGroupVisibility();
			}
		}

		private delegate void SetWXDataCallback(TextBox tb, WeatherInfo data, Label ils);
		private void SetWeatherText(TextBox txtbox, WeatherInfo wx, Label ilsCat = null)
		{
			if (InvokeRequired)
				Invoke(new SetWXDataCallback(SetWeatherText), new object[] { txtbox, wx, ilsCat });
			else {
				txtbox.Text = wx.Data;
				// A null or empty report greys out its box instead of leaving an active blank
				// field.
				txtbox.Enabled = !string.IsNullOrEmpty(wx.Data);
				// Text over 90 characters gets a vertical scroll bar; shorter reports hide it,
				// overriding the designer setting of Vertical.
				txtbox.ScrollBars = wx.Data != null && wx.Data.Length > 90 ? ScrollBars.Vertical : ScrollBars.None;
				if (wx.Type == WeatherDataType.METAR && ilsCat != null) {
					// A METAR without ILS data hides the label, so an older category is not left
					// showing.
					ilsCat.Visible = wx.ILS != null;
					if (wx.ILS != null) {
						// The ILS category value indexes ILSCOLORS directly, so it must stay
						// within 0..3 unless the colour table grows with it.
						ilsCat.ForeColor = ILSCOLORS[(int) wx.ILS.Category];
						ilsCat.Text = "ILS Conditions: " + wx.ILS; // the designer's text is only a sample
						ilsCat.Height = Math.Max(ilsCat.Height, ilsCat.PreferredHeight); // a stand-in for Tahoma can be taller, and a line that does not fit is not drawn
					}
				}
				if (wx.Type == WeatherDataType.METAR) {
					// Each METAR box is placed directly in its airport's group box, so Parent
					// gives the group whose caption carries the source.
					var gb = txtbox.Parent as GroupBox;
                    if (gb != null) {
						string t = gb.Text;
						// Strips any earlier " - (source)" suffix so repeated METAR updates
						// replace the source rather than append another one.
						if (t.Contains(" - "))
							t = t.Substring(0, t.IndexOf(" - "));
						// For example, a caption "Departure - (A)" updated from source B is cut
						// back to "Departure" and becomes "Departure - (B)".
						gb.Text = string.Format("{0} - ({1})", t, wx.Source);
					}
				}
			}
		}

		private void frmWeather_Load(object sender, EventArgs e)
		{
			// Restores the saved position, then replaces the designer's sizable border with a
			// fixed tool-window border.
			Forms.Position.Load(this, true);
            DPI.SetFormBorder(this, FormBorderStyle.FixedToolWindow);
		}

		private void frmWeather_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The position is saved on every close, whatever the reason.
			Forms.Position.Save(this);
			// Closes for any other reason, such as application exit, are not cancelled and proceed
			// normally.
			if (e.CloseReason == CloseReason.UserClosing) {
				Hide();
				// A user close only hides the form so it can be shown again with its state; its
				// position is saved first.
				e.Cancel = true;
			}
		}

		private void lbl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			LinkLabel lnk = sender as LinkLabel;
			Airport apt = lnk.Tag as Airport;
			// The lookup runs off the UI thread; ShowWX marshals back through Invoke when needed.
			var tsk = new Task<ICollection<WeatherInfo>>(() => RequestSender.RequestWX(new[] {apt.ICAO}));
			tsk.ContinueWith(tr => {
			    // A failed request is logged and nothing on the form changes.
			    if (tr.Exception != null) {
			        Main.LogError(new Error(tr.Exception.Message, tr.Exception), true, false, false);
			        return;
			    }
			    if (tr.Result == null || tr.Result.Count == 0)
			        return;
			    foreach (var wx in tr.Result) {
			        // Results go to the shared Forms.Weather instance, and ShowWX drops any report
			        // whose airport is not in one of its slots.
			        Forms.Weather.ShowWX(wx);
			    }
			});
			// Starting only after ContinueWith is attached means the continuation is registered
			// before the request can finish.
			tsk.Start();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			// Clears the shared reference so later updates are not routed to a disposed form.
			Forms.Weather = null;
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblDeparture = new System.Windows.Forms.LinkLabel();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblArrival = new System.Windows.Forms.LinkLabel();
			this.grpArrival = new System.Windows.Forms.GroupBox();
			this.lblILSA = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.txtArrTAF = new System.Windows.Forms.TextBox();
			this.txtArrMETAR = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.grpDeparture = new System.Windows.Forms.GroupBox();
			this.lblILSD = new System.Windows.Forms.Label();
			this.txtDepMETAR = new System.Windows.Forms.TextBox();
			this.txtDepTAF = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.grpAlternate = new System.Windows.Forms.GroupBox();
			this.lblILSL = new System.Windows.Forms.Label();
			this.txtAltTAF = new System.Windows.Forms.TextBox();
			this.txtAltMETAR = new System.Windows.Forms.TextBox();
			this.lblAlternate = new System.Windows.Forms.LinkLabel();
			this.label10 = new System.Windows.Forms.Label();
			this.grpAdditional = new System.Windows.Forms.GroupBox();
			this.lblILSU = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtAddlTAF = new System.Windows.Forms.TextBox();
			this.txtAddlMETAR = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.lblAdditional = new System.Windows.Forms.LinkLabel();
			this.grpArrival.SuspendLayout();
			this.grpDeparture.SuspendLayout();
			this.grpAlternate.SuspendLayout();
			this.grpAdditional.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblDeparture
			// 
			this.lblDeparture.AutoSize = true;
			this.lblDeparture.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDeparture.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblDeparture.LinkColor = System.Drawing.Color.MediumBlue;
			this.lblDeparture.Location = new System.Drawing.Point(6, 16);
			this.lblDeparture.Name = "lblDeparture";
			this.lblDeparture.Size = new System.Drawing.Size(214, 13);
			this.lblDeparture.TabIndex = 0;
			this.lblDeparture.TabStop = true;
			this.lblDeparture.Text = "Houston - Bush Intercontinental, TX (KIAH)";
			this.lblDeparture.VisitedLinkColor = System.Drawing.Color.MediumBlue;
			this.lblDeparture.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbl_LinkClicked);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(6, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(85, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Current METAR:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(21, 86);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(70, 13);
			this.label4.TabIndex = 3;
			this.label4.Text = "Current TAF:";
			// 
			// lblArrival
			// 
			this.lblArrival.AutoSize = true;
			this.lblArrival.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblArrival.LinkColor = System.Drawing.Color.MediumBlue;
			this.lblArrival.Location = new System.Drawing.Point(6, 17);
			this.lblArrival.Name = "lblArrival";
			this.lblArrival.Size = new System.Drawing.Size(98, 13);
			this.lblArrival.TabIndex = 0;
			this.lblArrival.TabStop = true;
			this.lblArrival.Text = "Atlanta, GA (KATL)";
			this.lblArrival.VisitedLinkColor = System.Drawing.Color.MediumBlue;
			this.lblArrival.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbl_LinkClicked);
			// 
			// grpArrival
			// 
			this.grpArrival.Controls.Add(this.lblILSA);
			this.grpArrival.Controls.Add(this.label7);
			this.grpArrival.Controls.Add(this.txtArrTAF);
			this.grpArrival.Controls.Add(this.txtArrMETAR);
			this.grpArrival.Controls.Add(this.lblArrival);
			this.grpArrival.Controls.Add(this.label3);
			this.grpArrival.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grpArrival.Location = new System.Drawing.Point(12, 172);
			this.grpArrival.Name = "grpArrival";
			this.grpArrival.Size = new System.Drawing.Size(532, 156);
			this.grpArrival.TabIndex = 2;
			this.grpArrival.TabStop = false;
			this.grpArrival.Text = "Arrival Aiport";
			// 
			// lblILSA
			// 
			this.lblILSA.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblILSA.Location = new System.Drawing.Point(375, 17);
			this.lblILSA.Name = "lblILSA";
			this.lblILSA.Size = new System.Drawing.Size(150, 13);
			this.lblILSA.TabIndex = 6;
			this.lblILSA.Text = "ILS Conditions: CATI";
			this.lblILSA.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblILSA.Visible = false;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label7.Location = new System.Drawing.Point(21, 86);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(70, 13);
			this.label7.TabIndex = 3;
			this.label7.Text = "Current TAF:";
			// 
			// txtArrTAF
			// 
			this.txtArrTAF.BackColor = System.Drawing.SystemColors.Window;
			this.txtArrTAF.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtArrTAF.Location = new System.Drawing.Point(97, 84);
			this.txtArrTAF.MaxLength = 2048;
			this.txtArrTAF.Multiline = true;
			this.txtArrTAF.Name = "txtArrTAF";
			this.txtArrTAF.ReadOnly = true;
			this.txtArrTAF.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtArrTAF.Size = new System.Drawing.Size(429, 64);
			this.txtArrTAF.TabIndex = 4;
			// 
			// txtArrMETAR
			// 
			this.txtArrMETAR.BackColor = System.Drawing.SystemColors.Window;
			this.txtArrMETAR.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtArrMETAR.Location = new System.Drawing.Point(97, 38);
			this.txtArrMETAR.MaxLength = 1024;
			this.txtArrMETAR.Multiline = true;
			this.txtArrMETAR.Name = "txtArrMETAR";
			this.txtArrMETAR.ReadOnly = true;
			this.txtArrMETAR.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtArrMETAR.Size = new System.Drawing.Size(429, 40);
			this.txtArrMETAR.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(6, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(85, 13);
			this.label3.TabIndex = 1;
			this.label3.Text = "Current METAR:";
			// 
			// grpDeparture
			// 
			this.grpDeparture.Controls.Add(this.lblILSD);
			this.grpDeparture.Controls.Add(this.lblDeparture);
			this.grpDeparture.Controls.Add(this.txtDepMETAR);
			this.grpDeparture.Controls.Add(this.label2);
			this.grpDeparture.Controls.Add(this.txtDepTAF);
			this.grpDeparture.Controls.Add(this.label4);
			this.grpDeparture.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grpDeparture.Location = new System.Drawing.Point(12, 8);
			this.grpDeparture.Name = "grpDeparture";
			this.grpDeparture.Size = new System.Drawing.Size(532, 156);
			this.grpDeparture.TabIndex = 1;
			this.grpDeparture.TabStop = false;
			this.grpDeparture.Text = "Departure Aiport";
			// 
			// lblILSD
			// 
			this.lblILSD.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblILSD.Location = new System.Drawing.Point(375, 16);
			this.lblILSD.Name = "lblILSD";
			this.lblILSD.Size = new System.Drawing.Size(150, 13);
			this.lblILSD.TabIndex = 5;
			this.lblILSD.Text = "ILS Conditions: CATI";
			this.lblILSD.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblILSD.Visible = false;
			// 
			// txtDepMETAR
			// 
			this.txtDepMETAR.BackColor = System.Drawing.SystemColors.Window;
			this.txtDepMETAR.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtDepMETAR.Location = new System.Drawing.Point(97, 39);
			this.txtDepMETAR.MaxLength = 1024;
			this.txtDepMETAR.Multiline = true;
			this.txtDepMETAR.Name = "txtDepMETAR";
			this.txtDepMETAR.ReadOnly = true;
			this.txtDepMETAR.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDepMETAR.Size = new System.Drawing.Size(429, 40);
			this.txtDepMETAR.TabIndex = 2;
			// 
			// txtDepTAF
			// 
			this.txtDepTAF.BackColor = System.Drawing.SystemColors.Window;
			this.txtDepTAF.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtDepTAF.Location = new System.Drawing.Point(97, 85);
			this.txtDepTAF.MaxLength = 2048;
			this.txtDepTAF.Multiline = true;
			this.txtDepTAF.Name = "txtDepTAF";
			this.txtDepTAF.ReadOnly = true;
			this.txtDepTAF.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDepTAF.Size = new System.Drawing.Size(429, 64);
			this.txtDepTAF.TabIndex = 4;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label8.Location = new System.Drawing.Point(21, 86);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(70, 13);
			this.label8.TabIndex = 3;
			this.label8.Text = "Current TAF:";
			// 
			// grpAlternate
			// 
			this.grpAlternate.Controls.Add(this.lblILSL);
			this.grpAlternate.Controls.Add(this.label8);
			this.grpAlternate.Controls.Add(this.txtAltTAF);
			this.grpAlternate.Controls.Add(this.txtAltMETAR);
			this.grpAlternate.Controls.Add(this.lblAlternate);
			this.grpAlternate.Controls.Add(this.label10);
			this.grpAlternate.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grpAlternate.Location = new System.Drawing.Point(12, 334);
			this.grpAlternate.Name = "grpAlternate";
			this.grpAlternate.Size = new System.Drawing.Size(532, 156);
			this.grpAlternate.TabIndex = 3;
			this.grpAlternate.TabStop = false;
			this.grpAlternate.Text = "Alternate Aiport";
			// 
			// lblILSL
			// 
			this.lblILSL.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblILSL.Location = new System.Drawing.Point(375, 17);
			this.lblILSL.Name = "lblILSL";
			this.lblILSL.Size = new System.Drawing.Size(150, 13);
			this.lblILSL.TabIndex = 7;
			this.lblILSL.Text = "ILS Conditions: CATII";
			this.lblILSL.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblILSL.Visible = false;
			// 
			// txtAltTAF
			// 
			this.txtAltTAF.BackColor = System.Drawing.SystemColors.Window;
			this.txtAltTAF.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtAltTAF.Location = new System.Drawing.Point(97, 84);
			this.txtAltTAF.MaxLength = 2048;
			this.txtAltTAF.Multiline = true;
			this.txtAltTAF.Name = "txtAltTAF";
			this.txtAltTAF.ReadOnly = true;
			this.txtAltTAF.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAltTAF.Size = new System.Drawing.Size(429, 64);
			this.txtAltTAF.TabIndex = 4;
			// 
			// txtAltMETAR
			// 
			this.txtAltMETAR.BackColor = System.Drawing.SystemColors.Window;
			this.txtAltMETAR.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtAltMETAR.Location = new System.Drawing.Point(97, 38);
			this.txtAltMETAR.MaxLength = 1024;
			this.txtAltMETAR.Multiline = true;
			this.txtAltMETAR.Name = "txtAltMETAR";
			this.txtAltMETAR.ReadOnly = true;
			this.txtAltMETAR.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAltMETAR.Size = new System.Drawing.Size(429, 40);
			this.txtAltMETAR.TabIndex = 2;
			// 
			// lblAlternate
			// 
			this.lblAlternate.AutoSize = true;
			this.lblAlternate.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblAlternate.LinkColor = System.Drawing.Color.MediumBlue;
			this.lblAlternate.Location = new System.Drawing.Point(6, 17);
			this.lblAlternate.Name = "lblAlternate";
			this.lblAlternate.Size = new System.Drawing.Size(98, 13);
			this.lblAlternate.TabIndex = 0;
			this.lblAlternate.TabStop = true;
			this.lblAlternate.Text = "Atlanta, GA (KATL)";
			this.lblAlternate.VisitedLinkColor = System.Drawing.Color.MediumBlue;
			this.lblAlternate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbl_LinkClicked);
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label10.Location = new System.Drawing.Point(6, 40);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(85, 13);
			this.label10.TabIndex = 1;
			this.label10.Text = "Current METAR:";
			// 
			// grpAdditional
			// 
			this.grpAdditional.Controls.Add(this.lblILSU);
			this.grpAdditional.Controls.Add(this.label1);
			this.grpAdditional.Controls.Add(this.txtAddlTAF);
			this.grpAdditional.Controls.Add(this.txtAddlMETAR);
			this.grpAdditional.Controls.Add(this.label5);
			this.grpAdditional.Controls.Add(this.lblAdditional);
			this.grpAdditional.Location = new System.Drawing.Point(12, 496);
			this.grpAdditional.Name = "grpAdditional";
			this.grpAdditional.Size = new System.Drawing.Size(532, 150);
			this.grpAdditional.TabIndex = 4;
			this.grpAdditional.TabStop = false;
			this.grpAdditional.Text = "User-Requested Airport";
			// 
			// lblILSU
			// 
			this.lblILSU.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblILSU.Location = new System.Drawing.Point(375, 17);
			this.lblILSU.Name = "lblILSU";
			this.lblILSU.Size = new System.Drawing.Size(150, 13);
			this.lblILSU.TabIndex = 9;
			this.lblILSU.Text = "ILS Conditions: CATIIIc";
			this.lblILSU.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblILSU.Visible = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(21, 86);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(70, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "Current TAF:";
			// 
			// txtAddlTAF
			// 
			this.txtAddlTAF.BackColor = System.Drawing.SystemColors.Window;
			this.txtAddlTAF.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtAddlTAF.Location = new System.Drawing.Point(97, 84);
			this.txtAddlTAF.MaxLength = 2048;
			this.txtAddlTAF.Multiline = true;
			this.txtAddlTAF.Name = "txtAddlTAF";
			this.txtAddlTAF.ReadOnly = true;
			this.txtAddlTAF.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAddlTAF.Size = new System.Drawing.Size(429, 58);
			this.txtAddlTAF.TabIndex = 8;
			// 
			// txtAddlMETAR
			// 
			this.txtAddlMETAR.BackColor = System.Drawing.SystemColors.Window;
			this.txtAddlMETAR.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtAddlMETAR.Location = new System.Drawing.Point(97, 38);
			this.txtAddlMETAR.MaxLength = 1024;
			this.txtAddlMETAR.Multiline = true;
			this.txtAddlMETAR.Name = "txtAddlMETAR";
			this.txtAddlMETAR.ReadOnly = true;
			this.txtAddlMETAR.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAddlMETAR.Size = new System.Drawing.Size(429, 40);
			this.txtAddlMETAR.TabIndex = 6;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new System.Drawing.Point(6, 40);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(85, 13);
			this.label5.TabIndex = 5;
			this.label5.Text = "Current METAR:";
			// 
			// lblAdditional
			// 
			this.lblAdditional.AutoSize = true;
			this.lblAdditional.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblAdditional.LinkColor = System.Drawing.Color.MediumBlue;
			this.lblAdditional.Location = new System.Drawing.Point(6, 17);
			this.lblAdditional.Name = "lblAdditional";
			this.lblAdditional.Size = new System.Drawing.Size(98, 13);
			this.lblAdditional.TabIndex = 1;
			this.lblAdditional.TabStop = true;
			this.lblAdditional.Text = "Atlanta, GA (KATL)";
			this.lblAdditional.VisitedLinkColor = System.Drawing.Color.MediumBlue;
			this.lblAdditional.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbl_LinkClicked);
			// 
			// frmWeather
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(555, 654);
			this.Controls.Add(this.grpAdditional);
			this.Controls.Add(this.grpAlternate);
			this.Controls.Add(this.grpDeparture);
			this.Controls.Add(this.grpArrival);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmWeather";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Weather Report";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmWeather_FormClosing);
			this.Load += new System.EventHandler(this.frmWeather_Load);
			this.grpArrival.ResumeLayout(false);
			this.grpArrival.PerformLayout();
			this.grpDeparture.ResumeLayout(false);
			this.grpDeparture.PerformLayout();
			this.grpAlternate.ResumeLayout(false);
			this.grpAlternate.PerformLayout();
			this.grpAdditional.ResumeLayout(false);
			this.grpAdditional.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.LinkLabel lblDeparture;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.LinkLabel lblArrival;
		private System.Windows.Forms.GroupBox grpArrival;
		private System.Windows.Forms.GroupBox grpDeparture;
		private System.Windows.Forms.TextBox txtArrTAF;
		private System.Windows.Forms.TextBox txtArrMETAR;
		private System.Windows.Forms.TextBox txtDepMETAR;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.GroupBox grpAlternate;
		private System.Windows.Forms.TextBox txtAltTAF;
		private System.Windows.Forms.TextBox txtAltMETAR;
		private System.Windows.Forms.LinkLabel lblAlternate;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox txtDepTAF;
		private System.Windows.Forms.GroupBox grpAdditional;
		private System.Windows.Forms.LinkLabel lblAdditional;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtAddlTAF;
		private System.Windows.Forms.TextBox txtAddlMETAR;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// The four ILS labels start hidden in the designer and become visible only when a METAR
		/// carrying ILS data arrives for their slot.
		/// </summary>
		private System.Windows.Forms.Label lblILSD;
		private System.Windows.Forms.Label lblILSA;
		private System.Windows.Forms.Label lblILSL;
		private System.Windows.Forms.Label lblILSU;
	}
}
