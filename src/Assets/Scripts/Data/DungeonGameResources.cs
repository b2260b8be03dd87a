using UnityEngine;

namespace DG.Data
{
	/// <summary>
	/// Loads the game's resources by kind: each kind has its own folder under Resources/Prefabs (data files under Resources/Data).
	/// </summary>
	public static class DungeonGameResources
	{
		public enum ResourceType
		{
			Buildings,
			Data,
			Paths,
			Projectiles,
			Shop,
			SpawnPoints,
			Units
		}

		private static string GetPath(ResourceType type, string name)
		{
			if (type == ResourceType.Data)
			{
				return "Data/" + name;
			}
			return "Prefabs/" + type + "/" + name;
		}

		public static Object Load(ResourceType type, string name)
		{
			return Resources.Load(GetPath(type, name));
		}

		public static T Load<T>(ResourceType type, string name) where T : Object
		{
			return Resources.Load<T>(GetPath(type, name));
		}
	}
}
