using System;
using System.Configuration;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.IO;

namespace TelsaDex.DAL_SQLite
{
    /// <summary>
    /// Creates the database of the connection string TelsaDexDBEntities from the script
    /// TelsaDex.sql beside the program, when its file is missing (the SQLite provider of EF6 does
    /// not create databases).
    /// </summary>
    public static class DatabaseCreator
    {
        public const string ScriptFileName = "TelsaDex.sql";

        private const string DataDirectoryMacro = "|DataDirectory|";

        public static void CreateIfMissing()
        {
            string entityConnectionString = ConfigurationManager.ConnectionStrings["TelsaDexDBEntities"].ConnectionString;
            string connectionString = new EntityConnectionStringBuilder(entityConnectionString).ProviderConnectionString;
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string file = DatabaseFile((string)builder["data source"]);
            if (File.Exists(file))
            {
                return;
            }

            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ScriptFileName));
            try
            {
                // Opening a connection to a missing file creates it.
                using (DbConnection connection = DbProviderFactories.GetFactory("System.Data.SQLite").CreateConnection())
                {
                    connection.ConnectionString = connectionString;
                    connection.Open();
                    using (DbTransaction transaction = connection.BeginTransaction())
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = script;
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
            }
            catch
            {
                // A half-made database would not be made again on the next start.
                File.Delete(file);
                throw;
            }
        }

        /// <summary>
        /// The file the SQLite provider opens: |DataDirectory| stands for the AppDomain's
        /// DataDirectory, or the program's folder when that is not set.
        /// </summary>
        private static string DatabaseFile(string dataSource)
        {
            if (dataSource.StartsWith(DataDirectoryMacro, StringComparison.OrdinalIgnoreCase))
            {
                string directory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
                if (string.IsNullOrEmpty(directory))
                {
                    directory = AppDomain.CurrentDomain.BaseDirectory;
                }
                dataSource = Path.Combine(directory, dataSource.Substring(DataDirectoryMacro.Length).TrimStart('/', '\\'));
            }
            return Path.GetFullPath(dataSource);
        }
    }
}
