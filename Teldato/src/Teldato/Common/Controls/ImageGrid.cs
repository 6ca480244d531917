/*
 * A Grid that carries an image URL and id as plain properties, not bindable targets.
 */
using System.Windows.Controls;

namespace Teldato.Common.Controls
{
    public class ImageGrid : Grid
    {
        public string ImageHttpUrl
        {
            get;
            set;
        }

        public string ImageId
        {
            get;
            set;
        }
    }
}
