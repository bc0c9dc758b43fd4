/*
 * A document record with file name, description and owning directory Guid, on top of BaseClass.
 */
using System;

namespace com.galnotia.sw.model.local.morpheus
{
    public class Dox : BaseClass
    {
        public string DataFileName { get; set; }

        public string DataFileDescription { get; set; }

        public Guid DirectoryId { get; set; }
    }
}
