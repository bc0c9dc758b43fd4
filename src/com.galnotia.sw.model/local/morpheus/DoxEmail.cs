/*
 * Carries a list of Dox Ids for the e-mail request.
 */
using System;
using System.Collections.Generic;

namespace com.galnotia.sw.model.local.morpheus
{
    public class DoxEmail
    {
        public List<Guid> IdDoxs { get; set; }
    }
}
