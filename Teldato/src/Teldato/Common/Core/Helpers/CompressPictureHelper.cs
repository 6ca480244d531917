using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Teldato.Common.Core.Helpers
{
    public static class CompressPictureHelper
    {
        /// <summary>
        /// Saves the picture as a JPEG of the given quality (1-100) under the bin image folder and
        /// returns the new file's path; on failure the original path is returned.
        /// </summary>
        public static string GetPicThumbnail(string file, int quality)
        {
            try
            {
                string target = Path.Combine(GlobalMethods.GetBinImagePath(), Guid.NewGuid().ToString() + ".jpg");
                using (Image image = Image.FromFile(file))
                {
                    ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                    EncoderParameters parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                    image.Save(target, jpeg, parameters);
                }
                return target;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("压缩图片失败:" + file, ex);
                return file;
            }
        }
    }
}
