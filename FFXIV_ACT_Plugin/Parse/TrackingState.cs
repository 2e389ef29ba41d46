using System;
using System.Collections.Generic;
using System.Linq;

namespace FFXIV_ACT_Plugin.Parse
{
    public class TrackingState
	{
		/// <summary>
		/// Resets only the rate counters; the potency history arrays and their indexes are left as
		/// they are.
		/// </summary>
		public void Clear()
		{
			CriticalDamageRate = 0;
			CriticalDamageRateSwings = 0;

			DirectHitRate = 0;
			DirectHitRateSwings = 0;
		}

		public double CriticalDamageRate { get; set; }

		public int CriticalDamageRateSwings { get; set; }

		public double DirectHitRate { get; set; }

		public int DirectHitRateSwings { get; set; }

		/// <summary>
		/// Array of potency multipliers applied to damage actions
		/// </summary>
		public double?[] DamagePotencyHistory { get; } = new double?[ 1000 ];

		/// <summary>
		/// Array of potency multipliers applied to heal actions
		/// </summary>
		public double?[] HealPotencyHistory { get; } = new double?[ 1000 ];

		/// <summary>
		/// Index of the next write position in DamagePotencyHistory.
		/// </summary>
		public int DamagePotencyHistoryIndex { get; set; }

		public int HealPotencyHistoryIndex { get; set; }

		public double? DamagePotency
		{
			get
			{
				// Sorting is required because Median takes the middle position of the list.
				var list = DamagePotencyHistory
					.Where( x => x is object && x > 0 )
					.Select( x => (double)x )
					.OrderBy( x => x )
					.ToList();

				return Median( list );
			}
		}

		public double? HealPotency
		{
			get
			{
				var list = HealPotencyHistory
					.Where( x => x is object && x > 0 )
					.Select( x => (double)x )
					.OrderBy( x => x )
					.ToList();

				return Median( list );
			}
		}

		/// <summary>
		/// Expects an ascending list and returns null when it is null or empty; e.g. [1.0, 1.2,
		/// 1.4, 2.0] gives (1.2 + 1.4) / 2 = 1.3.
		/// </summary>
		private static double? Median( IList<double> list )
		{
			if( list is null || !list.Any() )
				return null;

			var count = list.Count;
			var halfIndex = list.Count / 2;

			double result;

			if( count % 2 == 0 )
			{
				// New count is even, average two middle elements
				result = (list.ElementAt( halfIndex ) + list.ElementAt( halfIndex - 1 )) / 2d;
			}
			else
			{
				// New list is odd, return middle element
				result = list.ElementAt( halfIndex );
			}

			return result;
		}
	}
}
