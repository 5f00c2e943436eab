using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// A Tuple of CHLine and a Color. A simple named collection allows us to 
/// rightfully identify color of a line
/// </summary>
namespace CHModel
{
	public class LineTuple : Tuple<CHLine, Color>
	{
		/// <summary>
		/// Returns a new instance on each call, with a null line and white color.
		/// </summary>
		public static LineTuple empty {
			get
			{
				return new LineTuple (null, Color.white);
			}
		}

		public LineTuple(CHLine line, Color color) : base (line, color)
		{}
	}
}
