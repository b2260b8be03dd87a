using UnityEngine;

namespace Zenrorel.Core
{
	/// <summary>
	/// Base of the components the game has one of: Instance is the one in the scene, or a new one on a new GameObject
	/// named after the type when there is none. Once the application quits, Instance is null.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		/// <summary>
		/// Static fields of a generic class exist once per closed type, so each T has its own
		/// instance and flag.
		/// </summary>
		private static bool applicationIsQuitting = false;

		public static T Instance
		{
			get
			{
				// Without this check, a call during shutdown, after the instance is destroyed,
				// would make a new GameObject.
				if (applicationIsQuitting)
				{
					return null;
				}

				if (instance == null)
				{
					// Unity's == null is also true for a destroyed instance, which triggers a new
					// lookup. FindObjectOfType finds active objects only.
					instance = (T)FindObjectOfType(typeof(T));

					if (instance == null)
					{
						GameObject singleton = new GameObject(typeof(T).Name);
						instance = singleton.AddComponent<T>();
					}
				}

				return instance;
			}
		}

		private void OnApplicationQuit()
		{
			applicationIsQuitting = true;
		}
	}
}
