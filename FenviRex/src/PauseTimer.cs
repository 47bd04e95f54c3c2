/*
 * Pairs a pause condition type with its value: a distance, a time of day or a time span. It
 * round-trips them through text. ToString writes the type's numeric value, a dash, then the value.
 * Parse reads the type from the first character and the value from the third character on.
 */
namespace FenviRex
{
    using System;
    using System.Text;

    public class PauseTimer
    {
        readonly object _data;

        public PauseTimer(PauseAt PType, object data)
        {
            Type = PType;
            this._data = data;
        }

        public PauseAt Type { get; private set; }

        public object Data
        {
            get
            {
                return _data;
            }
        }

        override public string ToString()
        {
            // For example, a type whose numeric value is 1 with data 150 gives "1-150".
            StringBuilder sb = new StringBuilder().Append((byte)Type).Append('-').Append(this._data);
            return sb.ToString();
        }

        override public int GetHashCode()
        {
            // Hashes the text form, so a type and value that print the same hash the same.
            return ToString().GetHashCode();
        }

        public static PauseTimer Parse(string data)
        {
            try
            {
                // Only one character is read for the type, so type values above 9 do not
                // round-trip. Any type not listed is read as TimeToDestination.
                switch ((PauseAt)(byte.Parse(data.Substring(0, 1))))
                {
                    case PauseAt.DistanceToDestination:
                        return new PauseTimer(PauseAt.DistanceToDestination, uint.Parse(data.Substring(2)));

                    case PauseAt.Time:
                        return new PauseTimer(PauseAt.Time, DateTime.Parse(data.Substring(2)));

                    default:
                    case PauseAt.TimeToDestination:
                        return new PauseTimer(PauseAt.TimeToDestination, TimeSpan.Parse(data.Substring(2)));
                }
            }
            catch (Exception)
            {
                // Null, short or badly formed text, or a value that fails to parse, all give null
                // instead of an exception.
                return null;
            }
        }
    }
}
