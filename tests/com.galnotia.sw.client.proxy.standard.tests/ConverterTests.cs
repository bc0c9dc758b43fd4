/*
 * Checks that predicate text from Converter, parsed back by the string overload of Where in
 * Dynamic LINQ, picks the same records the lambda would.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using com.galnotia.sw.core.system.linq.expressions.expression;
using com.galnotia.sw.model.local.morpheus;
using Xunit;

namespace com.galnotia.sw.client.proxy.standard.tests
{
    public class ConverterTests
    {
        [Fact]
        public async Task TextParsedBackPicksTheSameRecords()
        {
            Guid Id = Guid.NewGuid();
            string Quoted = "say \"hi\" \\o/";
            List<Dox> Doxs = new List<Dox>
            {
                new Dox { Id = Id, DataFileName = "a.txt" },
                new Dox { Id = Guid.NewGuid(), DataFileName = "b.pdf", DataFileDescription = Quoted },
                new Dox { Id = Guid.NewGuid(), DataFileName = "c.pdf", DataFileDescription = "other" },
                new Dox { Id = Guid.NewGuid(), DataFileName = "d.txt", DataFileDescription = Quoted }
            };

            // Id and Quoted become literals. a.txt matches by Id and b.pdf by the rest of the
            // condition. c.pdf fails on its description and d.txt on its extension.
            string Text = await Converter.SerializeAsync<Dox>(D => D.Id == Id || (D.DataFileName.EndsWith(".pdf") && D.DataFileDescription == Quoted && !D.DataFileName.StartsWith("c")));

            Assert.Equal(Doxs.Take(2), Doxs.AsQueryable().Where(Text).ToList());

            DateTime When = new DateTime(2026, 12, 11, 10, 0, 0);
            List<Tuple<DateTime>> Dates = new List<Tuple<DateTime>> { Tuple.Create(When), Tuple.Create(When.AddDays(-1)) };
            // Only the first tuple, holding When itself, satisfies >= When once the round-trip
            // date literal is parsed back.
            Assert.Equal(Dates.Take(1), Dates.AsQueryable().Where(await Converter.SerializeAsync<Tuple<DateTime>>(D => D.Item1 >= When)).ToList());
        }
    }
}
