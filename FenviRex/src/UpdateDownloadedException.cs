using System;

namespace FenviRex
{
    /// <summary>
    /// Thrown from start-up once a program update has been downloaded, so the installer can run
    /// and the program close.
    /// </summary>
    [Serializable]
    public class UpdateDownloadedException : Exception
    {
        public UpdateDownloadedException(string installer) : base("fenviRex update downloaded")
        {
            Installer = installer;
        }

        /// <summary>
        /// The path of the downloaded installer.
        /// </summary>
        public string Installer { get; private set; }
    }
}
