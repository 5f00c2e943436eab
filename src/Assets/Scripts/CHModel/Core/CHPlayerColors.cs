/*
 * Holds a line color and a fill color set in the Inspector.
 */
using UnityEngine;

namespace CHModel
{
	public class CHPlayerColors : MonoBehaviour
	{
		public Color LineColor;

		public Color FillColor;
	}
}
