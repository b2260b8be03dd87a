/*
 * Lets an element order itself against another of its type inside a priority queue.
 */
namespace PridaTor.Collections
{
	public interface IPriorityQueueComparable<T>
	{
		int CompareQueueElementTo (T other);
	}
}
