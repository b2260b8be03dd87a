using UnityEngine;
using DG.VO;
using Holoville.HOTween;
using PridaTor.AI.PathFinding;
using Zenrorel.Core;
using DG.Core;
using DG.Model;

namespace DG.Gameplay
{
    /// <summary>
    /// Stronghold behaviour.
    /// </summary>
    public class StrongholdgBehaviour : BuildingBehaviour
    {
    }
}
