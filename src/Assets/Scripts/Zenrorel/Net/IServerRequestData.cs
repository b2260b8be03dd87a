namespace Zenrorel.Net
{
	/// <summary>
	/// Data of a request that is being built.
	/// </summary>
	public interface IServerRequestData : IServerData
	{
		/// <summary>
		/// Returns the same data object, so calls can be chained.
		/// </summary>
		IServerRequestData Add(string key, object value);

		IServerRequestData AddObject(string key, IServerRequestData value);
	}
}
