namespace FenviRex
{
    public static class Forms
    {
        /// <summary>
        /// Gets or sets the window references. This preserves windows that can be reused throughout the life of the application. Otherwise, new
        /// windows must be created by the caller.
        /// </summary>
        public static frmMain Main { get; set; }

        /// <summary>
        /// Gets or sets the about window.
        /// </summary>
        public static frmAbout About { get; set; }

        /// <summary>
        /// Gets or sets the splash window.
        /// </summary>
        public static frmSplash Splash { get; set; }

        /// <summary>
        /// Gets or sets the configuration window.
        /// </summary>
        public static frmConfig Config { get; set; }

        /// <summary>
        /// Gets or sets the weather window.
        /// </summary>
        public static frmWeather Weather { get; set; }

        /// <summary>
        /// Gets or sets the flight simulator version window.
        /// </summary>
        public static frmFSVersion Version { get; set; }

        /// <summary>
        /// Created once when the class is first used, so the error window is always available,
        /// unlike the settable windows above.
        /// </summary>
        private static readonly frmError _errWindow = new frmError();

        /// <summary>
        /// Gets the error window.
        /// </summary>
        public static frmError Error
        {
            get { return _errWindow; }
        }

        /// <summary>
        /// Window positions are kept under the application settings registry key.
        /// </summary>
        public static readonly FormPosition Position = new FormPosition(BaseConfiguration.SettingsRegKey);
    }
}
