/*
 * Marks a gameplay component that can be hidden through a single Hide call.
 */
namespace DG.Gameplay
{
	public interface IHideableComponent
	{
		void Hide ();
	}
}
