/*
 * Looks up localized strings from an embedded resource set under the culture held in Culture.
 */
using System.Globalization;
using System.Resources;

namespace Flow.Core.Localization.LocalizableStrings
{
    /// <summary>
    /// The strings of NamedStrings.resx in the culture that SetLocalization sets.
    /// </summary>
    public static class NamedStrings
    {
        /// <summary>
        /// The base name is the type's full name, so resources come from
        /// Flow.Core.Localization.LocalizableStrings.NamedStrings in this assembly.
        /// </summary>
        private static readonly ResourceManager resources = new ResourceManager(typeof(NamedStrings).FullName, typeof(NamedStrings).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string SA_MusicMode
        {
            // While Culture is null, the current UI culture is used. A key missing from that
            // culture falls back to the neutral resources.
            get { return resources.GetString("SA_MusicMode", Culture); }
        }

        public static string SA_VoiceMode
        {
            get { return resources.GetString("SA_VoiceMode", Culture); }
        }

        public static string SA_MovieMode
        {
            get { return resources.GetString("SA_MovieMode", Culture); }
        }
    }
}
