/*
 * WPF Grid that also carries an image's HTTP URL and id.
 */
using System.Windows.Controls;

namespace MelvoLor
{
    public class ImageGrid : Grid
    {
        public string ImageHttpUrl { get; set; }

        public string ImageId { get; set; }

    }
}
