/*
 * Steps the font size down from maxSize by 0.5, laying out the TextBlock's text each time with its
 * own typeface, flow direction and display scaling, and keeps in FontSize the first size at which
 * the text, wrapped at maxWidth, fits both limits.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Flow.Core.Utilities
{
    /// <summary>
    /// Finds the largest font size, not above maxSize, at which a TextBlock's text fits a box.
    /// </summary>
    public class FontSizeHelper
    {
        public double FontSize;

        public FontSizeHelper(TextBlock textBlock, double maxSize, double maxHeight, double maxWidth)
        {
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            double pixelsPerDip = VisualTreeHelper.GetDpi(textBlock).PixelsPerDip;
            // With no fit, the loop ends at the first value not above 1: maxSize 12 gives 1 and
            // 12.3 gives 0.8, while a maxSize of 1 or less is kept as it is.
            for (FontSize = maxSize; FontSize > 1; FontSize -= 0.5)
            {
                var text = new FormattedText(textBlock.Text ?? string.Empty, CultureInfo.CurrentUICulture, textBlock.FlowDirection, typeface, FontSize, Brushes.Black, pixelsPerDip);
                text.MaxTextWidth = maxWidth;
                if (text.Height <= maxHeight && text.WidthIncludingTrailingWhitespace <= maxWidth)
                {
                    break;
                }
            }
        }
    }
}
