namespace CHModel
{
	/// <summary>
	/// Order in which points to be connected 
	/// to create a line
	/// </summary>
	public enum CHDotIndex
	{
		/// <summary>
		/// Clockwise from top-left, so consecutive values are adjacent corners.
		/// </summary>
		TopLeft = 0,
		TopRight,
		BottomRight,
		BottomLeft
	}
}
