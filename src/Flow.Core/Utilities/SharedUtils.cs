namespace Flow.Core.Utilities
{
    /// <summary>
    /// Fields are static and process-wide. Tests that set BrandingType therefore run one at a time.
    /// </summary>
    public static class SharedUtils
    {
        /// <summary>
        /// Set by SetLocalization.SetLocale.
        /// </summary>
        public static int BrandingType;

        /// <summary>
        /// The product name shown to the user.
        /// </summary>
        public static string BrandingString = "Flow";
    }
}
