// Stand-in for the Telos query enums and list type.
using System.Collections;

namespace Telos.Server.Persistence.Sql
{
	public class Sql
	{
		public enum TELOS_JOIN_TYPE { INNER_JOIN }
	}

	public enum TELOS_AGGREGATE_TYPE { AVG, MAX, MIN, SUM, COUNT }
}

namespace Telos.Collections
{
	/// <summary>A list; as a filter value it means IN (list).</summary>
	public class TelosArrayList : ArrayList
	{
		public TelosArrayList() {}
		public TelosArrayList(int capacity) : base(capacity) {}
	}
}
