// Stand-in for the Telos persistent object: one row of the table named after the entity class,
// one column per property. References hold the referenced object's key (AutoId, or the key
// column that the entity names).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telos.Server.Persistence
{
	public abstract class TelosPersistentObject
	{
		public const string AutoId_Name = "AutoId";

		protected TelosPersistenceBroker pb;
		private Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly List<string> assigned = new List<string>();
		private readonly Dictionary<string, TelosPersistentObject> references = new Dictionary<string, TelosPersistentObject>(StringComparer.OrdinalIgnoreCase);
		private bool isNew = true;
		private bool missing;

		protected TelosPersistentObject(TelosPersistenceBroker pb) { this.pb = pb; }

		/// <summary>The table: the entity class name.</summary>
		protected virtual string TableName { get { return GetType().Name; } }

		/// <summary>The column that references to this entity hold.</summary>
		protected internal virtual string KeyName { get { return AutoId_Name; } }

		internal object KeyValue { get { return TelosPersistenceBroker.ToDb(values.GetValueOrDefault(KeyName)); } }

		public int AutoId { get { return GetInt(AutoId_Name); } set { SetProperty(AutoId_Name, value); } }
		public int AutoID { get { return AutoId; } set { AutoId = value; } }

		public string EKey { get { return Convert.ToString(KeyValue, CultureInfo.InvariantCulture) ?? ""; } }

		public virtual string PsFormat()
		{
			string descricao = GetString("Descricao");
			return descricao == "" ? EKey : EKey + " - " + descricao;
		}

		// ---- properties ----

		protected void SetProperty(string name, object value)
		{
			references.Remove(name);
			if (value is TelosPersistentObject)
				references[name] = (TelosPersistentObject)value;
			values[name] = TelosPersistenceBroker.ToDb(value);
			if (!assigned.Contains(name, StringComparer.OrdinalIgnoreCase))
				assigned.Add(name);
		}

		/// <summary>A column's raw value, numbers as decimal (aggregates too).</summary>
		public object GetSProperty(string name)
		{
			object v = values.GetValueOrDefault(name);
			if (v == null) return DBNull.Value;
			if (v is long || v is double || v is int) return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
			return v;
		}

		protected string GetString(string name)
		{
			return Convert.ToString(values.GetValueOrDefault(name), CultureInfo.InvariantCulture) ?? "";
		}

		protected int GetInt(string name)
		{
			object v = values.GetValueOrDefault(name);
			return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture);
		}

		protected decimal GetDecimal(string name)
		{
			object v = values.GetValueOrDefault(name);
			return v == null ? 0m : Convert.ToDecimal(v, CultureInfo.InvariantCulture);
		}

		protected bool GetBool(string name)
		{
			object v = values.GetValueOrDefault(name);
			return v != null && Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0;
		}

		protected DateTime GetDateTime(string name)
		{
			object v = values.GetValueOrDefault(name);
			return v == null ? DateTime.MinValue : DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		/// <summary>The referenced object, loaded once and cached; null for NULL.</summary>
		protected TelosPersistentObject GetReference(string name, Type type)
		{
			TelosPersistentObject obj;
			if (references.TryGetValue(name, out obj))
				return obj;
			object key = values.GetValueOrDefault(name);
			if (key == null)
				return null;
			obj = (TelosPersistentObject)Activator.CreateInstance(type, pb);
			obj.LoadWhere(obj.KeyName, key);
			references[name] = obj;
			return obj;
		}

		/// <summary>The children whose reference column points at this object.</summary>
		protected T GetChildren<T>(string referenceName) where T : TelosPersistentCollection
		{
			T children = (T)Activator.CreateInstance(typeof(T), pb);
			children.TelosFilterBy(referenceName, "=", this);
			children.LoadSet();
			return children;
		}

		// ---- loading ----

		internal void Fill(Dictionary<string, object> row)
		{
			missing = false;
			values = row;
			references.Clear();
			assigned.Clear();
			isNew = false;
		}

		private bool LoadWhere(string column, object value)
		{
			List<object> parameters = new List<object> { TelosPersistenceBroker.ToDb(value) };
			if (LoadQuery("\"" + column + "\" = @p0", parameters))
				return true;
			Clear();
			missing = true;
			return false;
		}

		private bool LoadQuery(string where, List<object> parameters)
		{
			List<Dictionary<string, object>> rows = pb.Query("SELECT * FROM \"" + TableName + "\" WHERE " + where + " LIMIT 1", parameters);
			if (rows.Count == 0)
				return false;
			Fill(rows[0]);
			return true;
		}

		/// <summary>Loads by the properties assigned since the object was created or cleared.</summary>
		private bool LoadByAssigned()
		{
			if (assigned.Count == 0)
				return !isNew;
			List<object> parameters = new List<object>();
			List<string> conditions = new List<string>();
			foreach (string name in assigned)
			{
				object v = values[name];
				if (v == null)
					conditions.Add("\"" + name + "\" IS NULL");
				else
				{
					conditions.Add("\"" + name + "\" = @p" + parameters.Count);
					parameters.Add(v);
				}
			}
			// Nothing found: the assigned values stay, so that CreateNew can insert them.
			missing = !LoadQuery(string.Join(" AND ", conditions), parameters);
			return !missing;
		}

		public void Load(int autoId) { LoadWhere(AutoId_Name, autoId); }
		public bool Exists(int autoId) { return LoadWhere(AutoId_Name, autoId); }
		public void Load() { LoadByAssigned(); }
		public bool Exists() { return LoadByAssigned(); }
		public void LoadByEKey(string key) { LoadWhere(KeyName, key); }

		// ---- writing ----

		public void CreateNew()
		{
			isNew = true;
			missing = false;
			values.Remove(AutoId_Name);
		}

		public void Edit() {}

		public void Update() { Update(false); }

		/// <summary>Inserts a new object or updates a loaded one; a load that found no row can't be updated.</summary>
		public void Update(bool flag)
		{
			if (missing)
				throw new InvalidOperationException(TableName + " não encontrado(a): nada foi gravado");
			values["TelosUpDt"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			List<string> names = values.Keys.Where(k => !k.Equals(AutoId_Name, StringComparison.OrdinalIgnoreCase)
				&& pb.Columns(TableName).Contains(k)).ToList();
			List<object> parameters = names.Select(n => values[n]).ToList();
			if (isNew)
			{
				string sql = "INSERT INTO \"" + TableName + "\" (" + string.Join(", ", names.Select(n => "\"" + n + "\""))
					+ ") VALUES (" + string.Join(", ", names.Select((n, i) => "@p" + i)) + ")";
				using (var cmd = pb.Command(sql, parameters))
					cmd.ExecuteNonQuery();
				values[AutoId_Name] = pb.LastInsertId();
				isNew = false;
			}
			else
			{
				parameters.Add(values[AutoId_Name]);
				string sql = "UPDATE \"" + TableName + "\" SET " + string.Join(", ", names.Select((n, i) => "\"" + n + "\" = @p" + i))
					+ " WHERE AutoId = @p" + names.Count;
				using (var cmd = pb.Command(sql, parameters))
					cmd.ExecuteNonQuery();
			}
			assigned.Clear();
		}

		public void Delete()
		{
			using (var cmd = pb.Command("DELETE FROM \"" + TableName + "\" WHERE AutoId = @p0", new List<object> { values.GetValueOrDefault(AutoId_Name) }))
				cmd.ExecuteNonQuery();
			isNew = true;
		}

		public void Clear()
		{
			values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			references.Clear();
			assigned.Clear();
			isNew = true;
			missing = false;
		}
	}
}
