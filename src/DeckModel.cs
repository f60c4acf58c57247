/*
 * Deck response whose units are picked out by each unit's order value: orders 0 to 3 form the
 * hand, and order 0 is the leader.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DeckModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public List<global::UnitModel.Param> units = new List<global::UnitModel.Param>();

		public List<global::UnitModel.Param> HandUnits
		{
			get
			{
				// Keeps orders 0 to 3 and sorts by order. For example, orders 2, -1, 0, 5, 1 give
				// the units with 0, 1 and 2. A new list is built on every get.
				IOrderedEnumerable<global::UnitModel.Param> source = from p in this.units
				where p.order >= 0 && p.order < 4
				orderby p.order
				select p;
				return source.ToList<global::UnitModel.Param>();
			}
		}

		public global::UnitModel.Param HandLeaderUnit
		{
			get
			{
				IEnumerable<global::UnitModel.Param> source = from p in this.units
				where p.order == 0
				select p;
				// Gives null when no unit has order 0; if several do, the first one in units wins.
				return source.FirstOrDefault<global::UnitModel.Param>();
			}
		}
	}

	/// <summary>
	/// Not initialized here, so it is null until a response assigns it.
	/// </summary>
	public global::DeckModel.Param result;
}
