using System;

namespace DG.Utils
{
	/// <summary>
	/// A list of fixed capacity kept in an array: Add fails when it is full, Remove moves the last element into the freed place.
	/// </summary>
	public class ArrayList<T>
	{
		protected T[] elements;

		public ArrayList(int capacity)
		{
			elements = new T[capacity];
		}

		public int Count { get; private set; }

		public int Capacity
		{
			get { return elements.Length; }
		}

		public virtual bool Add(T element)
		{
			if (Count >= elements.Length)
				return false;

			elements[Count] = element;
			Count++;
			return true;
		}

		public virtual bool Remove(T element)
		{
			int index = Array.IndexOf(elements, element, 0, Count);
			if (index < 0)
				return false;

			Count--;
			elements[index] = elements[Count];
			elements[Count] = default(T);
			return true;
		}

		/// <summary>
		/// Forgets all elements (the array keeps its references until they are overwritten)
		/// </summary>
		public virtual void Empty()
		{
			Count = 0;
		}

		/// <summary>
		/// Forgets all elements and clears the array
		/// </summary>
		public virtual void Clear()
		{
			Array.Clear(elements, 0, elements.Length);
			Count = 0;
		}
	}
}
