using UnityEngine;
using DG.VO;

namespace DG.VO
{
	/// <summary>
	/// Interface para las entidades que cuentan con descripciones
	/// </summary>
	public interface IDescribabletemVO : IItemVO, INameableItemVO
	{
		string Description { get; set; }
	}

	// extension para acceder a descripcion localizada
	public static class IDescribabletemVOExtensions
	{
		/// <summary>
		/// Description is a language key, and the text shown is whatever Language.Get returns for
		/// it.
		/// </summary>
		public static string LocalizedDescription(this IDescribabletemVO item)
		{
			return Language.Get(item.Description);
		}
	}
}
