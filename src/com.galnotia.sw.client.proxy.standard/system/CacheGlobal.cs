using System;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Collections.Generic;

using com.galnotia.sw.core.system.io;
using cs = com.galnotia.sw.core.system;
using cacheglobal = com.galnotia.sw.model.client.system;

namespace com.galnotia.sw.client.proxy.standard.system
{
    /// <summary>
    /// Static access to the single CacheGlobal entry, stored and read through Add and Get of
    /// cacheglobal.CacheGlobal on cs.Cache.Keys.
    /// </summary>
    public class CacheGlobal
    {
        /// <summary>
        /// Method/Function Asynchronous that start the application on the Cache Keys indicated
        /// If not exist the json 'CacheGlobal.json' file in the assembly resources location
        /// StandardService and ClientConnections are required and different from null to create the Cache with them.
        /// </summary>
        /// <param name="ClientConnections">ClientConnections List</param>                
        /// <returns>
        /// If ClientConnections are empty or null but the json file exist it will create the Cache of the json file
        /// returning true, else false.
        /// </returns>
        /// ***********************************************************************
        public static async Task<bool> InitAsync(List<cacheglobal.ClientConnection> ClientConnections = null) {
        // Task.Run only moves the synchronous Init onto a pool thread. The work itself does not
        // become asynchronous.
        return await Task.Run(() => {
            return Init(ClientConnections);
        });
        }

        /// <summary>
        /// Method/Function Asynchronous that obtain the cacheglobal object from the Cache
        /// CacheGlobal is artifact of the assembly like a AssemblyInfo class
        /// </summary>
        /// <returns>cacheglobal.CacheGlobal object CacheGlobal</returns>
        /// ***********************************************************************
        public static async Task<cacheglobal.CacheGlobal> GetAsync() {
        return await Task.Run(() => {
            return Get();
        });
        }

        /// <summary>
        /// Method/Function Asynchronous that Check/Fill the Cache for the cacheglobal object based of keys on it
        /// If the cache expire or cacheglobal are null, new call the init method to Fill the cache.
        /// </summary>
        /// <returns>
        /// If cacheglobal are not null and ClientConnections not empty or null,
        /// or runs to not throw a exception, it will return true, else false
        /// </returns>
        /// ***********************************************************************
        public static async Task<bool> CheckAsync() {
        return await Task.Run(() => {
            return Check();
        });
        }

        /// <summary>
        /// Method/Function that start the application on the Cache Keys indicated
        /// If not exist the json 'CacheGlobal.json' file in the assembly resources location
        /// StandardService and ClientConnections are required and different from null to create the Cache with them.
        /// </summary>
        /// <param name="ClientConnections">ClientConnections List</param>                
        /// <returns>
        /// If ClientConnections are empty or null but the json file exist it will create the Cache of the json file
        /// returning true, else false.
        /// </returns>
        /// ***********************************************************************
        public static bool Init(List<cacheglobal.ClientConnection> ClientConnections = null)
        {
            try
            {
                // Default session with Guid.Empty id. It is kept when connections are passed in,
                // or when the config has no Session.
                var session = new cacheglobal.Session() { Id = Guid.Empty };

                // A null list and an empty list both fall back to the config. A non-empty caller
                // list skips the config, and its session stays the default.
                if (((ClientConnections == null) || (ClientConnections?.Count < 1))) {
                    #region Load CacheGlobal from json file
                    cacheglobal.CacheGlobal cacheglobal_ = Entity.Read<cacheglobal.CacheGlobal>("com.galnotia.sw.client.proxy.standard");

                    // A config with no connections counts as a load failure and goes to the catch,
                    // which stores the placeholder entry.
                    if (((cacheglobal_ == null) || (cacheglobal_?.ClientConnections == null) || (cacheglobal_?.ClientConnections.Count < 1)))
                        throw new Exception("The CacheGlobal config could not be loaded");

                    ClientConnections = cacheglobal_.ClientConnections;
                    // Only a non-null config Session replaces the default.
                    session = (cacheglobal_.Session == null) ? session : cacheglobal_.Session;
                    #endregion
                }

                #region Init CacheGlobal
                cs.Cache.Keys.Add<cacheglobal.CacheGlobal>
                                 (
                                    new cacheglobal.CacheGlobal
                                    {
                                        ClientConnections = ClientConnections,
                                        Session = session
                                    }
                                 );
                #endregion
                return true;
            }
            catch (Exception)
            {
                #region Fail Init CacheGlobal
                // Even on failure an entry is stored, with null connections. Get and Check treat
                // that as invalid and call Init again on every later call.
                cs.Cache.Keys.Add<cacheglobal.CacheGlobal>
                                 (
                                    new cacheglobal.CacheGlobal
                                    {
                                        ClientConnections = null,
                                        Session = new cacheglobal.Session() { Id = Guid.Empty }
                                    }
                                 );
                #endregion
                return false;
            }
            finally { }
        }

        /// <summary>
        /// Method/Function that obtain the cacheglobal object from the Cache
        /// CacheGlobal is artifact of the assembly like a AssemblyInfo class
        /// </summary>
        /// <returns>cacheglobal.CacheGlobal object CacheGlobal</returns>
        /// ***********************************************************************
        public static cacheglobal.CacheGlobal Get()
        {
            try
            {
                // Init is called here with no argument, so a refill always comes from the config,
                // never from connections given to an earlier Init call.
                var cacheglobal_ = cs.Cache.Keys.Get<cacheglobal.CacheGlobal>();

                // Checks and refresh the Cache if necessary
                if (((cacheglobal_ == null) || (cacheglobal_?.ClientConnections == null) || (cacheglobal_?.ClientConnections.Count < 1)))
                    if (!Init())
                        throw new Exception("The CacheGlobal could not be loaded");

                // Read again because Init may have replaced the entry, which would leave
                // cacheglobal_ stale.
                return cs.Cache.Keys.Get<cacheglobal.CacheGlobal>();
            }
            catch (Exception)
            {
                // Returns null when Init fails or any exception is thrown.
                return null;
            }
            finally { }
        }

        /// <summary>
        /// Method/Function that Check/Fill the Cache for the cacheglobal object based of keys on it
        /// If the cache expire or cacheglobal are null, new call the init method to Fill the cache.
        /// </summary>
        /// <returns>
        /// If cacheglobal are not null and ClientConnections not empty or null,
        /// or runs to not throw a exception, it will return true, else false
        /// </returns>
        /// ***********************************************************************
        public static bool Check()
        {
            try
            {
                // Same validity test and refill as Get. Only success or failure is reported.
                var cacheglobal_ = cs.Cache.Keys.Get<cacheglobal.CacheGlobal>();

                if (((cacheglobal_ == null) || (cacheglobal_?.ClientConnections == null) || (cacheglobal_?.ClientConnections.Count < 1)))
                    if (!Init())
                        throw new Exception("The CacheGlobal could not be loaded");

                // True when the entry was already valid or Init just succeeded.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally { }
        }
    }
}
