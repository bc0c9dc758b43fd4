/*
 * Ties a text Value to one Dox through its DoxId.
 */
using System;

namespace com.galnotia.sw.model.local.morpheus
{
    public class DoxIndex : BaseClass
    {
        public Guid DoxId { get; set; }

        public string Value { get; set; }
    }
}
