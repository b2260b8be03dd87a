using Zenrorel.Core;

namespace Zenrorel.Net.Auth.Kongregate
{
	/// <summary>
	/// The game's access to Kongregate's page API, for the web version played on Kongregate.
	/// </summary>
	public class KongregateApi : Singleton<KongregateApi>
	{
		/// <summary>
		/// Asks a guest to register on Kongregate.
		/// </summary>
		public void ShowRegistrationBox()
		{
			// Reached through Instance, which makes the component if the scene has none.
			KongregateServices.ShowRegistrationBox();
		}
	}
}
