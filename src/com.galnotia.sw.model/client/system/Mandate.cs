/*
 * Holds a Guid Id of its own instead of inheriting BaseClass.
 */
using System;

namespace com.galnotia.sw.model.client.system
{
    public class Mandate
    {
        public Guid Id { get; set; }
    }
}
