/*
 * Declares output of a message either as a data object or as a raw JObject plus type string.
 */
using Newtonsoft.Json.Linq;
using Teldato.Common.Core.Types;

namespace Teldato.Common.Controls
{
    public interface IOutputMessageHandlerInterface
    {
        void OutputJsonMessage(ReceiveAndSendMessageData data);
        void OutputDirectMessage(JObject jObject, string msgType);
    }
}
