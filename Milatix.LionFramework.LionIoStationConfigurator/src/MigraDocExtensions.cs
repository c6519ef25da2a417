using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using Image = MigraDocCore.DocumentObjectModel.Shapes.Image;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// The MigraDoc calls the reports make that MigraDocCore offers in another form: images are
    /// added from an image source instead of a path, and a file name is added as plain text.
    /// </summary>
    public static class MigraDocExtensions
    {
        public static Image AddImage(this Section section, string fileName)
        {
            return section.AddImage(FromFile(fileName));
        }

        public static Image AddImage(this Cell cell, string fileName)
        {
            return cell.AddImage(FromFile(fileName));
        }

        public static Text AddFileText(this Paragraph paragraph, string fileName)
        {
            return paragraph.AddText(fileName ?? string.Empty);
        }

        private static ImageSource.IImageSource FromFile(string fileName)
        {
            if (ImageSource.ImageSourceImpl == null)
            {
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            }

            return ImageSource.FromFile(fileName, 75);
        }
    }
}
