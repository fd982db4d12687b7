namespace WelneTec.TelnoVan.TelnoVan.Optimization
{
	/// <summary>This enum indicates the "legality result state" of
	/// a unique combination of the mapping and layout constraints
	/// </summary>
	internal enum LegalityCacheResult
	{
		/// <summary>result: true</summary>
		True,
		/// <summary>result: false</summary>
		False,
		/// <summary>this combination wasn't tested before, result can be true or false
		/// </summary>
		Unknown
	}
}
