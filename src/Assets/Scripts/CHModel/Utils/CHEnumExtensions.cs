/*
 * Extension methods that range-check enum values, rejecting anything outside TopLeft..BottomRight
 * for CHDotIndex and Top..Left for CHEdge.
 */
using CHController;

using CHNetwork;
using UnityEngine;

namespace CHModel
{
	public static class CHEnumExtensions
	{
		public static bool IsValid(this CHDotIndex index)
		{
			return index >= CHDotIndex.TopLeft &&
				   index <= CHDotIndex.BottomRight;
		}

		public static bool IsValid(this CHEdge edge)
		{
			return edge >= CHEdge.Top &&
				   edge <= CHEdge.Left;
		}
	}
}
