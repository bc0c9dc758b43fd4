/*
 * Base for models identified by a Guid Id, Guid.Empty until set.
 */
using System;

namespace com.galnotia.sw.model
{
    public class BaseClass
    {
        public Guid Id { get; set; }
    }
}
