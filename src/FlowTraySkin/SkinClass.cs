using System.Reflection;
using System.Windows;
using Flow.Core.Utilities;

namespace FlowTraySkin
{
    /// <summary>
    /// The skin of the tray window: its images, icons and About box.
    /// </summary>
    public class SkinClass
    {
        public void DisplayAboutBox()
        {
            MessageBox.Show(SharedUtils.BrandingString + " " + Assembly.GetEntryAssembly().GetName().Version, "About " + SharedUtils.BrandingString);
        }
    }
}
