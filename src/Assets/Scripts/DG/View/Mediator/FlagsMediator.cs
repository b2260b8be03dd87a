/*
 * Gives a castle's flags the look of one house. The plain and dark flag groups switch every child
 * to that house's fortress sprite, and the waving flags take that house's colors; each group is a
 * parent object whose children are edited in place.
 */
namespace DG.View.Mediator
{
	using DG.Core;
	using UnityEngine;

	public class FlagsMediator : DGBehaviour
	{
		#region components
		public GameObject darkFlags;
		public GameObject lightFlags;
		public GameObject wavingFlags;
		#endregion

		#region members

		public Color[] mainFlagsColors;
		public Color[] altFlagsColors;
		
		#endregion

		#region functions
		public void SetHouse (int houseId) {
			foreach(Transform child in lightFlags.transform)
			{
				child.gameObject.GetComponent<tk2dSprite>().SetSprite("castle_fortress_" + houseId);
			}
			
			
			// Dark flags reuse the light flags' sprite; a 0.55 gray tint dims each color channel
			// to 55 percent.
			Color darkColor = new Color(0.55f,0.55f,0.55f);
			foreach(Transform child in darkFlags.transform)
			{
				child.gameObject.GetComponent<tk2dSprite>().SetSprite("castle_fortress_" + houseId);
				child.gameObject.GetComponent<tk2dSprite>().color = darkColor;
			}
			
			foreach(Transform child in wavingFlags.transform)
			{
				// In each waving flag, the first child takes mainFlagsColors[houseId] and every
				// later child takes altFlagsColors[houseId], so houseId must be a valid index into
				// both arrays.
				var index = 0;
				foreach (Transform flagChild in child.transform) {
					if (index == 0) {
						flagChild.gameObject.GetComponent<tk2dSprite> ().color = mainFlagsColors [houseId];
					} else {
						flagChild.gameObject.GetComponent<tk2dSprite> ().color = altFlagsColors [houseId];
					}
					index ++;
				}
			}
		}
		#endregion
	}
}
