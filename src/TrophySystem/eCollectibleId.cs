/*
 * Type-safe set of collectible kinds, each a static instance. It converts implicitly to and from
 * string, which lets requirements store the ids as text. GetId maps lane cell types that spawn
 * petals or embers to their collectible id and returns NONE for any other type.
 */
using System.Collections.Generic;

namespace TrophySystem
{
	public class eCollectibleId : TypeSafeEnum
	{
		#region Values
		public static readonly eCollectibleId NONE = new eCollectibleId();
		public static readonly eCollectibleId PETALS_TOTAL = new eCollectibleId();
		public static readonly eCollectibleId PETAL_SMALL = new eCollectibleId();
		public static readonly eCollectibleId PETAL_LARGE = new eCollectibleId();
		public static readonly eCollectibleId PETAL_SUPER = new eCollectibleId();
		public static readonly eCollectibleId EMBERS_TOTAL = new eCollectibleId();
		public static readonly eCollectibleId EMBER_SMALL = new eCollectibleId();
		public static readonly eCollectibleId EMBER_LARGE = new eCollectibleId();
		public static readonly eCollectibleId HEART = new eCollectibleId();
		public static readonly eCollectibleId POWERUP = new eCollectibleId();

		/// <summary>
		/// Lists every value except NONE. Static initializers run in textual order, so every
		/// instance already exists when this list is built.
		/// </summary>
		public static readonly List<eCollectibleId> ALL = new List<eCollectibleId>()
		{
			PETALS_TOTAL,
			PETAL_SMALL,
			PETAL_LARGE,
			PETAL_SUPER,
			EMBERS_TOTAL,
			EMBER_SMALL,
			EMBER_LARGE,
			HEART,
			POWERUP,
		};

		/// <summary>
		/// Only five cell types are mapped. The totals, HEART and POWERUP have no cell type here,
		/// so GetId never returns them.
		/// </summary>
		private static readonly Dictionary<SegmentLaneCell.eType, eCollectibleId> TYPE_CONVERSION = new Dictionary<SegmentLaneCell.eType, eCollectibleId>()
		{
			{ SegmentLaneCell.eType.PETAL_INDIVIDUAL, PETAL_SMALL },
			{ SegmentLaneCell.eType.PETAL_GROUP, PETAL_LARGE },
			{ SegmentLaneCell.eType.PETAL_SUPER, PETAL_SUPER },
			{ SegmentLaneCell.eType.EMBER, EMBER_SMALL },
			{ SegmentLaneCell.eType.EMBER_LARGE, EMBER_LARGE },
		};
		#endregion

		#region Casted Operators
		/// <summary>
		/// The lookup from text to an instance is done by the base class's CastedImplicitOperator.
		/// </summary>
		public static implicit operator eCollectibleId(string value)
		{
			return CastedImplicitOperator<eCollectibleId>(value);
		}

		public static implicit operator string(eCollectibleId typeSafeEnum)
		{
			return typeSafeEnum.Value;
		}
		#endregion

		#region Main Methods
		/// <summary>
		/// For example, PETAL_GROUP gives PETAL_LARGE, and a cell type missing from the table gives
		/// NONE instead of throwing.
		/// </summary>
		public static eCollectibleId GetId(SegmentLaneCell.eType type)
		{
			if(TYPE_CONVERSION.ContainsKey(type))
				return TYPE_CONVERSION[type];
			return NONE;
		}
		#endregion
	}
}
