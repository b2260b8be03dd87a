/*
 * Exposes one tk2dTextMesh field and has no behaviour of its own.
 */
using UnityEngine;


namespace DG.UI
{
	public class TextContentBehaviour : MonoBehaviour
	{
		public tk2dTextMesh text;
	}
}
