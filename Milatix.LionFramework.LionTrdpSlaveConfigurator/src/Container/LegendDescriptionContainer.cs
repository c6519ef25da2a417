using System.Windows.Media;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    /// <summary>
    /// One legend entry below a bit grid: a colour swatch and its text.
    /// </summary>
    public class LegendDescriptionContainer
    {
        public LegendDescriptionContainer(string text, Brush brush)
        {
            Text = text;
            Brush = brush;
        }

        public string Text { get; private set; }

        public Brush Brush { get; private set; }
    }
}
