/*
 * Holds how a client reaches a hub: host, hub name, port, protocol, a Guid token and an index.
 */
using System;

namespace com.galnotia.sw.model.client.system
{
    public class ClientConnection
    {
        public string Hostname { get; set; }

        public string Hubname { get; set; }

        public int Port { get; set; }

        public string Protocol { get; set; }

        public Guid Token { get; set; }

        public int Index { get; set; }
    }
}
