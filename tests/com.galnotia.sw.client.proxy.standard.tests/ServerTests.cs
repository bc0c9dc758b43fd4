/*
 * Tests the static Server state, the global cache file, parsing of connection strings, ping, login
 * and logout, password change, mandates and app URL resolution. Server keeps its session and
 * connection settings across tests, and constructing a proxy changes which server it uses. So
 * tests that change them call Fixture.Connect again at the end or in a finally block. This class
 * does not implement IAsyncLifetime, so tests that need a ready back end await Fixture.ReadyAsync
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using com.galnotia.sw.client.proxy.standard.core.data;
using com.galnotia.sw.core.system.io;
using com.galnotia.sw.model.client.system;
using Xunit;

namespace com.galnotia.sw.client.proxy.standard.tests
{
    [Collection("BackEnd")]
    public class ServerTests
    {
        private readonly BackEndFixture Fixture;

        public ServerTests(BackEndFixture Fixture)
        {
            this.Fixture = Fixture;
        }

        [Fact]
        public async Task CacheGlobalIsWrittenLoadedSavedAndFilled()
        {
            string FilePath = Path.Combine(AppContext.BaseDirectory, "com.galnotia.sw.client.proxy.standard", "CacheGlobal.json");
            try
            {
                // Deleting the file first makes the InitAsync and CheckAsync calls with no
                // arguments fail.
                File.Delete(FilePath);
                Assert.False(await system.CacheGlobal.InitAsync());
                Assert.False(await system.CacheGlobal.CheckAsync());

                List<ClientConnection> Given = new List<ClientConnection> { new ClientConnection { Hostname = "given" } };
                // InitAsync keeps the given list instance itself, which Assert.Same checks.
                Assert.True(await system.CacheGlobal.InitAsync(Given));
                Assert.Same(Given, (await system.CacheGlobal.GetAsync()).ClientConnections);

                Assert.True(await Server.CacheGlobalCreateDefaultAsync());
                Assert.True(await Server.CacheGlobalLoadAsync());
                // After the default file is created and loaded, a new CacheGlobal key is added,
                // and Get is expected to report the two default connections.
                com.galnotia.sw.core.system.Cache.Keys.Add(new CacheGlobal());
                Assert.Equal(2, system.CacheGlobal.Get().ClientConnections.Count);
                // The default connections are expected in order: port 443 first, then 80.
                Assert.Equal(new[] { 443, 80 }, Server.ClientConnections.ConvertAll(C => C.Port));
                Assert.Equal("D", Server.MediaGuidFormat);
                Assert.Equal("application/json", Server.MediaTypeHeader);
                Assert.True(Server.Session.IsAuthenticated);

                // Once the default file exists, InitAsync with no arguments succeeds, and its
                // first connection uses https.
                Assert.True(await system.CacheGlobal.InitAsync());
                Assert.Equal("https", (await system.CacheGlobal.GetAsync()).ClientConnections[0].Protocol);
                Assert.True(await system.CacheGlobal.CheckAsync());

                Assert.True(await Server.CacheGlobalSaveAsync());
                // The saved file is read back under the same key to check that the current session
                // Id was written.
                Assert.Equal(Server.Session.Id, Entity.Read<CacheGlobal>("com.galnotia.sw.client.proxy.standard").Session.Id);
            }
            finally
            {
                // This test replaces the server configuration, so the fixture's connection is
                // restored even if an assert fails.
                Fixture.Connect();
            }
        }

        [Fact]
        public async Task ConnectionStringNamesTheServer()
        {
            // The key must match exactly ("Host" does not match "Hostname"), and the value is
            // split only at the first "=". A missing key or an empty string gives "".
            Assert.Equal("localhost", ConnectionStringParser.GetValue("Protocol=http;Hostname=localhost", "Hostname"));
            Assert.Equal("", ConnectionStringParser.GetValue("Protocol=http", "Port"));
            Assert.Equal("x", ConnectionStringParser.GetValue("Hostname=h;Host=x", "Host"));
            Assert.Equal("a=b", ConnectionStringParser.GetValue("Token=a=b", "Token"));
            Assert.Equal("", ConnectionStringParser.GetValue("", "Port"));

            // An unreachable port makes GetAllAsync return null instead of throwing.
            Assert.Null(await new core.system.Language("Protocol=http;Hostname=localhost;Port=1").GetAllAsync());
            Assert.NotNull(await Fixture.Connect().GetAllAsync());
            // Connection strings that lack a hostname, or are empty, are still expected to return
            // data.
            Assert.NotNull(await new core.system.Language("Protocol=http").GetAllAsync());
            Assert.NotNull(await new core.system.Language("").GetAllAsync());
        }

        [Fact]
        public async Task PingAnswersForTheConnectionsToken()
        {
            Assert.True(Fixture.PingedBeforeLogin);
            Fixture.Connect();
            Assert.True(await Server.PingAsync());
            // Creating the proxy is enough to make PingAsync use its connection string, here with
            // a random token that must fail.
            new core.system.Language(Fixture.ConnectionString + ";Token=" + Guid.NewGuid());
            Assert.False(await Server.PingAsync());
            new core.system.Language("Protocol=http;Hostname=localhost;Port=1");
            Assert.False(await Server.PingAsync());
            // Restores the fixture connection for the tests that follow.
            Fixture.Connect();
        }

        [Fact]
        public async Task LoginAndLogout()
        {
            Fixture.Connect();
            Assert.True(await Server.LoginAsync(BackEndFixture.Credential));
            // The first session Id is kept so that it can be compared after logging in again.
            Guid Id = Server.Session.Id;
            Assert.True(Server.Session.IsAuthenticated);
            Assert.NotEqual(Guid.Empty, Id);
            Assert.NotNull(await Fixture.Connect().GetAllAsync());

            Assert.True(await Server.LogoutAsync());
            Assert.False(Server.Session.IsAuthenticated);
            // After logout, proxy reads return null, and a second logout reports false.
            Assert.Null(await Fixture.Connect().GetAllAsync());
            Assert.False(await Server.LogoutAsync());

            Assert.False(await Server.LoginAsync(new Credential { Username = "admin", Password = "wrong" }));
            Assert.True(await Server.LoginAsync(BackEndFixture.Credential));
            // Each login is expected to create a new session Id.
            Assert.NotEqual(Id, Server.Session.Id);
        }

        [Fact]
        public async Task ChangePassword()
        {
            await Fixture.ReadyAsync();
            Assert.False(await new Server().ChangePasswordAsync("wrong", "new"));
            // The new password contains "/" and "?". It is set back to "admin" below, so the
            // shared credential keeps working.
            Assert.True(await new Server().ChangePasswordAsync("admin", "new/?"));
            Assert.True(await Server.LoginAsync(new Credential { Username = "admin", Password = "new/?" }));
            Assert.True(await new Server().ChangePasswordAsync("new/?", "admin"));

            await Server.LogoutAsync();
            // Changing the password needs a logged-in session. The login after it restores that
            // session for other tests.
            Assert.False(await new Server().ChangePasswordAsync("admin", "new"));
            Assert.True(await Server.LoginAsync(BackEndFixture.Credential));
        }

        [Fact]
        public async Task Mandates()
        {
            await Fixture.ReadyAsync();
            List<Mandate> Mandates = await new Server().GetMandateAsync();
            // The fixture back end is expected to hold exactly two mandates.
            Assert.Equal(2, Mandates.Count);

            // An unknown mandate Id fails and leaves the session unregistered.
            Assert.False(await new Server().RegisterMandateAsync(Guid.NewGuid()));
            Assert.False(Server.Session.IsRegistered);
            Assert.True(await new Server().RegisterMandateAsync(Mandates[1].Id));
            Assert.True(Server.Session.IsRegistered);
        }

        [Fact]
        public async Task ResolveAppUrl()
        {
            // Backslashes become forward slashes, the trailing slash is removed, and an input that
            // is only whitespace gives "".
            Assert.Equal("/sw/x", await Server.ResolveAppUrlAsync("\\sw/x/"));
            Assert.Equal("", await Server.ResolveAppUrlAsync(" "));
        }
    }
}
