// The start: does the application server's part and no more. It opens the SQLite database,
// sets the request's thread/session context, creates the control with the broker, calls the
// method by name with the arguments converted to its parameter types, and prints the result.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Telos.Context;
using Telos.Server.Control;
using Telos.Server.Persistence;

namespace Producao.Host
{
	/// <summary>
	/// Command-line host that runs one control method against a SQLite file and prints what it
	/// returns.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Returns 0 on success and 1 on any exception. Reflection wraps an exception thrown by the
		/// invoked method in TargetInvocationException, so the loop unwraps to the innermost cause;
		/// stderr then shows the method's own message rather than the wrapper's.
		/// </summary>
		public static int Main(string[] args)
		{
			try
			{
				Run(args);
				return 0;
			}
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}

		private static void Run(string[] args)
		{
			List<string> positional = new List<string>();
			// empresa has no default and is required; usuario defaults to the operating-system
			// user name.
			string empresa = null, usuario = Environment.UserName;
			TelosThreadContext context = new TelosThreadContext();
			// Options may appear anywhere, and each one consumes the argument after it through
			// ++i. Every other argument is positional, in this order: database path, control name,
			// method name, then the method's arguments. An option given as the last argument makes
			// args[++i] throw, and Main reports that error.
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--empresa": empresa = args[++i]; break;
					case "--usuario": usuario = args[++i]; break;
					case "--sessao": SetCustom(context.Session.CustomValue, args[++i]); break;
					case "--thread": SetCustom(context.CustomValue, args[++i]); break;
					default: positional.Add(args[i]); break;
				}
			}
			if (positional.Count < 3 || empresa == null)
				throw new ArgumentException("uso: <banco.db> --empresa <codigo> <Controle> <Metodo> [arg ...] [--usuario id] [--sessao chave=valor] [--thread chave=valor]");

			// Controls read the "EmpresaCorrente" key from the session, so it must be set before
			// the context becomes Current.
			context.Session.CustomValue["EmpresaCorrente"] = empresa;
			context.Session.UserId = usuario;
			context.Session.UserName = usuario;
			context.Session.Application.FullOnlineRptExpPath = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar;
			TelosThreadContext.Current = context;

			// Existence is checked before the broker opens the file, so schema.sql, read from the
			// application's base directory, runs only for a database that did not exist before
			// this run.
			bool novo = !File.Exists(positional[0]);
			using (TelosPersistenceBroker pb = new TelosPersistenceBroker("Data Source=" + positional[0]))
			{
				if (novo)
					pb.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));

				// Only the assembly that holds ControlesGerais is searched. The first type whose
				// simple name matches and that derives from TelosControlSv wins, and the namespace
				// is ignored.
				Type controlType = typeof(PelsaZa.SGE.Siderurgia.Producao.ControleSv.ControlesGerais).Assembly.GetTypes()
					.FirstOrDefault(t => t.Name == positional[1] && typeof(TelosControlSv).IsAssignableFrom(t));
				if (controlType == null)
					throw new ArgumentException("Controle não encontrado: " + positional[1]);
				// The control is built through its constructor that takes the broker.
				object control = Activator.CreateInstance(controlType, pb);

				string[] values = positional.Skip(3).ToArray();
				// Overloads are narrowed to public instance methods with the requested name whose
				// count of non-out parameters equals the number of argument strings. Out
				// parameters are not counted because no value is ever supplied for them. Fits then
				// picks the first remaining overload that accepts any "Type:id" arguments.
				MethodInfo method = controlType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
					.Where(m => m.Name == positional[2] && m.GetParameters().Count(p => !p.IsOut) == values.Length)
					.FirstOrDefault(m => Fits(m, values));
				if (method == null)
					throw new ArgumentException("Método não encontrado: " + positional[2] + " com " + values.Length + " argumento(s)");

				ParameterInfo[] parameters = method.GetParameters();
				// Every parameter gets a slot, but next advances only for non-out parameters. For
				// (int a, out Hashtable h, string b) with values "5" and "x", arguments becomes
				// [5, null, "x"], and the out slot is filled by Invoke.
				object[] arguments = new object[parameters.Length];
				int next = 0;
				for (int i = 0; i < parameters.Length; i++)
					if (!parameters[i].IsOut)
						arguments[i] = Convert(values[next++], parameters[i].ParameterType, pb);

				object result = method.Invoke(control, arguments);
				if (method.ReturnType == typeof(void))
					Console.WriteLine("ok");
				else
					Print(result);
				// Only out parameters that hold a Hashtable are printed, one key=value line per
				// entry, in the Hashtable's own order.
				for (int i = 0; i < parameters.Length; i++)
					if (parameters[i].IsOut && arguments[i] is Hashtable)
						foreach (DictionaryEntry entry in (Hashtable)arguments[i])
							Console.WriteLine(Text(entry.Key) + "=" + Text(entry.Value));
			}
		}

		private static void SetCustom(Hashtable table, string pair)
		{
			int eq = pair.IndexOf('=');
			string key = pair.Substring(0, eq), value = pair.Substring(eq + 1);
			if (value == "true" || value == "false")
				table[key] = value == "true";
			else if (value.StartsWith("@"))
				table[key] = File.ReadAllText(value.Substring(1));
			else
				table[key] = value;
		}

		/// <summary>An argument "Type:id" picks the overload whose parameter has that type.</summary>
		private static bool Fits(MethodInfo method, string[] values)
		{
			// Non-out parameters line up by position with the values. A value such as "Empresa:12"
			// must match the parameter type's simple name in full, so "Lote:7" rejects a
			// LoteProducao parameter. Values without that shape accept any parameter.
			ParameterInfo[] parameters = method.GetParameters().Where(p => !p.IsOut).ToArray();
			for (int i = 0; i < values.Length; i++)
			{
				Match tipado = Regex.Match(values[i], @"^([A-Za-z]\w*):\d+$");
				if (tipado.Success && parameters[i].ParameterType.Name != tipado.Groups[1].Value)
					return false;
			}
			return true;
		}

		private static object Convert(string value, Type type, TelosPersistenceBroker pb)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			// For an entity, "null" yields null. Otherwise the id after the first ':' is loaded.
			// With no colon, IndexOf gives -1 and Substring(0) keeps the whole text, so "12" and
			// "Almoxarifado:12" both load id 12.
			if (typeof(TelosPersistentObject).IsAssignableFrom(type))
			{
				if (value == "null")
					return null;
				TelosPersistentObject obj = (TelosPersistentObject)Activator.CreateInstance(type, pb);
				obj.Load(int.Parse(value.Substring(value.IndexOf(':') + 1), inv));
				return obj;
			}
			if (type == typeof(DateTime))
				return DateTime.ParseExact(value, "yyyy-MM-dd", inv);
			// An object parameter tries int first, then a yyyy-MM-dd date, and falls back to the
			// raw string, so "007" arrives as 7.
			if (type == typeof(object))
			{
				int i;
				DateTime d;
				if (int.TryParse(value, NumberStyles.Integer, inv, out i))
					return i;
				if (DateTime.TryParseExact(value, "yyyy-MM-dd", inv, DateTimeStyles.None, out d))
					return d;
				return value;
			}
			if (type == typeof(string))
				return value;
			// Any other type goes through ChangeType with the invariant culture, so decimals use
			// '.' as separator.
			return System.Convert.ChangeType(value, type, inv);
		}

		/// <summary>
		/// null and DBNull print as empty text, dates print with seconds, and entities print only
		/// their EKey.
		/// </summary>
		private static string Text(object value)
		{
			if (value == null || value is DBNull)
				return "";
			if (value is DateTime)
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			if (value is TelosPersistentObject)
				return ((TelosPersistentObject)value).EKey;
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A DataSet prints each of its tables in turn. A table prints its name, a tab-separated
		/// header and one line per row. An entity or each member of a collection prints through
		/// Properties.
		/// </summary>
		private static void Print(object result)
		{
			if (result is DataSet)
				foreach (DataTable table in ((DataSet)result).Tables)
					Print(table);
			else if (result is DataTable)
			{
				DataTable table = (DataTable)result;
				Console.WriteLine(table.TableName);
				Console.WriteLine(string.Join("\t", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
				foreach (DataRow row in table.Rows)
					Console.WriteLine(string.Join("\t", row.ItemArray.Select(Text)));
			}
			else if (result is TelosPersistentObject)
				Console.WriteLine(Properties(result));
			else if (result is TelosPersistentCollection)
			{
				IEnumerator e = ((IEnumerable)result).GetEnumerator();
				((TelosPersistentCollection)result).MoveFirst();
				while (e.MoveNext())
					Console.WriteLine(Properties(e.Current));
			}
			else
				Console.WriteLine(Text(result));
		}

		/// <summary>An entity as its properties, Name=value, a reference as its key.</summary>
		private static string Properties(object entity)
		{
			// Indexers, collection-typed properties, AutoID and EKey are skipped. Referenced
			// entities still appear as their EKey through Text.
			return string.Join("\t", entity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.GetIndexParameters().Length == 0 && !typeof(TelosPersistentCollection).IsAssignableFrom(p.PropertyType) && p.Name != "AutoID" && p.Name != "EKey")
				.Select(p => p.Name + "=" + Text(p.GetValue(entity))));
		}
	}
}
