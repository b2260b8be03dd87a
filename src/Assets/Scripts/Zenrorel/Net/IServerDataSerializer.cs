namespace Zenrorel.Net
{
	/// <summary>
	/// Turns server data into its wire form.
	/// </summary>
	public interface IServerDataSerializer<T>
	{
		/// <summary>
		/// Implementations may throw on values they cannot write, as the JSON one does.
		/// </summary>
		T Serialize(IServerData data);
	}
}
