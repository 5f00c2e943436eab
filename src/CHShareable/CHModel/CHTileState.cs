namespace CHModel
{
	/// <summary>
	/// Defines different states of a Tile cell in 
	/// default canvas depending upon its lines and other factors
	/// </summary>
	public enum CHTileState
	{
		/// <summary>
		/// Immaculate state of the cell
		/// </summary>
		Open = 0,
        
		/// <summary>
		/// Cachment to another player
		/// </summary>
		/// <remarks>Tiles colored to the specified color left behind by opponent to prove the participation</remarks>
		Closed,

		/// <summary>
		/// Signifies that the tile at its current state can be closed in case
		/// the current player continues to connect dots in this tile part
		/// </summary>
		CanClose
	}
}
