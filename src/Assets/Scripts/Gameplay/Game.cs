using UnityEngine;

namespace DG.Gameplay
{
	/// <summary>
	/// Base of the game of a scene (home or battle game, end of cycle game).
	/// The game is initialized when its object wakes up and started before its first frame.
	/// </summary>
	public abstract class Game : MonoBehaviour
	{
		protected virtual void Awake()
		{
			Init();
		}

		protected virtual void Start()
		{
			StartGame();
		}

		/// <summary>
		/// Initializes the game.
		/// </summary>
		public abstract void Init();

		/// <summary>
		/// Starts the game.
		/// </summary>
		public abstract void StartGame();

		/// <summary>
		/// Ends a pause of the game: time runs again at its normal speed.
		/// </summary>
		public void EndPause()
		{
			Time.timeScale = 1.0f;
		}
	}
}
