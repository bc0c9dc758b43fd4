/*
 * Same shape as DoxViewGrid: a Dox list paired with a DoxIndex list.
 */
using System.Collections.Generic;

namespace com.galnotia.sw.model.local.morpheus
{
    public class DoxsIndexs
    {
        public List<Dox> Doxs { get; set; }

        public List<DoxIndex> DoxIndexs { get; set; }
    }
}
