// Stand-in for the maker's Oracle data library (cz.belletix.db): runs the frame's SQL on MariaDB in
// sql_mode=ORACLE through MySqlConnector, rewriting only what that mode lacks (see SqlRewriter).
using System;
using System.Data;
using MySqlConnector;

namespace cz.belletix.db
{
	public class DBLib : IDisposable
	{
		private readonly string connectionString;
		private MySqlConnection connection;
		private MySqlTransaction transaction;

		public DBLib(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>The connection, opened in Oracle mode on first use.</summary>
		private MySqlConnection Connection
		{
			get
			{
				if (connection == null)
				{
					connection = new MySqlConnection(connectionString);
					connection.Open();
					new MySqlCommand("SET SESSION sql_mode = 'ORACLE'", connection).ExecuteNonQuery();
				}
				return connection;
			}
		}

		private MySqlCommand Command(string sql, ParameterCollection pars)
		{
			MySqlCommand cmd = new MySqlCommand(SqlRewriter.Rewrite(sql), Connection, transaction);
			if (pars != null)
				cmd.Parameters.AddRange(pars.ToArray());
			return cmd;
		}

		public DataTable GetDataTable(string sql, ParameterCollection pars)
		{
			DataTable dt = new DataTable();
			FillDataTable(dt, sql, pars);
			return dt;
		}

		public void FillDataTable(DataTable dt, string sql, ParameterCollection pars)
		{
			using (MySqlDataAdapter adapter = new MySqlDataAdapter(Command(sql, pars)))
				adapter.Fill(dt);
		}

		private object Scalar(string sql, ParameterCollection pars)
		{
			object value = Command(sql, pars).ExecuteScalar();
			return value == DBNull.Value ? null : value;
		}

		public long GetLongResult(string sql, ParameterCollection pars)
		{
			object value = Scalar(sql, pars);
			return value == null ? 0 : Convert.ToInt64(value);
		}

		public string GetResult(string sql, ParameterCollection pars)
		{
			return Convert.ToString(Scalar(sql, pars)) ?? string.Empty;
		}

		public int ExecuteNonQuery(string sql, ParameterCollection pars)
		{
			return Command(sql, pars).ExecuteNonQuery();
		}

		/// <summary>True when this call started the transaction, false when one was already running.</summary>
		public bool BeginTransaction()
		{
			if (transaction != null)
				return false;
			transaction = Connection.BeginTransaction();
			return true;
		}

		public void CommitTransaction()
		{
			transaction.Commit();
			transaction = null;
		}

		public void Dispose()
		{
			if (transaction != null)
				transaction.Rollback();
			transaction = null;
			if (connection != null)
				connection.Dispose();
			connection = null;
		}
	}
}
