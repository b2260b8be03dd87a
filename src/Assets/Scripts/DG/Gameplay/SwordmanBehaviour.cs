/*
 * Declares a swordsman unit type that adds nothing to UnitBehaviour and requires an
 * OffensiveComponent.
 */
using UnityEngine;

namespace DG.Gameplay
{
    [RequireComponent(typeof(OffensiveComponent))]
	public class SwordmanBehaviour : UnitBehaviour
	{

	}
}
