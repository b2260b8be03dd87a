/*
 * Holds inspector references to plus and minus sprites and an assets object; its callbacks are
 * empty.
 */
using DG.Model;
using DG.VO;
using Zenrorel.Core;
using PridaTor.AI.PathFinding;
using UnityEngine;

namespace DG.Items
{
	public class PathComponent : MonoBehaviour
	{
		public tk2dSprite plusSprite;
		public tk2dSprite minusSprite;
		public GameObject assets;
		
		void Start ()
		{
		}
		
		void Update ()
		{
		
		}
		
	}
}
