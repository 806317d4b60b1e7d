using System.IO;
using System.Windows.Media.Imaging;

namespace RadialMenu_C
{
    /// <summary>
    /// Turns the icons stored in the menu's icon_small and icon_large columns into images and back.
    /// </summary>
    class clsUtilities
    {
        /// <summary>
        /// Decodes a stored icon. Null, as passed for a DBNull column, gives null.
        /// </summary>
        public BitmapSource ByteArrayToBitmapSource(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole stream now, so the image does not depend on it afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(bytes);
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Encodes an image as PNG for storage. Null gives null.
        /// </summary>
        public byte[] BitmapSource2ByteArray(BitmapSource source)
        {
            if (source == null)
            {
                return null;
            }
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
