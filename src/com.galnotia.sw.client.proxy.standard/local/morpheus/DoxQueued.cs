/*
 * Typed BaseProxy client for morpheus.DoxQueued that hands its connection string to the base and
 * supplies /sw/local/morpheus/doxqueued as AppUrl.
 */
namespace com.galnotia.sw.client.proxy.standard.local.morpheus
{
    using morpheus = com.galnotia.sw.model.local.morpheus;

    public class DoxQueued : BaseProxy<morpheus.DoxQueued>
    {
        public DoxQueued(string ConnectionString) : base(ConnectionString) { }

        public override string AppUrl { get { return "/sw/local/morpheus/doxqueued"; } }
    }
}
