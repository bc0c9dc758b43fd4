/*
 * Wraps the server's session endpoints: ping, login, logout, password change, and mandate
 * registration and listing. Each method resolves the fixed AppUrl through
 * Server.ResolveAppUrlAsync, appends a route, and calls a Server HTTP helper. Apart from ping and
 * login, the methods read Server.Session, require it to be present and authenticated, and put its
 * Id into the path using Server.MediaGuidFormat. Every exception, including the missing-session
 * guard, is caught and turned into false, Guid.Empty or null.
 */
using com.galnotia.sw.client.proxy.standard.core.data;
using com.galnotia.sw.model.client.system;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


#pragma warning disable 1591

namespace com.galnotia.sw.client.proxy.standard.core.system
{
    /// <summary>
    /// Proxy Server Session Methods
    /// </summary>
    public class Session
    {
        public string AppUrl { get => "/sw/core/system/session"; }

        /// <summary>
        /// Ping Server for alive
        /// </summary>
        /// <returns>true if server respondes</returns>
        public async Task<bool> PingAsync()
        {
            try
            {
                string serviceUrl = await Server.ResolveAppUrlAsync(this.AppUrl);
                // The ##TOKEN## segment is appended as literal text; nothing in this method
                // replaces it.
                serviceUrl = string.Format("{0}/ping/##TOKEN##", serviceUrl);

                return await Server.DoHttpGetBooleanAsync(serviceUrl);

            }
            catch (Exception Ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Session Login
        /// </summary>
        /// <param name="Credential"></param>
        /// <returns></returns>
        public async Task<Guid> LoginAsync(Credential Credential)
        {
            try
            {
                string serviceUrl = await Server.ResolveAppUrlAsync(this.AppUrl);
                serviceUrl = string.Format("{0}/login", serviceUrl);

                // Sends the Credential as a JSON string built with Newtonsoft.Json and expects a
                // Guid back; any failure yields Guid.Empty, which callers can test for.
                return await Server.DoHttpPostSimpleAsync<Guid>(serviceUrl, JsonConvert.SerializeObject(Credential), true);

            }
            catch (Exception Ex)
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Session Logout
        /// </summary>
        /// <returns></returns>
        public async Task<bool> LogoutAsync()
        {
            try
            {
                // The guard throws into the catch below, so a missing or unauthenticated session
                // returns false without any request being sent.
                if (Server.Session == null || !Server.Session.IsAuthenticated) throw new Exception("No valid Session found");

                string serviceUrl = await Server.ResolveAppUrlAsync(this.AppUrl);
                serviceUrl = string.Format("{0}/logout/{1}", serviceUrl, Server.Session.Id.ToString(Server.MediaGuidFormat));

                return await Server.DoHttpPostBooleanAsync(serviceUrl);

            }
            catch (Exception Ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Change User Password
        /// </summary>
        /// <param name="PasswordCurrent"></param>
        /// <param name="PasswordNew"></param>
        /// <returns></returns>
        public async Task<bool> ChangePasswordAsync(string PasswordCurrent, string PasswordNew)
        {
            try
            {
                if (Server.Session == null || !Server.Session.IsAuthenticated) throw new Exception("No valid Session found");

                string serviceUrl = await Server.ResolveAppUrlAsync(this.AppUrl);
                // Both passwords are escaped with Uri.EscapeDataString so characters such as '/'
                // or '?' stay inside their own path segment; for example "a/b" becomes "a%2Fb".
                serviceUrl = string.Format("{0}/changepassword/{1}/{2}/{3}", serviceUrl, Server.Session.Id.ToString(Server.MediaGuidFormat), Uri.EscapeDataString(PasswordCurrent), Uri.EscapeDataString(PasswordNew));

                return await Server.DoHttpGetBooleanAsync(serviceUrl);

            }
            catch (Exception Ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Regiter Mandate
        /// </summary>
        /// <param name="MandateId"></param>
        /// <returns></returns>
        public async Task<bool> RegisterMandateAsync(Guid MandateId)
        {
            try
            {
                if (Server.Session == null || !Server.Session.IsAuthenticated) throw new Exception("No valid Session found");

                string serviceUrl = await Server.ResolveAppUrlAsync(this.AppUrl);
                // MandateId goes through string.Format, which uses the Guid's default hyphenated
                // form, not Server.MediaGuidFormat as the session Id does.
                serviceUrl = string.Format("{0}/register/mandate/{1}/{2}", serviceUrl, Server.Session.Id.ToString(Server.MediaGuidFormat), MandateId);

                return await Server.DoHttpGetBooleanAsync(serviceUrl);

            }
            catch (Exception Ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Get Available Mandate
        /// </summary>
        /// <returns></returns>
        public async Task<List<Mandate>> GetMandateAsync()
        {
            try
            {
                if (Server.Session == null || !Server.Session.IsAuthenticated) throw new Exception("No valid Session found");

                string serviceUrl = await Server.ResolveAppUrlAsync(this.AppUrl);
                serviceUrl = string.Format("{0}/get/mandate/{1}", serviceUrl, Server.Session.Id.ToString(Server.MediaGuidFormat));

                // Posts with no body and deserializes a list of Mandate; on failure, including a
                // missing session, the result is null rather than an empty list.
                return await Server.DoHttpPostSimpleAsync<List<Mandate>>(serviceUrl);

            }
            catch (Exception Ex)
            {
                return null;
            }
        }
    }
}
