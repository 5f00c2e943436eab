namespace CHModel
{
	/// <summary>
	/// Order in which a tile is evaluated for its edges
	/// wether they form a line or not
	/// </summary>
	public enum CHEdge
	{
		/// <summary>
		/// Clockwise from Top; edge n lies between CHDotIndex corners n and (n+1)%4.
		/// </summary>
		Top = 0,
		Right,
		Bottom,
		Left
	}
}
