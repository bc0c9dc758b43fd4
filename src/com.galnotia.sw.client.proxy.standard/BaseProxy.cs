/*
 * Generic client proxy that turns create, read, update and delete calls for one entity type into
 * HTTP requests against a server app. Every operation follows the same path: resolve the
 * subclass's AppUrl through Server.ResolveAppUrlAsync, append a fixed route suffix, and send
 * through one of Server's GET or POST helpers, returning whatever that helper deserializes.
 * Filters travel as an Expression object, either a caller-built plain string or a LINQ predicate
 * serialized by Converter. The constructors touch shared state: one checks CacheGlobal and the
 * other can replace Server.ClientConnections. Errors never leave a method; each one catches any
 * exception and returns null or false instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.galnotia.sw.client.proxy.standard.core.data;
using com.galnotia.sw.client.proxy.standard.system;
using com.galnotia.sw.model;
using com.galnotia.sw.model.core.data;

namespace com.galnotia.sw.client.proxy.standard
{
    /// <summary>
    /// Derived classes only need to supply AppUrl; T must derive from BaseClass and have a
    /// parameterless constructor, matching IBaseProxy&lt;T&gt;. Every operation except GetAllAsync
    /// is virtual, so a subclass can override a single route.
    /// </summary>
    public abstract class BaseProxy<T>  : IBaseProxy<T> where T : BaseClass, new()
    {
        /// <summary>
        /// Service path for this entity, resolved by Server.ResolveAppUrlAsync before every
        /// request; suffixes such as /get/all are appended to the resolved value, not to this
        /// string.
        /// </summary>
        public abstract string AppUrl { get; }

        protected BaseProxy()
        {
            try
            {
                // Blocks on CacheGlobal.CheckAsync; a false result is turned into an exception,
                // and that or any exception from the check is caught and discarded, so
                // construction goes on whether or not the cache loaded.
                if (!CacheGlobal.CheckAsync().Result)
                    throw new Exception("CacheGlobal could not be loaded");
            }
            catch (Exception)
            {
                
            }

        }

        /// <summary>
        /// Chains to the parameterless constructor, so the cache check runs before the connection
        /// string is read.
        /// </summary>
        protected BaseProxy(string ConnectionString) : this()
        {
            try
            {
                // Reads one key and maps an empty value to null, so the hostname check and the
                // property values below treat empty and absent alike.
                string Value(string Key)
                {
                    string Text = ConnectionStringParser.GetValue(ConnectionString, Key);
                    return Text == String.Empty ? null : Text;
                }

                // Without a hostname the constructor returns early and Server.ClientConnections
                // keeps whatever value it had.
                if (Value("Hostname") == null)
                    return;

                // TryParse leaves defaults on bad or missing input: a Port value of "abc" gives 0
                // and an unparsable Token gives Guid.Empty, and neither stops the connection from
                // being registered.
                int.TryParse(Value("Port"), out int Port);
                Guid.TryParse(Value("Token"), out Guid Token);

                // Replaces the whole shared connection list with a single entry, so any list set
                // earlier is dropped rather than extended.
                Server.ClientConnections = new List<model.client.system.ClientConnection>
                {
                    new model.client.system.ClientConnection() { Protocol = Value("Protocol"), Hostname = Value("Hostname"), Port = Port, Hubname = Value("Hubname"), Token = Token }
                };
            }
            catch (Exception)
            {

            }
            finally
            {
            }
        }
        /// <summary>
        /// Sends GET {resolved url}/get/all and returns the deserialized list; on any exception the
        /// catch falls through to the null at the end, so a null result can mean a failed request.
        /// </summary>
        public async Task<IList<T>> GetAllAsync()
        {
            try
            {
                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/get/all";

                IList<T> response = await Server.DoHttpGetAsync<IList<T>>(url);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return null;
        }
        public virtual async Task<T> GetByIdAsync(Guid Id)
        {
            try
            {
                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                // The Id is written with Server.MediaGuidFormat, the same format RemoveByIdAsync
                // uses, so both routes address an entity the same way.
                url = $"{url}/get/{Id.ToString(Server.MediaGuidFormat)}";

                T response = await Server.DoHttpGetAsync<T>(url);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return null;
        }
        public virtual async Task<IList<T>> GetAsync(Expression Expression)
        {
            try
            {
                // A null expression or a blank ExpressionString returns null before any URL is
                // resolved or request sent.
                if (Expression == null)
                    return null;
                
                if (string.IsNullOrWhiteSpace(Expression.ExpressionString))
                    return null;
                    
                // Sets Type on the caller's own object to PLAIN, so the caller sees the change
                // afterwards; its Page and PageSize go out exactly as the caller set them.
                Expression.Type = ExpressionType.PLAIN;

                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/get";

                IList<T> response = await Server.DoHttpPostGenericAsync<IList<T>>(url, Expression);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return null;
        }
        public virtual async Task<IList<T>> GetAsync(System.Linq.Expressions.Expression<Func<T, bool>> Expression, int Page = 0, int PageSize = 0)
        {
            try
            {
                if (Expression == null)
                    return null;
                
                // Turns the predicate into text; a null or whitespace result returns null with no
                // request.
                var ExpressionString = await com.galnotia.sw.core.system.linq.expressions.expression.Converter.SerializeAsync<T>(Expression);

                if (string.IsNullOrWhiteSpace(ExpressionString))
                    return null;

                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/get";

                // Wraps the text in a new Expression tagged LINQ, carrying the paging arguments,
                // which default to 0 when the call is made through this class.
                IList<T> response = await Server.DoHttpPostGenericAsync<IList<T>>(url, new Expression
                {
                    ExpressionString = ExpressionString,
                    Type = ExpressionType.LINQ,
                    Page = Page,
                    PageSize = PageSize
                });

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return null;
        }
        /// <summary>
        /// Same null and blank checks and PLAIN tagging as GetAsync(Expression), but posts to
        /// /get/one and deserializes a single T instead of a list.
        /// </summary>
        public virtual async Task<T> GetOneAsync(Expression Expression)
        {
            try
            {
                if (Expression == null)
                    return null;
                
                if (string.IsNullOrWhiteSpace(Expression.ExpressionString))
                    return null;

                Expression.Type = ExpressionType.PLAIN;

                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/get/one";

                T response = await Server.DoHttpPostGenericAsync<T>(url, Expression);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return null;
        }
        public virtual async Task<T> GetOneAsync(System.Linq.Expressions.Expression<Func<T, bool>> Expression)
        {
            try
            {
                if (Expression == null)
                    return null;
                
                var ExpressionString = await com.galnotia.sw.core.system.linq.expressions.expression.Converter.SerializeAsync<T>(Expression);

                if (string.IsNullOrWhiteSpace(ExpressionString))
                    return null;

                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/get/one";

                // Unlike the LINQ list variant, no Page or PageSize is set on this request.
                T response = await Server.DoHttpPostGenericAsync<T>(url, new Expression
                {
                    ExpressionString = ExpressionString,
                    Type = ExpressionType.LINQ
                });

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return null;
        }

        /// <summary>
        /// Posts to /get/query and deserializes into object, so the result's shape is whatever
        /// DoHttpPostGenericAsync produces for the response, and callers must inspect it
        /// themselves.
        /// </summary>
        public virtual async Task<object> GetQueryAsync(Expression Expression)
        {
            try
            {
                if (Expression == null)
                    return null;
                
                if (string.IsNullOrWhiteSpace(Expression.ExpressionString))
                    return null;
                    
                Expression.Type = ExpressionType.PLAIN;

                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/get/query";

                object response = await Server.DoHttpPostGenericAsync<object>(url, Expression);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return null;
        }

        public virtual async Task<object> GetQueryAsync(System.Linq.Expressions.Expression<Func<T, bool>> Expression)
        {
            try
            {
                if (Expression == null)
                    return null;
                
                var ExpressionString = await com.galnotia.sw.core.system.linq.expressions.expression.Converter.SerializeAsync<T>(Expression);

                if (string.IsNullOrWhiteSpace(ExpressionString))
                    return null;

                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/get/query";

                object response = await Server.DoHttpPostGenericAsync<object>(url, new Expression
                {
                    ExpressionString = ExpressionString,
                    Type = ExpressionType.LINQ
                });

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return null;
        }

        /// <summary>
        /// Posts the entity to /add and returns the server's boolean; false also covers any
        /// exception, so a false cannot tell a refused add from a failed request.
        /// </summary>
        public virtual async Task<bool> AddAsync(T Entity)
        {
            try
            {
                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/add";

                bool response = await Server.DoHttpPostBooleanAsync(url, Entity);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return false;
        }
        /// <summary>
        /// Sends the whole list in one request to /add/range rather than one call per entity.
        /// </summary>
        public virtual async Task<bool> AddRangeAsync(IList<T> Entitys)
        {
            try
            {
                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/add/range";

                bool response = await Server.DoHttpPostBooleanAsync(url, Entitys);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return false;
        }

        public virtual async Task<bool> RemoveAsync(Expression Expression)
        {
            try
            {
                // Returns false, not null, for a missing or blank expression, keeping the boolean
                // result of the remove routes.
                if (Expression == null)
                    return false;
                
                if (string.IsNullOrWhiteSpace(Expression.ExpressionString))
                    return false;
                    
                Expression.Type = ExpressionType.PLAIN;

                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/remove";

                bool response = await Server.DoHttpPostBooleanAsync(url, Expression);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return false;
        }
        public virtual async Task<bool> RemoveAsync(System.Linq.Expressions.Expression<Func<T, bool>> Expression)
        {
            try
            {
                if (Expression == null)
                    return false;
                
                var ExpressionString = await com.galnotia.sw.core.system.linq.expressions.expression.Converter.SerializeAsync<T>(Expression);

                if (string.IsNullOrWhiteSpace(ExpressionString))
                    return false;

                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/remove";

                // The LINQ filter is sent to the same /remove route as the plain one; only the
                // Type tag tells them apart.
                bool response = await Server.DoHttpPostBooleanAsync(url, new Expression
                {
                    ExpressionString = ExpressionString,
                    Type = ExpressionType.LINQ
                });

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return false;
        }
        public virtual async Task<bool> RemoveByIdAsync(Guid Id)
        {
            try
            {
                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/remove/{Id.ToString(Server.MediaGuidFormat)}";

                // Posts with no body; the formatted Id in the path is the only input.
                bool response = await Server.DoHttpPostBooleanAsync(url);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return false;
        }
        public virtual async Task<bool> RemoveRangeAsync(IList<T> Entitys)
        {
            try
            {
                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/remove/range";

                bool response = await Server.DoHttpPostBooleanAsync(url, Entitys);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return false;
        }
        public virtual async Task<bool> RemoveAllAsync()
        {
            try
            {
                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/remove/all";

                // The request carries no filter or body; only the route names the operation.
                bool response = await Server.DoHttpPostBooleanAsync(url);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return false;
        }

        public virtual async Task<bool> UpdateAsync(T Entity)
        {
            try
            {
                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/update";

                // Posts the entity to /update; as with AddAsync, false covers both a server
                // refusal and any exception.
                bool response = await Server.DoHttpPostBooleanAsync(url, Entity);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return false;
        }
        public virtual async Task<bool> UpdateRangeAsync(IList<T> Entitys)
        {
            try
            {
                var url = await Server.ResolveAppUrlAsync(this.AppUrl);

                url = $"{url}/update/range";

                // List counterpart of UpdateAsync, sent as one request to /update/range.
                bool response = await Server.DoHttpPostBooleanAsync(url, Entitys);

                return response;
            }

            catch (Exception e)
            {
                
            }
            
            return false;
        }
    }
}
