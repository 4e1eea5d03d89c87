using System;
using System.Data;
using Npgsql;

namespace track.infrastructure.data
{
    /// <summary>
    /// Runs SQL on the PostgreSQL database of one connection string. Values are passed as the
    /// parameters @p0, @p1, ... in the order given.
    /// </summary>
    public class Db
    {
        public string ConnectionString { get; }

        public Db(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public DataTable Query(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        public int Execute(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        public object Scalar(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        private NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, object[] values)
        {
            var command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }
    }
}
