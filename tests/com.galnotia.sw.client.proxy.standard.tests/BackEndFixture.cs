using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using com.galnotia.sw.model.client.system;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace com.galnotia.sw.client.proxy.standard.tests
{
    /// <summary>
    /// Starts the back-end stand-in (stubs/Server) on a free loopback port, loads CacheGlobal.json and logs in
    /// </summary>
    public class BackEndFixture : IAsyncLifetime
    {
        public static readonly Credential Credential = new Credential { Username = "admin", Password = "admin" };

        private WebApplication App;

        public string ConnectionString { get; private set; }

        public bool PingedBeforeLogin { get; private set; }

        public async Task InitializeAsync()
        {
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            int Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            Listener.Stop();

            App = stubs.Server.BackEnd.Build(new[] { "--urls", $"http://localhost:{Port}" });
            await App.StartAsync();

            ConnectionString = $"Protocol=http;Hostname=localhost;Port={Port}";
            await Server.CacheGlobalCreateDefaultAsync();
            await Server.CacheGlobalLoadAsync();
            Connect();
            // The ping runs before login, so a test can check that ping needs no session.
            PingedBeforeLogin = await Server.PingAsync();
            await Server.LoginAsync(Credential);
        }

        /// <summary>
        /// A proxy made with the fixture's connection string points Server's calls at the stand-in
        /// </summary>
        public core.system.Language Connect()
        {
            return new core.system.Language(ConnectionString);
        }

        /// <summary>
        /// Connected and logged in, whatever the test before left
        /// </summary>
        public async Task ReadyAsync()
        {
            Connect();
            if (!Server.Session.IsAuthenticated)
                await Server.LoginAsync(Credential);
        }

        public async Task DisposeAsync()
        {
            await App.StopAsync();
        }
    }

    /// <summary>
    /// Tests in one xUnit collection share this fixture and never run in parallel with each other,
    /// as Server is used through static members.
    /// </summary>
    [CollectionDefinition("BackEnd")]
    public class BackEndCollection : ICollectionFixture<BackEndFixture>
    {
    }
}
