/*
 * Runs each data proxy against the shared back end and checks its add, read, update, remove and
 * query calls. Every test uses a fresh Guid for its records, so the records of earlier runs or
 * other tests do not affect the results; the one exception is RemoveAllAsync. The static Read
 * helper runs the same round trip for any proxy whose model type can be created with new().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.galnotia.sw.model;
using com.galnotia.sw.model.core.data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace com.galnotia.sw.client.proxy.standard.tests
{
    /// <summary>
    /// Classes in the same xUnit collection share one BackEndFixture instance and do not run in
    /// parallel with each other.
    /// </summary>
    [Collection("BackEnd")]
    public class ProxyTests : IAsyncLifetime
    {
        private readonly BackEndFixture Fixture;

        public ProxyTests(BackEndFixture Fixture)
        {
            this.Fixture = Fixture;
        }

        /// <summary>
        /// xUnit builds a new class instance for each test, so this wait for the back end runs
        /// before every test.
        /// </summary>
        public Task InitializeAsync() => Fixture.ReadyAsync();

        public Task DisposeAsync() => Task.CompletedTask;

        [Fact]
        public async Task EveryProxyReadsItsRecords()
        {
            string ConnectionString = Fixture.ConnectionString;
            await Read(new core.system.ItemIndex(ConnectionString));
            await Read(new core.system.Language(ConnectionString));
            await Read(new local.hannibal.Report(ConnectionString));
            await Read(new local.morpheus.Directory(ConnectionString));
            await Read(new local.morpheus.Dox(ConnectionString));
            await Read(new local.morpheus.DoxAttribute(ConnectionString));
            await Read(new local.morpheus.DoxIndex(ConnectionString));
            await Read(new local.morpheus.DoxQueued(ConnectionString));
            await Read(new local.morpheus.DoxType(ConnectionString));
        }

        /// <summary>
        /// Adds a record with a new Id, then reads it back by Id and through GetAllAsync. Finally
        /// it expects null, not an exception, when it asks for an Id that was never stored.
        /// </summary>
        private static async Task Read<T>(BaseProxy<T> Proxy) where T : BaseClass, new()
        {
            T Record = new T { Id = Guid.NewGuid() };
            Assert.True(await Proxy.AddAsync(Record));
            Assert.Equal(Record.Id, (await Proxy.GetByIdAsync(Record.Id)).Id);
            Assert.Contains(await Proxy.GetAllAsync(), R => R.Id == Record.Id);
            Assert.Null(await Proxy.GetByIdAsync(Guid.NewGuid()));
        }

        [Fact]
        public async Task WriteStoresAndChangesRecords()
        {
            local.morpheus.Dox Proxy = new local.morpheus.Dox(Fixture.ConnectionString);
            model.local.morpheus.Dox A = new model.local.morpheus.Dox { Id = Guid.NewGuid(), DataFileName = "a" };
            model.local.morpheus.Dox B = new model.local.morpheus.Dox { Id = Guid.NewGuid(), DataFileName = "b" };
            Assert.True(await Proxy.AddAsync(A));
            // AddRangeAsync gets a list with a single item here, so both the single and the range
            // insert paths run.
            Assert.True(await Proxy.AddRangeAsync(new List<model.local.morpheus.Dox> { B }));
            Assert.Equal("b", (await Proxy.GetByIdAsync(B.Id)).DataFileName);

            A.DataFileName = "a2";
            B.DataFileName = "b2";
            Assert.True(await Proxy.UpdateAsync(A));
            Assert.True(await Proxy.UpdateRangeAsync(new List<model.local.morpheus.Dox> { B }));
            Assert.Equal("a2", (await Proxy.GetByIdAsync(A.Id)).DataFileName);
            Assert.Equal("b2", (await Proxy.GetByIdAsync(B.Id)).DataFileName);
            // Updating a record that was never added must report false instead of creating it.
            Assert.False(await Proxy.UpdateAsync(new model.local.morpheus.Dox { Id = Guid.NewGuid() }));
        }

        [Fact]
        public async Task RemoveTakesJustThoseRecords()
        {
            local.hannibal.Report Proxy = new local.hannibal.Report(Fixture.ConnectionString);
            // Six reports: index 0 is removed by Id, 1 and 2 by range, 3 by an expression string
            // and 4 by a lambda, so only index 5 should be left.
            List<model.local.hannibal.Report> Reports = Enumerable.Range(0, 6).Select(N => new model.local.hannibal.Report { Id = Guid.NewGuid() }).ToList();
            Assert.True(await Proxy.AddRangeAsync(Reports));

            Assert.True(await Proxy.RemoveByIdAsync(Reports[0].Id));
            Assert.False(await Proxy.RemoveByIdAsync(Guid.NewGuid()));
            Assert.True(await Proxy.RemoveRangeAsync(Reports.GetRange(1, 2)));
            // The string form compares Id with the Guid text in double quotes.
            Assert.True(await Proxy.RemoveAsync(new Expression { ExpressionString = $"Id == \"{Reports[3].Id}\"" }));
            Assert.True(await Proxy.RemoveAsync(R => R.Id == Reports[4].Id));
            // An expression that is only whitespace must return false and remove nothing.
            Assert.False(await Proxy.RemoveAsync(new Expression { ExpressionString = " " }));
            // Intersecting with this test's own Ids ignores records that other tests left in the
            // table.
            Assert.Equal(new[] { Reports[5].Id }, (await Proxy.GetAllAsync()).Select(R => R.Id).Intersect(Reports.Select(R => R.Id)));

            // RemoveAllAsync empties the whole table, not just the records this test added.
            Assert.True(await Proxy.RemoveAllAsync());
            Assert.Empty(await Proxy.GetAllAsync());
        }

        [Fact]
        public async Task QueryFindsTheMatches()
        {
            local.morpheus.DoxIndex Proxy = new local.morpheus.DoxIndex(Fixture.ConnectionString);
            // The "N" format gives 32 hex digits with no dashes, so the three values belong only
            // to this run.
            string Prefix = Guid.NewGuid().ToString("N");
            Assert.True(await Proxy.AddRangeAsync(Enumerable.Range(1, 3).Select(N => new model.local.morpheus.DoxIndex { Id = Guid.NewGuid(), Value = Prefix + N }).ToList()));
            Expression Plain = new Expression { ExpressionString = $"Value == \"{Prefix}2\"" };

            Assert.Equal(3, (await Proxy.GetAsync(I => I.Value.StartsWith(Prefix))).Count);
            // The values are Prefix1 to Prefix3, and with arguments 1 and 2 the test expects only
            // Prefix3. That matches page 1 of size 2 counted from zero, where page 0 holds the
            // first two values.
            Assert.Equal(new[] { Prefix + "3" }, (await Proxy.GetAsync(I => I.Value.StartsWith(Prefix), 1, 2)).Select(I => I.Value));
            Assert.Equal(Prefix + "2", (await Proxy.GetAsync(Plain)).Single().Value);
            Assert.Equal(Prefix + "2", (await Proxy.GetOneAsync(Plain)).Value);
            Assert.Equal(Prefix + "1", (await Proxy.GetOneAsync(I => I.Value == Prefix + "1")).Value);
            // GetQueryAsync returns raw JSON, which is cast to JArray here to count the matches.
            Assert.Single((JArray)await Proxy.GetQueryAsync(Plain));
            Assert.Equal(2, ((JArray)await Proxy.GetQueryAsync(I => I.Value.StartsWith(Prefix) && !I.Value.EndsWith("3"))).Count);

            // A null, empty or whitespace expression makes each query method return null.
            Assert.Null(await Proxy.GetAsync((Expression)null));
            Assert.Null(await Proxy.GetOneAsync(new Expression { ExpressionString = "" }));
            Assert.Null(await Proxy.GetQueryAsync(new Expression { ExpressionString = " " }));
        }
    }
}
