using UnityEngine;
using DG.VO;

namespace DG.VO
{
	/// <summary>
	/// Interface para las entidades que cuentan con nombre
	/// </summary>
	public interface INameableItemVO
	{
		string Name { get; set; }
	}

	// extension para acceder a nombre localizado
	public static class INameableItemVOExtensions
	{
		/// <summary>
		/// Name holds a key passed to Language.Get, not the text shown.
		/// </summary>
		public static string LocalizedName(this INameableItemVO item)
		{
			return Language.Get(item.Name);
		}
	}
}
