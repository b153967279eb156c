using System.Globalization;
using Flow.Core.Localization.LocalizableStrings;
using Flow.Core.Utilities;

namespace Flow.Core.Localization
{
    public class SetLocalization
    {
        /// <summary>
        /// Sets the branding type and the culture of the program's strings.
        /// </summary>
        public void SetLocale(string culture, int brandingType)
        {
            SharedUtils.BrandingType = brandingType;
            NamedStrings.Culture = new CultureInfo(culture);
        }
    }
}
