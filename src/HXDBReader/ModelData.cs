/*
 * Reads the HX invoice database, an SQLite file whose table is described in skfpdb.sql beside
 * this file.
 */
using Mono.Data.Sqlite;

namespace peldavik.windows.dzfp.HXDBReader
{
    public static class ModelData
    {
        /// <summary>
        /// The date-time text of the earliest invoice not yet uploaded, or "" when there is none.
        /// </summary>
        public static string GetOfflineTime(string dbFile)
        {
            using (var connection = new SqliteConnection("Data Source=" + dbFile + ";Read Only=True"))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "SELECT MIN(KPRQ) FROM FP WHERE BSZT = @bszt";
                command.Parameters.AddWithValue("@bszt", 0);
                return command.ExecuteScalar() as string ?? "";
            }
        }
    }
}
