/*
 * Client-wide state: the known connections, the current session, and defaults for Guid format "D"
 * and the JSON media type.
 */
using System.Collections.Generic;

namespace com.galnotia.sw.model.client.system
{
    public class CacheGlobal
    {
        public List<ClientConnection> ClientConnections { get; set; }

        public Session Session { get; set; }

        public string MediaGuidFormat { get; set; } = "D";

        public string MediaTypeHeader { get; set; } = "application/json";
    }
}
