/*
 * Holds one aircraft payload station's name, type, maximum and current weight.
 */
namespace FenviRex {
    /// <summary>
    /// A payload station of the aircraft.
    /// </summary>
    public class PayloadStation {
        public PayloadStation(string name, PayloadType type, double max, double weight) {
            Name = name;
            Type = type;
            Maximum = max;
            Weight = weight;
        }

        /// <summary>
        /// Copies all four values from ps; a null ps throws.
        /// </summary>
        public PayloadStation(PayloadStation ps) : this(ps.Name, ps.Type, ps.Maximum, ps.Weight) {
        }

        public string Name { get; set; }
        public PayloadType Type { get; set; }
        public double Maximum { get; set; }
        public double Weight { get; set; }

        public override string ToString() {
            // Weights round to whole units with group separators, e.g. a Weight of 1234.6 and a
            // Maximum of 20000 print as 1,235/20,000.
            return $"{Name} ({Type}) {Weight:#,##0}/{Maximum:#,##0}";
        }
    }
}
