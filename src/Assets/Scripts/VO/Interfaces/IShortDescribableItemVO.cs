using UnityEngine;
using DG.VO;

namespace DG.VO
{
	/// <summary>
	/// Interface para las entidades que cuentan con descripciones
	/// </summary>
	public interface IShortDescribabletemVO : IDescribabletemVO
	{
		string ShortDescription { get; set; }
	}

	// extension para acceder a descripcion corta localizada
	public static class IShortDescribabletemVOExtensions
	{
		/// <summary>
		/// ShortDescription is a key, resolved through Language.Get on every call.
		/// </summary>
		public static string LocalizedShortDescription(this IShortDescribabletemVO item)
		{
			return Language.Get(item.ShortDescription);
		}
	}
}
