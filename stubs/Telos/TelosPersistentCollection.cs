// Stand-in for the Telos persistent collection: a query on an entity's table, built from the
// filters, sorts and selects that the code adds, run as parameterised SQLite SQL, and its loaded
// rows with a cursor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telos.Collections;
using Telos.Server.Persistence.Sql;

namespace Telos.Server.Persistence
{
	public class TelosPersistentCollection : IEnumerable
	{
		private class Filter
		{
			public string Connector = "and", Field, Operator = "=", OtherField;
			public int Open, Close, Seq;
			public object Value;
			public bool Join;
		}

		private class Sort { public string Field; public bool Descending; public int Position, Seq; }

		private class Query
		{
			public List<object> Parameters = new List<object>();
			public List<string> Joins = new List<string>();
			public List<string> Selects = new List<string>();
			public Dictionary<Filter, List<string>> JoinOrder = new Dictionary<Filter, List<string>>();
			public int Aliases;
		}

		protected TelosPersistenceBroker pb;
		private readonly Type entityType;
		private readonly List<Filter> filters = new List<Filter>();
		private readonly List<Sort> sorts = new List<Sort>();
		private readonly List<string> selects = new List<string>();
		private string groupBy;
		private int seq;
		private List<TelosPersistentObject> rows = new List<TelosPersistentObject>();
		private int cursor;

		protected TelosPersistentCollection(TelosPersistenceBroker pb, Type entityType)
		{
			this.pb = pb;
			this.entityType = entityType;
		}

		private string Table { get { return entityType.Name; } }

		private string Key { get { return ((TelosPersistentObject)Activator.CreateInstance(entityType, pb)).KeyName; } }

		// ---- filters ----

		public void TelosFilterBy(string field, object value) { TelosFilterBy(field, "=", value); }

		public void TelosFilterBy(string field, string op, object value)
		{
			filters.Add(new Filter { Field = field, Operator = op, Value = value, Seq = seq++ });
		}

		public void TelosFilterBy(short connector, string connectorText, short open, string field, string op, object value, short close)
		{
			filters.Add(new Filter { Connector = connectorText, Open = open, Field = field, Operator = op, Value = value, Close = close, Seq = seq++ });
		}

		/// <summary>An inner join with the other collection's query on field = otherField.</summary>
		public void TelosFilterBy(short connector, string connectorText, short open, string field, string op,
			Sql.Sql.TELOS_JOIN_TYPE join, TelosPersistentCollection other, string otherField, short close)
		{
			filters.Add(new Filter { Connector = connectorText, Open = open, Field = field, Operator = op, Value = other, OtherField = otherField, Join = true, Close = close, Seq = seq++ });
		}

		public void FilterByAutoId(object value) { TelosFilterBy(TelosPersistentObject.AutoId_Name, "=", value); }
		public void FilterByAutoId(string op, object value) { TelosFilterBy(TelosPersistentObject.AutoId_Name, op, value); }
		public void FilterByAutoId(short connector, string connectorText, short open, string op, object value, short close)
		{
			TelosFilterBy(connector, connectorText, open, TelosPersistentObject.AutoId_Name, op, value, close);
		}

		// ---- sorts, selects, groups ----

		public void TelosSortBy(string field, bool descending) { TelosSortBy(field, descending, 0); }

		public void TelosSortBy(string field, bool descending, int position)
		{
			sorts.Add(new Sort { Field = field, Descending = descending, Position = position, Seq = seq++ });
		}

		public void SortByAutoId() { TelosSortBy(TelosPersistentObject.AutoId_Name, false); }
		public void SortByAutoId(bool descending) { TelosSortBy(TelosPersistentObject.AutoId_Name, descending); }
		public void SortByAutoId(bool descending, int position) { TelosSortBy(TelosPersistentObject.AutoId_Name, descending, position); }

		public void TelosSelect(string field) { selects.Add(field); }

		public void TelosSelect(string field, TELOS_AGGREGATE_TYPE aggregate, bool flag, string alias)
		{
			selects.Add(aggregate + "(" + field + ") AS \"" + alias + "\"");
		}

		public void TelosGroupBy(string fields) { groupBy = fields; }

		// ---- SQL ----

