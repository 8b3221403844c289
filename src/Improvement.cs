/*
 * Holds one purchasable bonus (its kind, price and amount) with flags for whether it is shown and
 * bought.
 */
using UnityEngine;

namespace LD40
{
	public class Improvement
	{
		public Transform TImprovement;

		public int cost;
		public BonusType bonusType;
		public int bonusValue;

		public bool IsDisplayed;
		public bool HasBeenBought;


		/// <summary>
		/// Sets only the three values; TImprovement stays null and both flags start false.
		/// </summary>
		public Improvement( BonusType bonusType, int cost, int bonusValue )
		{
			this.bonusType = bonusType;
			this.cost = cost;
			this.bonusValue = bonusValue;
		}
	}
}
