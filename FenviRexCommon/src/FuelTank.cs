namespace FenviRex {
    /// <summary>
    /// Encapsulates a single fuel tank on the aircraft.
    /// </summary>
    public class FuelTank {
        public Tank Type { get; set; }
        public double Maximum { get; set; }
        public double Amount { get; set; }

        public override string ToString() {
            return $"{Type} {Amount:##0.00}/{Maximum:##0.00}";
        }

        /// <summary>
        /// The hash depends only on tank type, so two tanks of the same type land in the same
        /// bucket whatever their amounts.
        /// </summary>
        public override int GetHashCode() {
            return Type.GetHashCode();
        }
    }
}
