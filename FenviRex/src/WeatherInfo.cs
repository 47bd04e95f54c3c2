using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FenviRex
{
    /// <summary>
    /// One weather report (METAR or TAF) for an airport, with where it came from.
    /// </summary>
    public class WeatherInfo
    {
        private static readonly Regex VIS_SM = new Regex(@"^[PM]?(\d+)?(?:(\d+)/(\d+))?SM$", RegexOptions.CultureInvariant);
        private static readonly Regex VIS_M = new Regex(@"^(\d{4})(NDV)?$", RegexOptions.CultureInvariant);
        private static readonly Regex CLOUD = new Regex(@"^(BKN|OVC|VV)(\d{3})", RegexOptions.CultureInvariant);
        private const double FEET_PER_SM = 5280;
        private const double FEET_PER_M = 3.28084;

        public WeatherInfo(Airport airport, WeatherDataType type)
        {
            Airport = airport;
            Type = type;
        }

        public Airport Airport { get; private set; }

        public WeatherDataType Type { get; private set; }

        /// <summary>
        /// Where the report came from, such as "fenviRex" or "ActiveSky".
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// The raw report text.
        /// </summary>
        public string Data
        {
            get { return _data ?? string.Empty; }
            set { _data = value; }
        }
        private string _data;

        /// <summary>
        /// The ILS category the reported visibility and ceiling call for. Only a METAR whose
        /// visibility can be read has one; otherwise null. No broken or overcast layer counts as
        /// an unlimited ceiling.
        /// </summary>
        public ILSCategory ILS
        {
            get
            {
                if (Type != WeatherDataType.METAR || string.IsNullOrWhiteSpace(_data))
                    return null;

                double viz = -1;
                int ceiling = ushort.MaxValue;
                string[] tokens = _data.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < tokens.Length; i++)
                {
                    string tk = tokens[i].ToUpperInvariant().TrimEnd('=');
                    // Remarks and trend forecasts do not describe the current weather.
                    if (tk == "RMK" || tk == "TEMPO" || tk == "BECMG" || tk == "NOSIG")
                        break;

                    if (tk == "CAVOK")
                    {
                        viz = 10 * FEET_PER_SM;
                        continue;
                    }

                    Match m = VIS_SM.Match(tk);
                    if (viz < 0 && m.Success && (m.Groups[1].Success || m.Groups[2].Success))
                    {
                        double sm = m.Groups[1].Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
                        if (m.Groups[2].Success)
                        {
                            double denom = double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
                            if (denom > 0)
                                sm += double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) / denom;
                        }
                        // "1 1/2SM": the whole miles come in the token before
                        int whole;
                        if (m.Groups[2].Success && !m.Groups[1].Success && i > 0 && int.TryParse(tokens[i - 1], NumberStyles.None, CultureInfo.InvariantCulture, out whole) && whole < 10)
                            sm += whole;
                        viz = sm * FEET_PER_SM;
                        continue;
                    }

                    m = VIS_M.Match(tk);
                    if (viz < 0 && m.Success && i > 1)
                    {
                        int meters = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                        viz = (meters >= 9999 ? 10000 : meters) * FEET_PER_M;
                        continue;
                    }

                    m = CLOUD.Match(tk);
                    if (m.Success)
                        ceiling = Math.Min(ceiling, int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) * 100);
                }

                if (viz < 0)
                    return null;

                return ILSCategory.Categorize(viz, (ushort)Math.Min(ushort.MaxValue, ceiling));
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}: {2}", Type, Airport?.ICAO, Data);
        }
    }
}
