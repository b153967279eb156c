namespace Flow.Core
{
    /// <summary>
    /// Values shared with SmartAudio.
    /// </summary>
    public static class GlobalDefinitions
    {
        /// <summary>
        /// The HKLM key that holds ModeStatus and UtilStatus.
        /// </summary>
        public const string AppSyncKey = @"SOFTWARE\Flow\AppSync";

        /// <summary>
        /// Main is the only state, so its value is 0.
        /// </summary>
        public enum IconStates { Main }

        /// <summary>
        /// What UtilStatus asks of the other program; 0 means nothing asked.
        /// </summary>
        public enum UtilValues { ShowGui = 1, ToggleMic, ShowProcess, ReloadFollower, ToggleSpk }

        /// <summary>
        /// The sound mode in ModeStatus.
        /// </summary>
        public enum OutputModeValues { Music = 1, Voice = 2, Movie = 3 }
    }
}
