/*
 * Test fixture that builds an in-memory database from schema.sql and points the thread's context
 * at company "1" with a test user. Its helpers create or load entities through the shared broker,
 * and disposing it disposes that broker.
 */
using System;
using System.IO;
using Telos.Context;
using Telos.Server.Persistence;

namespace Producao.Tests
{
	/// <summary>An in-memory database with the schema and a request context for company "1".</summary>
	public class Banco : IDisposable
	{
		public const string Empresa = "1";
		public readonly TelosPersistenceBroker Pb;

		public Banco()
		{
			Pb = new TelosPersistenceBroker("Data Source=:memory:");
			Pb.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
			// Replaces any context left by an earlier test before the session values below are
			// set.
			TelosThreadContext.Current = new TelosThreadContext();
			TelosThreadContext.Current.Session.CustomValue["EmpresaCorrente"] = Empresa;
			TelosThreadContext.Current.Session.UserId = "teste";
			TelosThreadContext.Current.Session.UserName = "Teste";
			TelosThreadContext.Current.Session.Application.FullOnlineRptExpPath = Path.GetTempPath();
		}

		/// <summary>Creates an entity, lets the caller set its properties, and inserts it.</summary>
		public T Novo<T>(Action<T> preencher = null) where T : TelosPersistentObject
		{
			// The entity type needs a public constructor taking the broker, or CreateInstance
			// throws.
			T obj = (T)Activator.CreateInstance(typeof(T), Pb);
			obj.CreateNew();
			if (preencher != null)
				preencher(obj);
			// Runs after the caller's setup, so the inserted row includes those values.
			obj.Update();
			return obj;
		}

		public T Ler<T>(int id) where T : TelosPersistentObject
		{
			T obj = (T)Activator.CreateInstance(typeof(T), Pb);
			obj.Load(id);
			return obj;
		}

		public void Dispose() { Pb.Dispose(); }
	}
}
