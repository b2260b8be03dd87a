/*
 * Minimal contract for item value objects: a readable and writable integer id.
 */
namespace DG.VO
{
	public interface IItemVO
	{
		int id { get; set; }
	}
}
