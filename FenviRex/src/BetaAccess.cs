namespace FenviRex
{
    /// <summary>
    /// Beta numbers, compared with Main.Beta (the product version's fourth part).
    /// </summary>
    public static class BetaAccess
    {
        /// <summary>
        /// A release build, not a beta.
        /// </summary>
        public const ushort None = 0;
    }
}
