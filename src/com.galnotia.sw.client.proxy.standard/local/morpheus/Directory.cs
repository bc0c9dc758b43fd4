/*
 * Typed BaseProxy client for morpheus.Directory that hands its connection string to the base and
 * supplies /sw/local/morpheus/directory as AppUrl.
 */
namespace com.galnotia.sw.client.proxy.standard.local.morpheus
{
    using morpheus = com.galnotia.sw.model.local.morpheus;

    public class Directory: BaseProxy<morpheus.Directory>
    {
        public Directory(string ConnectionString) : base(ConnectionString) { }

        public override string AppUrl { get { return "/sw/local/morpheus/directory"; } }
    }
}
