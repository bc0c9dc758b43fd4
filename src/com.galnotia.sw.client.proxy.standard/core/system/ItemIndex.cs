/*
 * Typed BaseProxy client for system.ItemIndex that hands its connection string to the base and
 * supplies /sw/core/system/itemindex as AppUrl.
 */
using Newtonsoft.Json;

namespace com.galnotia.sw.client.proxy.standard.core.system
{
    using system = com.galnotia.sw.model.core.system;

    public class ItemIndex : BaseProxy<system.ItemIndex>
    {
        public ItemIndex(string ConnectionString) : base(ConnectionString) { }

        public override string AppUrl { get { return "/sw/core/system/itemindex"; } }
    }
}
