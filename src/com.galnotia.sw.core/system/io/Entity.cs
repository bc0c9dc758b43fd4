/*
 * Saves and loads one object per type as indented JSON under a named folder in the application's
 * base directory. Read and WriteAsync reach the same file when given the same Name and T.
 */
using Newtonsoft.Json;

using System;
using System.IO;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system.io
{
    /// <summary>
    /// Entity as json file '{Name}/{typeof(T).Name}.json' in the assembly resources location
    /// </summary>
    public static class Entity
    {
        public static T Read<T>(String Name)
        {
            String FilePath = GetFilePath<T>(Name);

            // A missing file returns default(T), null for classes, instead of throwing.
            if (!File.Exists(FilePath))
                return default(T);

            return JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath));
        }

        public static async Task<T> ReadAsync<T>(String Name)
        {
            return await Task.Run(() => Read<T>(Name));
        }

        public static async Task<Boolean> WriteAsync<T>(T Value, String Name)
        {
            try
            {
                String FilePath = GetFilePath<T>(Name);

                // The Name folder is created first because File.CreateText does not create
                // directories.
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));

                // File.CreateText replaces any existing file, so each write stores the whole value
                // anew.
                using (StreamWriter StreamWriter = File.CreateText(FilePath))
                    await StreamWriter.WriteAsync(JsonConvert.SerializeObject(Value, Formatting.Indented));

                return true;
            }
            catch (Exception)
            {
                // Any failure, such as an unwritable path, becomes false rather than an exception.
                return false;
            }
            finally { }
        }

        private static String GetFilePath<T>(String Name)
        {
            // Example: Name "cache" with T CacheGlobal gives BaseDirectory/cache/CacheGlobal.json;
            // only the simple type name is used.
            return Path.Combine(AppContext.BaseDirectory, Name, typeof(T).Name + ".json");
        }
    }
}
