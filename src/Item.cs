/*
 * Pairs a Transform with an ItemGrade; ItemDecorative only forwards both to the base constructor
 * and adds nothing.
 */
using UnityEngine;

namespace LD40
{
	public class Item
	{
		public Transform TItem;
		public ItemGrade ItemGrade;

		public Item( Transform t, ItemGrade ig )
		{
			TItem = t;
			ItemGrade = ig;
		}
	}


	public class ItemDecorative : Item
	{
		public ItemDecorative( Transform t, ItemGrade ig ) : base( t, ig ) { }
	} 
}
