/*
 * Holds one queued server request: action name, payload, target script, flags and response bytes.
 */
using Snippets;

namespace TordeNo.Networking
{
    class NetMessage
    {
        public string dataType;
        public KMLWriter kmlData;
        public byte[] response;
        public string phpFile;
        public NetFlags flags;
    }
}
