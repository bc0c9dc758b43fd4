/*
 * BaseProxy client typed to morpheus.DoxType, forwarding the connection string to the base and
 * exposing /sw/local/morpheus/doxtype as AppUrl.
 */
namespace com.galnotia.sw.client.proxy.standard.local.morpheus
{
    using morpheus = com.galnotia.sw.model.local.morpheus;

    public class DoxType : BaseProxy<morpheus.DoxType>
    {
        public DoxType(string ConnectionString) : base(ConnectionString) { }

        public override string AppUrl { get { return "/sw/local/morpheus/doxtype"; } }
    }
}
