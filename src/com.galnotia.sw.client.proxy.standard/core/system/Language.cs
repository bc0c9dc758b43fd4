/*
 * BaseProxy client typed to system.Language, forwarding the connection string to the base and
 * exposing /sw/core/system/language as AppUrl.
 */
namespace com.galnotia.sw.client.proxy.standard.core.system
{
    using system = com.galnotia.sw.model.core.system;

    public class Language : BaseProxy<system.Language>
    {
        public Language(string ConnectionString) : base(ConnectionString) { }

        public override string AppUrl { get { return "/sw/core/system/language"; } }
    }
}
