namespace DG.Gameplay.Debris
{
	/// <summary>
	/// Categories of what stands on the ground of the map besides the buildings.
	/// </summary>
	public static class GroundHelper
	{
		/// <summary>
		/// This shares its name with the global BuildingCategory enum, so inside it the enum has to
		/// be written with global::.
		/// </summary>
		public static class BuildingCategory
		{
			/// <summary>
			/// Resource pits: they are placed on the map like buildings but are no building,
			/// so no building data has this category (the building categories go from -1 to 9).
			/// </summary>
			public const global::BuildingCategory Pit = (global::BuildingCategory)10;
		}
	}
}
