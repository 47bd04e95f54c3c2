/*
 * Unit tests for the plain helpers: great-circle distance and course between two airports, navaid
 * type and distance, unit formatting, flight-level parsing, ILS categories, and engine and flag
 * values on a position. Only FormatTests changes shared static state, the chosen units, and it
 * puts them back in a finally block.
 */
using System;
using Xunit;

namespace FenviRex.Tests {
    public class GeoTests {
        static readonly GeoPosition JFK = new GeoPosition(40.6398, -73.7789);
        static readonly GeoPosition LHR = new GeoPosition(51.4706, -0.4619);

        [Fact]
        public void DistanceAndCourseFollowTheGreatCircle() {
            // Distances are in statute miles; the great-circle distance between these two airports
            // is about 3440 to 3470 miles, and the initial course is about 51°.
            Assert.InRange(JFK.DistanceTo(LHR), 3440, 3470);
            Assert.Equal(JFK.DistanceTo(LHR), GeoUtils.Distance(JFK, LHR));
            Assert.InRange(GeoUtils.Course(JFK, LHR), 50, 53);
            Assert.Equal(0, JFK.DistanceTo(null));
            // Normalize wraps headings into 0–360: 370 → 10.
            Assert.Equal(10.0, GeoUtils.Normalize(370));
        }

        [Fact]
        public void NavaidsAndPositionsMeasureFromTheirLocation() {
            var vor = new NavigationAid { Code = "CRI", TypeName = "V", Latitude = 40.6124, Longitude = -73.8243 };
            Assert.Equal(Navaid.VOR, vor.Type);
            var pd = new PositionData(40.6398, -73.7789) { AltitudeMSL = 13 };
            Assert.InRange(pd.DistanceTo(vor), 1, 4);
            Assert.Equal(13, pd.Altitude);
            Assert.True(NavigationAid.IsTerminalRoute("CAMRN4"));
            Assert.False(NavigationAid.IsTerminalRoute("J80"));
        }
    }

    public class FormatTests {
        [Fact]
        public void DistanceAndWeightFollowTheChosenUnits() {
            try {
                Format.DistanceUnits = DistanceUnit.NM;
                // The input is statute miles, and the result is truncated: 100 mi is 86.9 NM,
                // shown as 86, and 160.9 km, shown as 160.
                Assert.Equal("86 nautical miles", Format.Distance(100));
                Format.DistanceUnits = DistanceUnit.KM;
                Assert.Equal("160 kilometers", Format.Distance(100));
                Format.WeightUnits = WeightUnit.KG;
                // Weight is rounded instead: 1000 lb is 453.6 kg, shown as 454.
                Assert.Equal("454 kilograms", Format.Weight(1000));
            } finally {
                Format.DistanceUnits = DistanceUnit.SM;
                Format.WeightUnits = WeightUnit.LB;
            }
            // 1.9 truncates to 1, and the singular unit name follows.
            Assert.Equal("1 mile", Format.Distance(1.9));
            // A flight level is hundreds of feet (FL350 → 35000), and text that does not parse
            // gives 0.
            Assert.Equal(35000u, UnitConvert.Altitude("FL350"));
            Assert.Equal(0u, UnitConvert.Altitude("FL3X"));
        }
    }

    public class WeatherRuleTests {
        [Fact]
        public void IlsCategoryTakesTheFirstCategoryWhoseMinimaAreExceeded() {
            Assert.Same(ILSCategory.NONE, ILSCategory.Categorize(5000, 4000));
            Assert.Same(ILSCategory.CATI, ILSCategory.Categorize(3000, 300));
            Assert.Same(ILSCategory.CATIIIc, ILSCategory.Categorize(60, 15));
            // Both very large and zero values give NONE.
            Assert.Same(ILSCategory.NONE, ILSCategory.Categorize(0, 0));
        }
    }

    public class PositionDataTests {
        [Fact]
        public void EngineAveragesAndFlagsComeFromTheBridgeValues() {
            var pd = new PositionData(0, 0) { EngineCount = 2, Paused = true, OnGround = true, AP_NAV = true };
            pd.SetN1(0, 80); pd.SetN1(1, 90); pd.SetN1(2, 50);
            pd.SetFuelFlow(0, 3000); pd.SetFuelFlow(1, 3100); pd.SetFuelFlow(2, 9999);
            // Only the first EngineCount engines count, so index 2 is ignored: (80+90)/2 = 85, and
            // fuel flow is 3000+3100 = 6100.
            Assert.Equal(85, pd.AverageN1);
            Assert.Equal(6100u, pd.FuelFlow);
            Assert.Equal(FlightStatus.Paused | FlightStatus.OnGround | FlightStatus.AP_NAV, pd.Flags);
            pd.GroundOperations = GroundStatus.Boarding | GroundStatus.Refuel;
            // The check is true when any of the given bits is set; here Boarding is shared.
            Assert.True(pd.HasGroundOperation(GroundStatus.Boarding | GroundStatus.Baggage));
            Assert.False(pd.HasGroundOperation(GroundStatus.Deice));
        }
    }
}
