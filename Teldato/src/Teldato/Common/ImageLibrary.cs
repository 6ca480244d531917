using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Teldato.Common
{
    /// <summary>
    /// Loads pictures by URL and keeps each loaded one, so a page that shows the same picture again
    /// does not fetch it twice.
    /// </summary>
    public static class ImageLibrary
    {
        private static readonly Dictionary<string, BitmapImage> _images = new Dictionary<string, BitmapImage>();

        /// <summary>
        /// Calls onLoaded with the picture once it is loaded; reload fetches it again even when it
        /// is kept. Must run on the UI thread.
        /// </summary>
        public static void GetImageFromLibrary(string url, Action<BitmapImage> onLoaded, bool reload)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            BitmapImage image;
            if (!reload && _images.TryGetValue(url, out image))
            {
                onLoaded(image);
                return;
            }
            try
            {
                image = new BitmapImage(new Uri(url));
                if (image.IsDownloading)
                {
                    image.DownloadCompleted += (sender, e) =>
                    {
                        _images[url] = image;
                        onLoaded(image);
                    };
                    image.DownloadFailed += (sender, e) => GlobalMethods.LogError("图片加载失败:" + url, e.ErrorException);
                }
                else
                {
                    _images[url] = image;
                    onLoaded(image);
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("图片加载失败:" + url, ex);
            }
        }
    }
}
