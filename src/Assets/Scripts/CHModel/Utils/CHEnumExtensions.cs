using CHController;

using CHNetwork;
using UnityEngine;

namespace CHModel
{
	public static class CHEnumExtensions
	{
		public static bool IsValid(this CHDotIndex index)
		{
			return (int)index >= (int)CHDotIndex.TopLeft &&
				   (int)index <= (int)CHDotIndex.BottomRight;
		}

		public static bool IsValid(this CHEdge edge)
		{
			return (int)edge >= (int)CHEdge.Top &&
				   (int)edge <= (int)CHEdge.Left;
		}
	}
}
