/*
 * BaseProxy client typed to hannibal.Report, forwarding the connection string to the base and
 * exposing /sw/local/hannibal/report as AppUrl.
 */
namespace com.galnotia.sw.client.proxy.standard.local.hannibal
{
    using hannibal = com.galnotia.sw.model.local.hannibal;

    public class Report : BaseProxy<hannibal.Report>
    {
        public Report(string ConnectionString) : base(ConnectionString) { }

        public override string AppUrl { get { return "/sw/local/hannibal/report"; } }
    }
}
