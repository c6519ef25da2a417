using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.ViewResources
{
    /// <summary>
    /// Turns a navigation icon (ImageDefinitions) into the image of the same name in src/Images/
    /// (resources keep their path below the project folder); icons without an image show nothing.
    /// </summary>
    public class ImageDefinitionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ImageDefinitions))
                return null;
            try
            {
                return new BitmapImage(new Uri("pack://application:,,,/Milatix.LionFramework.LionTrdpSil2SlaveConfigurator;component/src/Images/" + value + ".png"));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
