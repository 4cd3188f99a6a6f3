/*
 * Reads one value by key from a table in data.db under persistent data. It creates the folder and
 * a key/value table first when they are missing, so a first read returns null instead of failing.
 * Each call opens and closes its own unpooled connection.
 */
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace SQLiteExtension
{
    /// <summary>
    /// Key-value tables in the persistent data.db, created when missing.
    /// </summary>
    public class SQLite
    {
        public static readonly SQLite Instance = new SQLite();

        public string GetValue(string table, string key)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            using SqliteConnection db = new SqliteConnection("Data Source=" + Application.persistentDataPath + "/data.db;Pooling=False");
            db.Open();
            SqliteCommand command = db.CreateCommand();
            command.CommandText = "CREATE TABLE IF NOT EXISTS \"" + table + "\" (key TEXT PRIMARY KEY, value TEXT)";
            command.ExecuteNonQuery();
            command.CommandText = "SELECT value FROM \"" + table + "\" WHERE key = $key";
            command.Parameters.AddWithValue("$key", key);
            return command.ExecuteScalar() as string;
        }
    }
}
