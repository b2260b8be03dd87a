using UnityEngine;

namespace DG.Data
{
	/// <summary>
	/// Loads the game resources by kind: prefabs from "Prefabs/[kind]/[name]", data files from "Data/[name]".
	/// </summary>
	public static class DungeonGameResources
	{
		public enum ResourceType
		{
			Data,
			Paths,
			Buildings,
			Units,
			Projectiles,
			SpawnPoints,
			Shop
		}

		/// <summary>
		/// Gets the resources path of a resource.
		/// </summary>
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
			return Resources.Load(GetPath(type, name), typeof(T)) as T;
		}
	}
}
