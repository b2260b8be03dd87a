using UnityEngine;
using DG.VO;

namespace DG.VO
{
	/// <summary>
	/// Interface para las entidades que cuentan con nombre
	/// </summary>
	public interface IShortNameableItemVO
	{
		string ShortName { get; set; }
	}

	// extension para acceder a nombre localizado
	public static class IShortNameableItemVOExtensions
	{
		/// <summary>
		/// ShortName is a key looked up through Language.Get each time this is called.
		/// </summary>
		public static string LocalizedShortName(this IShortNameableItemVO item)
		{
			return Language.Get(item.ShortName);
		}
	}
}
