/*
 * Static client gateway that holds the current session, the ordered list of server connections and
 * two media settings, and sends HTTP calls through those connections. Session methods delegate to
 * a session proxy and replace or update the shared static Session. Cache methods write a default
 * record, load a stored record into the static properties, or save them back, all under one key
 * string. Each facade method first awaits the cache proxy check, then walks ClientConnections in
 * order, builds a URL per connection with ResolveUrlAsync, and returns on the first request that
 * completes without throwing. If every connection throws, or any step fails, callers get false,
 * null or default(TE) instead of an exception.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using com.galnotia.sw.core.system.io;
using com.galnotia.sw.model.client.system;

using SessionProxy = com.galnotia.sw.client.proxy.standard.core.system.Session;
using CacheGlobalProxy = com.galnotia.sw.client.proxy.standard.system.CacheGlobal;

namespace com.galnotia.sw.client.proxy.standard
{
    /// <summary>
    /// Mixes static members with a few instance methods; the instance methods still read and write
    /// only the static Session, so all callers share one login state.
    /// </summary>
    public class Server
    {
        #region Properties

        /// <summary>
        /// Starts as a blank Session and is replaced as a whole by login, logout and cache load;
        /// ResolveUrlAsync puts its Id into every URL unless told not to.
        /// </summary>
        public static Session Session { get; private set; } = new Session();

        /// <summary>
        /// Format string passed to Guid.ToString for the session id and token in URLs; it is only
        /// set by CacheGlobalLoadAsync, so it stays null until a cache has been loaded, and
        /// Guid.ToString treats null as the default "D" format.
        /// </summary>
        public static String MediaGuidFormat { get; private set; }

        /// <summary>
        /// Content type put on JSON and string request bodies; it must be loaded from the cache
        /// before such a post, because MediaTypeHeaderValue rejects a null or empty media type and
        /// that connection's attempt then fails.
        /// </summary>
        public static String MediaTypeHeader { get; private set; }

        /// <summary>
        /// Order matters: the facade methods try these entries from first to last and stop at the
        /// first one whose request completes.
        /// </summary>
        public static List<ClientConnection> ClientConnections { get; internal set; }

        #endregion

        #region Session

        /// <summary>
        /// Any exception from the proxy becomes false, so false means either "server said no" or
        /// "could not reach it".
        /// </summary>
        public static async Task<Boolean> PingAsync()
        {
            try
            {
                return await new SessionProxy().PingAsync();
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {

            }
        }

        /// <summary>
        /// On success the shared Session is replaced by a new authenticated one; on any failure it
        /// is left in the blank state that the preceding logout set.
        /// </summary>
        public static async Task<Boolean> LoginAsync(Credential Credential)
        {
            try
            {
                // Its result is ignored; the point is that its finally block always resets
                // Session, so an earlier login never survives a new attempt, even a failed one.
                await LogoutAsync();
                Guid Result = await new SessionProxy().LoginAsync(Credential);

                // An empty Guid is how the proxy reports a failed login; throwing sends it to the
                // catch, which returns false.
                if (Result == Guid.Empty)
                    throw new Exception("Error in login");

                Session = new Session()
                {
                    Id = Result,
                    IsAuthenticated = true
                };

                return true;
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Returns false when there is no authenticated session or the server refuses, yet the
        /// local session is cleared in every case.
        /// </summary>
        public static async Task<Boolean> LogoutAsync()
        {
            try
            {
                if (Session == null || !Session.IsAuthenticated)
                    throw new Exception("No valid Session found");

                Boolean Result = await new SessionProxy().LogoutAsync();

                if (!Result)
                    throw new Exception("Error in logout");

                return true;
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {
                // This runs after the return value is chosen, including after the early throw, so
                // a caller always ends with an unauthenticated Session whose Id is empty.
                Session = new Session()
                {
                    Id = Guid.Empty,
                    IsAuthenticated = false,
                    IsRegistered = false
                };
            }
        }

        /// <summary>
        /// Needs an authenticated Session; without one it returns false before any request is made.
        /// </summary>
        public async Task<Boolean> ChangePasswordAsync(string PasswordCurrent, string PasswordNew)
        {
            try
            {
                if (Session == null || !Session.IsAuthenticated)
                    throw new Exception("No valid Session found");

                Boolean Result = await new SessionProxy().ChangePasswordAsync(PasswordCurrent, PasswordNew);

                if (!Result)
                    throw new Exception("Error in change password");

                return true;
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {

            }
        }

        /// <summary>
        /// On success only the IsRegistered flag of the current Session object is changed; it is
        /// written to storage only when CacheGlobalSaveAsync runs later.
        /// </summary>
        public async Task<Boolean> RegisterMandateAsync(Guid MandateId)
        {
            try
            {
                if (Session == null || !Session.IsAuthenticated)
                    throw new Exception("No valid Session found");

                Boolean Result = await new SessionProxy().RegisterMandateAsync(MandateId);

                if (!Result)
                    throw new Exception("Error in register mandate");

                Server.Session.IsRegistered = true;

                return true;
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Null means no authenticated session or a failed call, which is distinct from an empty
        /// list returned by the proxy.
        /// </summary>
        public async Task<List<com.galnotia.sw.model.client.system.Mandate>> GetMandateAsync()
        {
            try
            {
                if (Session == null || !Session.IsAuthenticated)
                    throw new Exception("No valid Session found");

                return await new SessionProxy().GetMandateAsync();
            }
            catch (Exception Ex)
            {
                return null;
            }
            finally
            {
            }
        }

        #endregion

        #region CacheGlobal

        /// <summary>
        /// Writes a fresh cache record with a blank session and two local connections; it does not
        /// change any static property, so CacheGlobalLoadAsync must run before the defaults take
        /// effect, and the two media settings are not set here.
        /// </summary>
        public static async Task<Boolean> CacheGlobalCreateDefaultAsync()
        {
            try
            {
                CacheGlobal CacheGlobal = new CacheGlobal
                {
                    ClientConnections = new List<ClientConnection>(),
                    Session = new Session()
                    {
                        Id = Guid.Empty,
                        IsAuthenticated = false,
                        IsRegistered = false
                    }
                };

                // Listed HTTPS on 443 first and HTTP on 80 second, so the facade loop tries HTTPS
                // before falling back to HTTP; both tokens start empty.
                CacheGlobal.ClientConnections.Add(new ClientConnection() { Hostname = "localhost", Hubname = "jasmin", Port = 443, Protocol = "https", Token = Guid.Empty, Index = 0 });
                CacheGlobal.ClientConnections.Add(new ClientConnection() { Hostname = "localhost", Hubname = "jasmin", Port = 80, Protocol = "http", Token = Guid.Empty, Index = 1 });

                // The key string must match the one used by CacheGlobalLoadAsync and
                // CacheGlobalSaveAsync, or they will not find this record.
                return await Entity.WriteAsync<CacheGlobal>(CacheGlobal, "com.galnotia.sw.client.proxy.standard");
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Copies the stored connections and media settings into the static properties, but keeps
        /// the in-memory Session unless the stored one has a non-empty Id; for example, loading a
        /// record from CacheGlobalCreateDefaultAsync (Id empty) leaves a current login untouched.
        /// </summary>
        public static async Task<Boolean> CacheGlobalLoadAsync()
        {
            try
            {
                CacheGlobal CacheGlobal = await Entity.ReadAsync<CacheGlobal>("com.galnotia.sw.client.proxy.standard");

                if (CacheGlobal == null)
                    throw new Exception("CacheGlobal could not be loaded");

                // The list object from the record becomes the shared list itself, so later changes
                // to ClientConnections affect the same instance that a later save writes.
                ClientConnections = CacheGlobal.ClientConnections;
                Session = CacheGlobal.Session != null && CacheGlobal.Session.Id != Guid.Empty ? CacheGlobal.Session : Session;

                MediaGuidFormat = CacheGlobal.MediaGuidFormat;
                MediaTypeHeader = CacheGlobal.MediaTypeHeader;

                return true;
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Builds a record from the current static state and writes it under the shared key, so a
        /// saved authenticated Session is restored by the next load.
        /// </summary>
        public static async Task<Boolean> CacheGlobalSaveAsync()
        {
            try
            {
                CacheGlobal CacheGlobal = new CacheGlobal
                {
                    ClientConnections = ClientConnections,
                    Session = Session,
                    MediaGuidFormat = MediaGuidFormat,
                    MediaTypeHeader = MediaTypeHeader
                };

                return await Entity.WriteAsync<CacheGlobal>(CacheGlobal, "com.galnotia.sw.client.proxy.standard");
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {

            }
        }

        #endregion

        #region Middleware

        /// <summary>
        /// Normalises a path to one leading slash and no trailing separator, and returns an empty
        /// string for blank input; the work is purely string handling run on the thread pool.
        /// </summary>
        public static async Task<String> ResolveAppUrlAsync(String AppUrl)
        {
            return await Task.Run(() =>
            {
                try
                {
                    if (String.IsNullOrWhiteSpace(AppUrl))
                        throw new Exception("Error at input parameter(s)");

                    AppUrl = AppUrl.Trim();

                    // Only one character is removed or added at each end; for example "  \app/ "
                    // trims to "\app/", loses the backslash to "app/", gains a slash to "/app/",
                    // and ends as "/app", while "/" alone ends as an empty string.
                    if (AppUrl.StartsWith("\\"))
                        AppUrl = AppUrl.Remove(0, 1);

                    if (!AppUrl.StartsWith("/"))
                        AppUrl = "/" + AppUrl;

                    if (AppUrl.EndsWith("/") || AppUrl.EndsWith("\\"))
                        AppUrl = AppUrl.Remove(AppUrl.Length - 1, 1);

                    return AppUrl;
                }
                catch (Exception Ex)
                {
                    return String.Empty;
                }
                finally
                {

                }
            }
            );
        }

        private static async Task<String> ResolveUrlAsync(String MethodUrl, ClientConnection ClientConnection, Boolean NoSessionId = false)
        {
            try
            {
                if (!await CacheGlobalProxy.CheckAsync())
                {
                    throw new Exception("Could not initialize CacheGlobal");
                }

                if (String.IsNullOrWhiteSpace(MethodUrl) || ClientConnection == null)
                    throw new Exception("Error at input parameter(s)");

                MethodUrl = MethodUrl.Trim();

                // Same normalisation as ResolveAppUrlAsync, applied to the method path before it
                // is appended.
                if (MethodUrl.StartsWith("\\"))
                    MethodUrl = MethodUrl.Remove(0, 1);

                if (!MethodUrl.StartsWith("/"))
                    MethodUrl = "/" + MethodUrl;

                if (MethodUrl.EndsWith("/") || MethodUrl.EndsWith("\\"))
                    MethodUrl = MethodUrl.Remove(MethodUrl.Length - 1, 1);

                CacheGlobal CacheGlobal = await CacheGlobalProxy.GetAsync();

                string Url = $"{ClientConnection.Protocol}://{ClientConnection.Hostname}:{ClientConnection.Port}{ (NoSessionId ? "" : "/" + Session.Id.ToString(MediaGuidFormat))}{MethodUrl}";
                // Any "##TOKEN##" text in the built URL, normally in the method path, is replaced
                // by this connection's token, so each connection can carry its own token.
                Url = Url.Replace("##TOKEN##", ClientConnection.Token.ToString(MediaGuidFormat));

                return new Uri(Url).AbsoluteUri;
            }
            catch (Exception Ex)
            {
                return String.Empty;
            }
            finally
            {
            }
        }

        #endregion

        #region Facade

        /// <summary>
        /// Returns the JSON body of the first connection whose request completes with 200 as TE. A
        /// completed request with any other status returns default at once without trying the next
        /// connection. Network errors, an unusable URL and JSON that cannot be turned into TE all
        /// throw, so the next connection is tried.
        /// </summary>
        public static async Task<TE> DoHttpGetAsync<TE>(String MethodUrl, Boolean NoSessionId = false)
        {
            try
            {

                if (!await CacheGlobalProxy.CheckAsync())
                {
                    throw new Exception("Could not initialize CacheGlobal");
                }

                // If ClientConnections is still null the loop throws, and the outer catch turns
                // that into default(TE).
                foreach (var ClientConnection in ClientConnections)
                {
                    try
                    {
                        using (HttpClient HttpClient = new HttpClient())
                        {
                            // An empty string from ResolveUrlAsync cannot be requested without a
                            // base address, so the call throws and the loop moves on to the next
                            // connection.
                            HttpResponseMessage Result = await HttpClient.GetAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId));

                            if (Result.StatusCode != HttpStatusCode.OK)
                                return default(TE);

                            return JsonConvert.DeserializeObject<TE>(await Result.Content.ReadAsStringAsync());
                        }
                    }
                    catch (Exception Ex)
                    {

                    }
                    finally
                    {
                    }
                }

                // Reached only when the list is empty or every connection threw.
                throw new Exception("Could not find any valid ClientConnection");
            }
            catch (Exception Ex)
            {
                return default(TE);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Only a 200 status counts as true; the body is never read, and any other completed status
        /// ends the loop with false.
        /// </summary>
        public static async Task<Boolean> DoHttpGetBooleanAsync(String MethodUrl, Boolean NoSessionId = false)
        {
            try
            {

                if (!await CacheGlobalProxy.CheckAsync())
                {
                    throw new Exception("Could not initialize CacheGlobal");
                }

                foreach (var ClientConnection in ClientConnections)
                {
                    try
                    {
                        using (HttpClient HttpClient = new HttpClient())
                        {
                            HttpResponseMessage Result = await HttpClient.GetAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId));
                            return Result.StatusCode == HttpStatusCode.OK ? true : false;
                        }
                    }
                    catch (Exception Ex)
                    {

                    }
                    finally
                    {
                    }
                }

                throw new Exception("Could not find any valid ClientConnection");
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// With no Data the POST carries no body; otherwise Data is sent as JSON with the
        /// MediaTypeHeader content type. Only a 200 status gives true, and a failed attempt moves
        /// to the next connection.
        /// </summary>
        public static async Task<Boolean> DoHttpPostBooleanAsync(String MethodUrl, object Data = null, Boolean NoSessionId = false)
        {
            try
            {

                if (!await CacheGlobalProxy.CheckAsync())
                {
                    throw new Exception("Could not initialize CacheGlobal");
                }

                foreach (var ClientConnection in ClientConnections)
                {
                    try
                    {
                        using (HttpClient HttpClient = new HttpClient())
                        {
                            if (Data == null)
                            {
                                HttpResponseMessage Result = await HttpClient.PostAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId), null);
                                return Result.StatusCode == HttpStatusCode.OK ? true : false;
                            }

                            // Serialised with Json.NET's default settings, so property names and
                            // formats follow the Data type as it is.
                            string Stringify = JsonConvert.SerializeObject(Data);

                            using (StringContent StringContent = new StringContent(Stringify))
                            {
                                StringContent.Headers.ContentType = new MediaTypeHeaderValue(MediaTypeHeader);

                                HttpResponseMessage Result = await HttpClient.PostAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId), StringContent);
                                return Result.StatusCode == HttpStatusCode.OK ? true : false;
                            }
                        }
                    }
                    catch (Exception Ex)
                    {

                    }
                    finally
                    {
                    }
                }

                throw new Exception("Could not find any valid ClientConnection");
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Data is sent as given, with no serialisation, so the caller must supply text that
        /// matches MediaTypeHeader. The status code is not checked: whatever body comes back is
        /// parsed into TE, and only a parse failure or exception moves on to the next connection.
        /// </summary>
        public static async Task<TE> DoHttpPostSimpleAsync<TE>(String MethodUrl, String Data = null, Boolean NoSessionId = false)
        {
            try
            {

                if (!await CacheGlobalProxy.CheckAsync())
                {
                    throw new Exception("Could not initialize CacheGlobal");
                }

                foreach (var ClientConnection in ClientConnections)
                {
                    try
                    {
                        using (HttpClient HttpClient = new HttpClient())
                        {
                            if (Data == null)
                            {
                                HttpResponseMessage Result = await HttpClient.PostAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId), null);

                                string ResultContent = await Result.Content.ReadAsStringAsync();

                                return JsonConvert.DeserializeObject<TE>(ResultContent);
                            }

                            using (StringContent StringContent = new StringContent(Data))
                            {
                                StringContent.Headers.ContentType = new MediaTypeHeaderValue(MediaTypeHeader);

                                HttpResponseMessage Result = await HttpClient.PostAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId), StringContent);

                                string ResultContent = await Result.Content.ReadAsStringAsync();

                                return JsonConvert.DeserializeObject<TE>(ResultContent);
                            }
                        }
                    }
                    catch (Exception Ex)
                    {

                    }
                    finally
                    {
                    }
                }

                throw new Exception("Could not find any valid ClientConnection");
            }
            catch (Exception Ex)
            {
                return default(TE);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Same flow as DoHttpPostSimpleAsync, except that a non-null Data object is first
        /// serialised to JSON; here too the response body is parsed into TE whatever the status.
        /// </summary>
        public static async Task<TE> DoHttpPostGenericAsync<TE>(String MethodUrl, object Data, Boolean NoSessionId = false)
        {
            try
            {

                if (!await CacheGlobalProxy.CheckAsync())
                {
                    throw new Exception("Could not initialize CacheGlobal");
                }

                foreach (var ClientConnection in ClientConnections)
                {
                    try
                    {
                        using (HttpClient HttpClient = new HttpClient())
                        {
                            if (Data == null)
                            {
                                HttpResponseMessage Result = await HttpClient.PostAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId), null);

                                string ResultContent = await Result.Content.ReadAsStringAsync();

                                return JsonConvert.DeserializeObject<TE>(ResultContent);
                            }

                            string StringEntity = JsonConvert.SerializeObject(Data);

                            using (StringContent StringContent = new StringContent(StringEntity))
                            {
                                StringContent.Headers.ContentType = new MediaTypeHeaderValue(MediaTypeHeader);

                                HttpResponseMessage Result = await HttpClient.PostAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId), StringContent);

                                string ResultContent = await Result.Content.ReadAsStringAsync();

                                return JsonConvert.DeserializeObject<TE>(ResultContent);
                            }
                        }
                    }
                    catch (Exception Ex)
                    {

                    }
                    finally
                    {
                    }
                }

                throw new Exception("Could not find any valid ClientConnection");
            }
            catch (Exception Ex)
            {
                return default(TE);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Sends a multipart form with a "FileName" text part, a "File" binary part and an optional
        /// JSON part, and parses the response body into TE whatever the status; a failed attempt is
        /// repeated on the next connection.
        /// </summary>
        public static async Task<TE> DoHttpPostFileAsync<TE>(String MethodUrl, Byte[] DataFile, String DataFileName, object Data = null, String DataName = "", Boolean NoSessionId = false)
        {
            try
            {

                if (!await CacheGlobalProxy.CheckAsync())
                {
                    throw new Exception("Could not initialize CacheGlobal");
                }

                foreach (var ClientConnection in ClientConnections)
                {
                    try
                    {
                        using (HttpClient HttpClient = new HttpClient())
                        {
                            // A missing or empty file or a blank file name returns default on the
                            // first connection, before any request is sent; with an empty
                            // connection list the method falls through to the final throw.
                            if (DataFile == null || DataFile?.Length == 0 || String.IsNullOrWhiteSpace(DataFileName))
                                return default(TE);

                            using (MultipartFormDataContent MultipartFormDataContent = new MultipartFormDataContent())
                            {
                                MultipartFormDataContent.Add(new StringContent(DataFileName), "FileName");
                                MultipartFormDataContent.Add(new ByteArrayContent(DataFile), "File", DataFileName);

                                // The extra JSON part is added only when both Data and a non-blank
                                // DataName are given; Data without a name is not sent.
                                if (Data != null && !String.IsNullOrWhiteSpace(DataName))
                                    MultipartFormDataContent.Add(new StringContent(JsonConvert.SerializeObject(Data)), DataName);

                                HttpResponseMessage Result = await HttpClient.PostAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId), MultipartFormDataContent);

                                string ResultContent = await Result.Content.ReadAsStringAsync();

                                return JsonConvert.DeserializeObject<TE>(ResultContent);
                            }
                        }
                    }
                    catch (Exception Ex)
                    {

                    }
                    finally
                    {
                    }
                }

                throw new Exception("Could not find any valid ClientConnection");
            }
            catch (Exception Ex)
            {
                return default(TE);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Builds the same multipart form as DoHttpPostFileAsync but reports only whether the first
        /// completed request returned 200; invalid file input gives false without a request.
        /// </summary>
        public static async Task<Boolean> DoHttpPostFileBooleanAsync(String MethodUrl, Byte[] DataFile, String DataFileName, object Data = null, String DataName = "", Boolean NoSessionId = false)
        {
            try
            {

                if (!await CacheGlobalProxy.CheckAsync())
                {
                    throw new Exception("Could not initialize CacheGlobal");
                }

                foreach (var ClientConnection in ClientConnections)
                {
                    try
                    {
                        using (HttpClient HttpClient = new HttpClient())
                        {
                            if (DataFile == null || DataFile?.Length == 0 || String.IsNullOrWhiteSpace(DataFileName))
                                return false;

                            using (MultipartFormDataContent MultipartFormDataContent = new MultipartFormDataContent())
                            {
                                MultipartFormDataContent.Add(new StringContent(DataFileName), "FileName");
                                MultipartFormDataContent.Add(new ByteArrayContent(DataFile), "File", DataFileName);

                                if (Data != null && !String.IsNullOrWhiteSpace(DataName))
                                    MultipartFormDataContent.Add(new StringContent(JsonConvert.SerializeObject(Data)), DataName);

                                HttpResponseMessage Result = await HttpClient.PostAsync(await ResolveUrlAsync(MethodUrl, ClientConnection, NoSessionId), MultipartFormDataContent);
                                return Result.StatusCode == HttpStatusCode.OK ? true : false;
                            }
                        }

                    }
                    catch (Exception Ex)
                    {

                    }
                    finally
                    {
                    }
                }

                throw new Exception("Could not find any valid ClientConnection");
            }
            catch (Exception Ex)
            {
                return false;
            }
            finally
            {
            }
        }

        #endregion
    }
}