		private string Column(string alias, string field)
		{
			if (pb.Columns(Table).Contains(field))
				return alias + ".\"" + field + "\"";
			return "\"" + field + "\"";
		}

		/// <summary>Adds this collection's table to the query; returns its alias and WHERE text.</summary>
		private string Build(Query q, out string alias)
		{
			alias = "t" + q.Aliases++;
			string where = "";
			foreach (Filter f in filters)
			{
				string cond = Condition(q, alias, f);
				string connector = string.IsNullOrEmpty(f.Connector) ? "AND" : f.Connector.ToUpperInvariant();
				where += (where == "" ? "" : " " + connector + " ")
					+ new string('(', f.Open) + cond + new string(')', f.Close);
			}
			return where;
		}

		private string Condition(Query q, string alias, Filter f)
		{
			string column = Column(alias, f.Field);
			string op = f.Operator.Trim();
			object value = f.Value;
			TelosPersistentCollection other = value as TelosPersistentCollection;
			// A collection with selected columns, or with a sort (whose order the outer query then
			// follows at the place of the filter), is joined (on its key, or on the field that an
			// explicit join names); any other, an explicit join too, is read through IN, so that
			// no outer row comes twice.
			if (other != null && (other.selects.Count > 0 || (other.HasOrder && (op == "=" || f.Join))))
			{
				string otherAlias;
				int at = q.Joins.Count;
				string otherWhere = other.Build(q, out otherAlias);
				string otherField = f.OtherField ?? other.Key;
				q.Joins.Insert(at, "INNER JOIN \"" + other.Table + "\" " + otherAlias + " ON " + column + " " + op + " " + otherAlias + ".\"" + otherField + "\"");
				foreach (string s in other.selects)
					q.Selects.Add(other.SelectText(otherAlias, s));
				q.JoinOrder[f] = other.OrderTerms(q, otherAlias);
				return otherWhere == "" ? "1 = 1" : "(" + otherWhere + ")";
			}
			if (other != null)
			{
				Query inner = new Query { Parameters = q.Parameters, Aliases = q.Aliases };
				string innerAlias;
				string innerWhere = other.Build(inner, out innerAlias);
				q.Aliases = inner.Aliases;
				return column + (op == "<>" || op == "!=" ? " NOT IN " : " IN ") + "(SELECT " + innerAlias + ".\"" + (f.OtherField ?? other.Key) + "\" FROM \""
					+ other.Table + "\" " + innerAlias + " " + string.Join(" ", inner.Joins)
					+ (innerWhere == "" ? "" : " WHERE " + innerWhere) + ")";
			}
			if (value == null || value is DBNull)
				return column + (op == "=" ? " IS NULL" : " IS NOT NULL");
			if (value is ICollection && !(value is string))
			{
				List<string> names = new List<string>();
				foreach (object item in (ICollection)value)
					names.Add(Parameter(q, item));
				return column + (op == "<>" || op == "!=" ? " NOT IN (" : " IN (") + string.Join(", ", names) + ")";
			}
			if (value is string && ((string)value).Contains("%") && op == "=")
				op = "LIKE";
			return column + " " + op + " " + Parameter(q, value);
		}

		private static string Parameter(Query q, object value)
		{
			q.Parameters.Add(TelosPersistenceBroker.ToDb(value));
			return "@p" + (q.Parameters.Count - 1);
		}

		private bool HasOrder
		{
			get { return sorts.Count > 0 || filters.Any(f => f.Value is TelosPersistentCollection && ((TelosPersistentCollection)f.Value).HasOrder); }
		}

		/// <summary>
		/// ORDER BY terms: by position where given, else in call order, a joined collection's
		/// order standing at the place of its filter.
		/// </summary>
		private List<string> OrderTerms(Query q, string alias)
		{
			var terms = sorts.Select(s => new { Key = s.Position > 0 ? s.Position : 1000 + s.Seq,
				Terms = new List<string> { Column(alias, s.Field) + (s.Descending ? " DESC" : "") } }).ToList();
			terms.AddRange(filters.Where(f => q.JoinOrder.ContainsKey(f)).Select(f => new { Key = 1000 + f.Seq, Terms = q.JoinOrder[f] }));
			return terms.OrderBy(t => t.Key).SelectMany(t => t.Terms).ToList();
		}

