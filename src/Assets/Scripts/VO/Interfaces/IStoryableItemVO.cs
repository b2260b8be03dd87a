/*
 * Extends described items with combat info and story texts, stored as keys that the extension
 * methods translate through Language.Get.
 */
using UnityEngine;
using DG.VO;

namespace DG.VO
{
	public interface IStoryableItemVO : IDescribabletemVO
	{
		string CombatInfo { get; set; }

		string Story { get; set; }
	}

	// extension para acceder a textos localizados
	public static class IStoryableItemVOExtensions
	{
		public static string LocalizedCombatInfo(this IStoryableItemVO item)
		{
			return Language.Get(item.CombatInfo);
		}

		public static string LocalizedStory(this IStoryableItemVO item)
		{
			return Language.Get(item.Story);
		}
	}
}
