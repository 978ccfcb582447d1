// A small stand-in for Akavache written for this project: it stores objects as JSON in SQLite.
// Only the members that RENSARIX's portable code calls are provided.

using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace Akavache.Sqlite3
{
    /// <summary>
    /// IBlobCache kept in one SQLite table (key, type name, JSON) in the file given to the constructor.
    /// One connection is shared and guarded by a lock, so calls from several threads are serialised.
    /// Writes happen eagerly, when the method is called; the returned observable is already completed.
    /// </summary>
    public class SQLitePersistentBlobCache : IBlobCache
    {
        private const string CreateTableSql =
            "CREATE TABLE IF NOT EXISTS CacheEntry (" +
            "Key TEXT NOT NULL PRIMARY KEY, " +
            "TypeName TEXT NOT NULL, " +
            "Json TEXT NOT NULL)";

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            // DateTime values come back with the Kind they were stored with.
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            // Strings stay strings; DateTime targets are still parsed from their ISO text.
            DateParseHandling = DateParseHandling.None,
        });

        private readonly object gate = new object();
        private readonly SqliteConnection connection;

        public SQLitePersistentBlobCache(string databaseFile)
        {
            if (string.IsNullOrEmpty(databaseFile))
                throw new ArgumentNullException(nameof(databaseFile));

            var fullPath = Path.GetFullPath(databaseFile);
            var folder = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            var connectionString = new SqliteConnectionStringBuilder
            {
                DataSource = fullPath,
                Mode = SqliteOpenMode.ReadWriteCreate,
            }.ToString();

            connection = new SqliteConnection(connectionString);
            connection.Open();

            using (var command = connection.CreateCommand())
            {
                command.CommandText = CreateTableSql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// absoluteExpiration is never used here, so an entry stays readable until it is replaced
        /// or removed. In Akavache, an entry inserted with an expiration is no longer returned once
        /// that time has passed.
        /// </summary>
        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            try
            {
                if (key == null)
                    throw new ArgumentNullException(nameof(key));

                var json = Serialize(value);
                lock (gate)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText =
                            "INSERT INTO CacheEntry (Key, TypeName, Json) VALUES ($key, $type, $json) " +
                            "ON CONFLICT(Key) DO UPDATE SET TypeName = excluded.TypeName, Json = excluded.Json";
                        command.Parameters.AddWithValue("$key", key);
                        command.Parameters.AddWithValue("$type", TypeNameOf<T>());
                        command.Parameters.AddWithValue("$json", json);
                        command.ExecuteNonQuery();
                    }
                }
                return Observable.Return(Unit.Default);
            }
            catch (Exception ex)
            {
                return Observable.Throw<Unit>(ex);
            }
        }

        public IObservable<T> GetObject<T>(string key)
        {
            try
            {
                if (key == null)
                    throw new ArgumentNullException(nameof(key));

                string json = null;
                lock (gate)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT Json FROM CacheEntry WHERE Key = $key";
                        command.Parameters.AddWithValue("$key", key);
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                                json = reader.GetString(0);
                        }
                    }
                }

                if (json == null)
                    throw new KeyNotFoundException("The key '" + key + "' is not in the cache.");

                return Observable.Return(Deserialize<T>(json));
            }
            catch (Exception ex)
            {
                return Observable.Throw<T>(ex);
            }
        }

        public IObservable<IDictionary<string, T>> GetObjects<T>(IEnumerable<string> keys)
        {
            try
            {
                if (keys == null)
                    throw new ArgumentNullException(nameof(keys));

                var found = new Dictionary<string, string>();
                lock (gate)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT Json FROM CacheEntry WHERE Key = $key";
                        var keyParameter = command.Parameters.Add("$key", SqliteType.Text);
                        foreach (var key in keys)
                        {
                            if (key == null || found.ContainsKey(key))
                                continue;
                            keyParameter.Value = key;
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader.Read())
                                    found[key] = reader.GetString(0);
                            }
                        }
                    }
                }

                IDictionary<string, T> result = new Dictionary<string, T>();
                foreach (var pair in found)
                    result[pair.Key] = Deserialize<T>(pair.Value);

                return Observable.Return(result);
            }
            catch (Exception ex)
            {
                return Observable.Throw<IDictionary<string, T>>(ex);
            }
        }

        public IObservable<IEnumerable<T>> GetAllObjects<T>()
        {
            try
            {
                var rows = new List<string>();
                lock (gate)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT Json FROM CacheEntry WHERE TypeName = $type ORDER BY rowid";
                        command.Parameters.AddWithValue("$type", TypeNameOf<T>());
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                                rows.Add(reader.GetString(0));
                        }
                    }
                }

                var result = new List<T>(rows.Count);
                foreach (var json in rows)
                    result.Add(Deserialize<T>(json));

                return Observable.Return<IEnumerable<T>>(result);
            }
            catch (Exception ex)
            {
                return Observable.Throw<IEnumerable<T>>(ex);
            }
        }

        public IObservable<Unit> InvalidateObject<T>(string key)
        {
            try
            {
                if (key == null)
                    throw new ArgumentNullException(nameof(key));

                lock (gate)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "DELETE FROM CacheEntry WHERE Key = $key";
                        command.Parameters.AddWithValue("$key", key);
                        command.ExecuteNonQuery();
                    }
                }
                return Observable.Return(Unit.Default);
            }
            catch (Exception ex)
            {
                return Observable.Throw<Unit>(ex);
            }
        }

        public IObservable<Unit> InvalidateAllObjects<T>()
        {
            try
            {
                lock (gate)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "DELETE FROM CacheEntry WHERE TypeName = $type";
                        command.Parameters.AddWithValue("$type", TypeNameOf<T>());
                        command.ExecuteNonQuery();
                    }
                }
                return Observable.Return(Unit.Default);
            }
            catch (Exception ex)
            {
                return Observable.Throw<Unit>(ex);
            }
        }

        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            try
            {
                var keys = new List<string>();
                lock (gate)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT Key FROM CacheEntry ORDER BY rowid";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                                keys.Add(reader.GetString(0));
                        }
                    }
                }
                return Observable.Return<IEnumerable<string>>(keys);
            }
            catch (Exception ex)
            {
                return Observable.Throw<IEnumerable<string>>(ex);
            }
        }

        // Type tag without assembly versions, e.g. "System.Collections.Generic.List`1[RENSARIX.Common.Models.Quiz]",
        // so entries stay readable after the app's assemblies are rebuilt.
        private static string TypeNameOf<T>()
        {
            return typeof(T).ToString();
        }

        private static string Serialize<T>(T value)
        {
            using (var writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            {
                Serializer.Serialize(writer, value, typeof(T));
                return writer.ToString();
            }
        }

        private static T Deserialize<T>(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                return Serializer.Deserialize<T>(reader);
            }
        }
    }
}
