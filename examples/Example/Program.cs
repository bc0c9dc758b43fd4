// A caller of com.galnotia.sw.client.proxy.standard, run against the back-end stand-in in stubs/Server:
// dotnet run --project examples/Example [-- "Protocol=http;Hostname=localhost;Port=5000"]
using System.Text;
using com.galnotia.sw.client.proxy.standard;
using com.galnotia.sw.model.client.system;
using model = com.galnotia.sw.model;
using proxy = com.galnotia.sw.client.proxy.standard;

// Runs the proxy client end to end against a running back end: it makes sure a global client cache
// is loaded, pings and logs in, then adds and lists Languages and finds one by lambda. After that
// it uploads a text file as a Dox, reads it back and runs a full-text search before logging out.
// The first argument, if given, replaces the default connection string passed to both proxies.
string ConnectionString = args.Length > 0 ? args[0] : "Protocol=http;Hostname=localhost;Port=5000";

// When loading reports false, a default cache is created and then loaded again before any server
// call.
if (!await Server.CacheGlobalLoadAsync())
{
    await Server.CacheGlobalCreateDefaultAsync();
    await Server.CacheGlobalLoadAsync();
}

var Languages = new proxy.core.system.Language(ConnectionString);
var Doxs = new proxy.local.morpheus.Dox(ConnectionString);

Console.WriteLine($"Ping: {await Server.PingAsync()}");
Console.WriteLine($"Login: {await Server.LoginAsync(new Credential { Username = "admin", Password = "admin" })}");

// Only the first Language gets an Id here, so the lambda lookup below has a known value to match.
var First = new model.core.system.Language { Id = Guid.NewGuid() };
Console.WriteLine($"Added two Languages: {await Languages.AddRangeAsync(new List<model.core.system.Language> { First, new model.core.system.Language() })}");
// The ?? fallback turns a null result into an empty list, so the loop runs zero times.
foreach (var Language in await Languages.GetAllAsync() ?? new List<model.core.system.Language>())
    Console.WriteLine($"Language: {Language.Id}");
Console.WriteLine($"Found with a lambda: {(await Languages.GetOneAsync(L => L.Id == First.Id))?.Id}");

var Dox = await Doxs.UploadFileAsync(Encoding.UTF8.GetBytes("Invoice 42 from Galnotia"), "invoice.txt");
Console.WriteLine($"Uploaded: {Dox?.DataFileName} as Dox {Dox?.Id}");
// Reading back is skipped when the upload returned null.
var File = Dox == null ? null : await Doxs.GetFileOriginalByDoxIdAsync(Dox.Id);
Console.WriteLine($"Read back: {File?.DataFileName}: {(File == null ? "" : Encoding.UTF8.GetString(File.Data))}");
foreach (var Hit in await Doxs.SearchFilesFullTextAsync(new List<string> { "invoice 42" }) ?? new List<model.local.morpheus.Dox>())
    Console.WriteLine($"Search 'invoice 42': {Hit.DataFileName} ({Hit.Id})");

Console.WriteLine($"Logout: {await Server.LogoutAsync()}");
