/*
 * Item subclass whose constructor ignores the message and only calls the base constructor.
 */
using UnityEngine;

namespace LD40 
{
    public class ItemText : Item 
    {
		public ItemText(Transform t, ItemGrade ig, string msg) : base(t, ig)
		{
		}
    }
}
