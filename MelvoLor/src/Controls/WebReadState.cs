/*
 * Plain data holder grouping a WebRequest, two streams and a byte buffer, with no behaviour of its
 * own.
 */
using System.IO;
using System.Net;

namespace MelvoLor.Controls
{
    internal class WebReadState
    {
        public WebRequest webRequest;
        public MemoryStream memoryStream;
        public Stream readStream;
        public byte[] buffer;
    }
}
