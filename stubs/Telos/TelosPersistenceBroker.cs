// Stand-in for the Telos persistence broker: the product's SQL Server database is replaced by a
// SQLite connection. Writes outside a transaction are committed at once; Commit keeps the broker
// transactional, so a later RollBack undoes only what followed the last commit.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Telos.Server.Persistence
{
	public class TelosPersistenceBroker : IDisposable
	{
		private readonly SqliteConnection connection;
		private SqliteTransaction transaction;
		private readonly Dictionary<string, HashSet<string>> columns = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

		public TelosPersistenceBroker(string connectionString)
		{
			connection = new SqliteConnection(connectionString);
			connection.Open();
			Transaction = new TelosTransaction(this);
		}

		public TelosTransaction Transaction { get; private set; }

		public void BeginTransaction()
		{
			if (transaction == null)
				transaction = connection.BeginTransaction();
		}

		internal void Commit()
		{
			if (transaction == null) return;
			transaction.Commit();
			transaction = connection.BeginTransaction();
		}

		internal void RollBack()
		{
			if (transaction == null) return;
			transaction.Rollback();
			transaction = null;
		}

		public void CloseTransaction()
		{
			if (transaction == null) return;
			transaction.Commit();
			transaction = null;
		}

		public void Dispose()
		{
			CloseTransaction();
			connection.Dispose();
		}

		/// <summary>Runs a script (e.g. schema.sql).</summary>
		public void Execute(string sql, params object[] parameters)
		{
			using (SqliteCommand cmd = Command(sql, parameters))
				cmd.ExecuteNonQuery();
		}

		internal SqliteCommand Command(string sql, IList<object> parameters)
		{
			SqliteCommand cmd = connection.CreateCommand();
			cmd.Transaction = transaction;
			cmd.CommandText = sql;
			for (int i = 0; i < parameters.Count; i++)
				cmd.Parameters.AddWithValue("@p" + i, parameters[i] ?? DBNull.Value);
			return cmd;
		}

		internal List<Dictionary<string, object>> Query(string sql, IList<object> parameters)
		{
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			using (SqliteCommand cmd = Command(sql, parameters))
			using (SqliteDataReader reader = cmd.ExecuteReader())
			{
				while (reader.Read())
				{
					Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < reader.FieldCount; i++)
						row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
					rows.Add(row);
				}
			}
			return rows;
		}

		internal long LastInsertId()
		{
			using (SqliteCommand cmd = Command("SELECT last_insert_rowid()", new object[0]))
				return (long)cmd.ExecuteScalar();
		}

		/// <summary>The columns of a table, read once.</summary>
		internal HashSet<string> Columns(string table)
		{
			HashSet<string> set;
			if (!columns.TryGetValue(table, out set))
			{
				set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (Dictionary<string, object> row in Query("SELECT name FROM pragma_table_info(@p0)", new object[] { table }))
					set.Add((string)row["name"]);
				columns[table] = set;
			}
			return set;
		}

		/// <summary>A value as it is stored: keys for objects, text for dates, 1/0 for bools.</summary>
		internal static object ToDb(object value)
		{
			if (value == null || value is DBNull) return null;
			if (value is TelosPersistentObject) return ((TelosPersistentObject)value).KeyValue;
			if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
			if (value is bool) return (bool)value ? 1L : 0L;
			if (value is decimal) return (double)(decimal)value;
			if (value is Enum) return Convert.ToInt64(value);
			return value;
		}
	}

	public class TelosTransaction
	{
		private readonly TelosPersistenceBroker pb;
		internal TelosTransaction(TelosPersistenceBroker pb) { this.pb = pb; }
		public void Commit() { pb.Commit(); }
		public void RollBack() { pb.RollBack(); }
	}
}
