/*
 * Holds the failure settings for a flight: one flag per instrument and per piece of equipment, up
 * to four engine and reverser flags, and the probabilities that decide when a failure fires.
 * InstrumentFailureNames and EquipmentFailureNames turn the set flags into codes, and
 * DisableFailure takes the same codes back to clear one flag. A caller can therefore pick a name
 * from those lists and switch it off. Copy gives a per-flight object whose changes do not reach
 * this one.
 */
using System;

namespace FenviRex
{
	public class Failures
	{
			/// <summary>
			/// Index 0 is engine 1. The public methods take one-based numbers and ignore any
			/// outside 1 to 4.
			/// </summary>
			private bool[] engFailure = new bool[4];
			private bool[] revFailure = new bool[4];
			/// <summary>
			/// Every Copy shares this one instance, since MemberwiseClone copies the reference.
			/// </summary>
			private readonly Random rnd = new Random();
			private short engCount;

			public ushort MaxFailures { get; set; }
			public bool Force { get; set; }
			public bool ADF { get; set; }
			public bool Altimeter { get; set; }
			public bool Attitude { get; set; }
			public bool Airspeed { get; set; }
			public bool COM1 { get; set; }
			public bool COM2 { get; set; }
			public bool Compass { get; set; }
			public bool Fuel { get; set; }
			public bool NAV1 { get; set; }
			public bool NAV2 { get; set; }
			public bool Transponder { get; set; }
			public bool VerticalSpeed { get; set; }
			public bool Flaps { get; set; }
			public bool Spoilers { get; set; }
			public bool Gear { get; set; }
			public bool PitotHeat { get; set; }
			public short InstrumentFailureProbability;
			public short EquipmentFailureProbability;

			public bool IsInstrumentFailure {
				get {
					// Multiplying by 0.016667 / 60 makes the chance about P/3600 per read, so 60
					// gives roughly 0.0167. Each read makes a new random draw, so two reads can
					// disagree. Zero or negative values never fire, and 3600 or more always fires.
					double prob = InstrumentFailureProbability * 0.016667 / 60;
					return (rnd.NextDouble() < prob);
				}
			}
			
			public bool IsEquipmentFailure {
				get {
					double prob = EquipmentFailureProbability * 0.016667 / 60;
					return (rnd.NextDouble() < prob);
				}
			}
			
			public short EngineCount {
				get { return engCount; }
				// Negative counts are stored as 0, which lists no engines in
				// EquipmentFailureNames.
				set { engCount = Math.Max((short) 0, value); }
			}

			public System.Collections.Generic.IList<string> InstrumentFailureNames {
				get {
					System.Collections.Generic.IList<string> failures = new System.Collections.Generic.List<string>();
					if(ADF) failures.Add("ADF");
					if(Altimeter) failures.Add("Altimeter");
					if(Attitude) failures.Add("Attitude");
					if(Airspeed) failures.Add("Airspeed");
					if(COM1) failures.Add("COM1");
					if(COM2) failures.Add("COM2");
					if(Compass) failures.Add("Compass");
					if(Fuel) failures.Add("Fuel");
					if(NAV1) failures.Add("NAV1");
					if(NAV2) failures.Add("NAV2");
					if(Transponder) failures.Add("Transponder");
					if(VerticalSpeed) failures.Add("VSI");
					return failures;
				}
			}
			
			public System.Collections.Generic.IList<string> EquipmentFailureNames {
				get {
					System.Collections.Generic.IList<string> failures = new System.Collections.Generic.List<string>();
					if(Flaps) failures.Add("Flaps");
					if(Spoilers) failures.Add("Spoilers");
					if(Gear) failures.Add("Gear");
					if(PitotHeat) failures.Add("PitotHeat");
					// The loop is also capped at the array length, so an EngineCount above 4 still
					// lists only engines 1 to 4.
					for(short i = 0; i < engCount && i < engFailure.Length; i++) {
						// Engine numbers are one-based, as the settings and the bridges count them: "Engine1" to "Rev4".
						if(engFailure[i]) failures.Add("Engine" + (i + 1).ToString());
						if(revFailure[i]) failures.Add("Rev" + (i + 1).ToString());
					}
					return failures;
				}
			}

			/// <summary>
			/// A copy for one flight: failures it disables leave these settings as they are.
			/// </summary>
			public Failures Copy()
			{
				// MemberwiseClone would share the arrays, so they are cloned to keep engine flag
				// changes on the copy apart. The bool properties are copied by value.
				Failures f = (Failures)MemberwiseClone();
				f.engFailure = (bool[])engFailure.Clone();
				f.revFailure = (bool[])revFailure.Clone();
				return f;
			}

			public void SetEngineFailure(int eng, bool hasFailure)
			{
				if(eng >= 1 && eng <= 4) engFailure[eng - 1] = hasFailure;
			}

			public void SetReverserFailure(int eng, bool hasFailure)
			{
				if(eng >= 1 && eng <= 4) revFailure[eng - 1] = hasFailure;
			}
			
			public bool EngineFailure(int eng) {
				// Any engine outside 1 to 4 reports no failure.
				if(eng >= 1 && eng <= 4)
					return engFailure[eng - 1];
				
				return false;
			}
			
			public bool ReverserFailure(int eng) {
				if(eng >= 1 && eng <= 4)
					return revFailure[eng - 1];
				
				return false;
			}
			
			public void DisableFailure(string failureCode)
			{
				int em = 0;
				if(failureCode.StartsWith("Engine") || failureCode.StartsWith("Rev"))
				{
					// Only the last character is read as the engine number, so Engine3 gives em 3
					// and the code Engine.
					em = Convert.ToInt32(failureCode.Substring(failureCode.Length - 1, 1));
					failureCode = failureCode.Substring(0, failureCode.Length - 1);
				}
				
				// A code that matches no case leaves every flag unchanged.
				switch(failureCode)
				{
					case "ADF":
						ADF = false;
						break;
					case "Altimeter":
						Altimeter = false;
						break;
					case "Attitude":
						Attitude = false;
						break;
					case "Airspeed":
						Airspeed = false;
						break;
					case "COM1":
						COM1 = false;
						break;
					case "COM2":
						COM2 = false;
						break;
					case "Compass":
						Compass = false;
						break;
					case "Fuel":
						Fuel = false;
						break;
					case "NAV1":
						NAV1 = false;
						break;
					case "NAV2":
						NAV2 = false;
						break;
					case "Transponder":
						Transponder = false;
						break;
					case "VSI":
						VerticalSpeed = false;
						break;
					case "PitotHeat":
						PitotHeat = false;
						break;
					case "Flaps":
						Flaps = false;
						break;
					case "Spoilers":
						Spoilers = false;
						break;
					case "Gear":
						Gear = false;
						break;
					case "Engine":
						// A digit outside 1 to 4 here throws IndexOutOfRangeException, since there is no
						// range check as in SetEngineFailure.
						engFailure[em - 1] = false;
						break;
					case "Rev":
						revFailure[em - 1] = false;
						break;
				}
			}
	}
}