		private string SelectText(string alias, string select)
		{
			int open = select.IndexOf('(');
			if (open < 0)
				return alias + ".\"" + select + "\" AS \"" + select + "\"";
			int close = select.IndexOf(')');
			string field = select.Substring(open + 1, close - open - 1);
			return select.Substring(0, open + 1) + alias + ".\"" + field + "\"" + select.Substring(close);
		}

		private string BuildSql(Query q, int max)
		{
			string alias;
			string where = Build(q, out alias);
			List<string> list = new List<string>();
			if (selects.Count == 0)
				list.Add(alias + ".*");
			else
				list.AddRange(selects.Select(s => SelectText(alias, s)));
			list.AddRange(q.Selects);
			// Selected columns with no aggregate or grouping list each combination once.
			bool distinct = selects.Count > 0 && groupBy == null && selects.All(s => s.IndexOf('(') < 0);
			string sql = "SELECT " + (distinct ? "DISTINCT " : "") + string.Join(", ", list) + " FROM \"" + Table + "\" " + alias + " " + string.Join(" ", q.Joins);
			if (where != "")
				sql += " WHERE " + where;
			if (groupBy != null)
				sql += " GROUP BY " + string.Join(", ", groupBy.Split(',').Select(g => Column(alias, g.Trim())));
			List<string> order = OrderTerms(q, alias);
			if (order.Count > 0)
				sql += " ORDER BY " + string.Join(", ", order);
			if (max > 0)
				sql += " LIMIT " + max;
			return sql;
		}

		// ---- loading and the cursor ----

		public void LoadSet() { LoadSet(false, 0); }
		public void LoadSet(bool flag) { LoadSet(flag, 0); }

		/// <summary>Runs the query; max &gt; 0 limits the rows.</summary>
		public void LoadSet(bool flag, int max)
		{
			Query q = new Query();
			string sql = BuildSql(q, max);
			rows = new List<TelosPersistentObject>();
			foreach (Dictionary<string, object> row in pb.Query(sql, q.Parameters))
			{
				TelosPersistentObject obj = (TelosPersistentObject)Activator.CreateInstance(entityType, pb);
				obj.Fill(row);
				rows.Add(obj);
			}
			cursor = 0;
		}

		public void Clear()
		{
			filters.Clear();
			sorts.Clear();
			selects.Clear();
			groupBy = null;
			rows = new List<TelosPersistentObject>();
			cursor = 0;
		}

		public bool HasObjects { get { return rows.Count > 0; } }
		public int ObjectsCount { get { return rows.Count; } }
		public bool IsAfterLast { get { return cursor >= rows.Count; } }
		public void MoveFirst() { cursor = 0; }
		public void MoveNext() { if (cursor < rows.Count) cursor++; }

		protected TelosPersistentObject Current { get { return cursor < rows.Count ? rows[cursor] : null; } }
		protected TelosPersistentObject Item(int index) { return rows[index]; }

		/// <summary>Enumerates from the cursor on, moving it.</summary>
		public class TelosEnumerator : IEnumerator, IDisposable
		{
			private readonly TelosPersistentCollection collection;
			private bool started;

			public TelosEnumerator(TelosPersistentCollection collection) { this.collection = collection; }

			public bool MoveNext()
			{
				if (started)
					collection.MoveNext();
				started = true;
				return !collection.IsAfterLast;
			}

			object IEnumerator.Current { get { return collection.Current; } }
			protected TelosPersistentObject CurrentObject { get { return collection.Current; } }
			public void Reset() { collection.MoveFirst(); started = false; }
			public void Dispose() {}
		}

		IEnumerator IEnumerable.GetEnumerator() { return new TelosEnumerator(this); }
	}

	public class TelosPersistentCollection<T> : TelosPersistentCollection where T : TelosPersistentObject
	{
		public TelosPersistentCollection(TelosPersistenceBroker pb) : base(pb, typeof(T)) {}

		public T CurrentObject { get { return (T)Current; } }
		public T this[int index] { get { return (T)Item(index); } }

		public class Enumerator : TelosEnumerator
		{
			public Enumerator(TelosPersistentCollection<T> collection) : base(collection) {}
			public T Current { get { return (T)CurrentObject; } }
		}

		public Enumerator GetEnumerator() { return new Enumerator(this); }
	}
}
