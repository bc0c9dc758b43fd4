/*
 * Typed BaseProxy client for morpheus.DoxAttribute that hands its connection string to the base
 * and supplies /sw/local/morpheus/doxattribute as AppUrl.
 */
namespace com.galnotia.sw.client.proxy.standard.local.morpheus
{
    using morpheus = com.galnotia.sw.model.local.morpheus;

    public class DoxAttribute : BaseProxy<morpheus.DoxAttribute>
    {
        public DoxAttribute(string ConnectionString) : base(ConnectionString) { }

        public override string AppUrl { get { return "/sw/local/morpheus/doxattribute"; } }
    }
}
