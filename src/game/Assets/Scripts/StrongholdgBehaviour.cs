using UnityEngine;
using DG.Gameplay.Items.Stronghold;
using DG.VO;
using Holoville.HOTween;
using PridaTor.AI.PathFinding;
using Zenrorel.Core;
using DG.Core;
using DG.VO.Abstract;
using DG.Model;
using DG.Service.Message;
using DG.Service.Communication;

namespace DG.Gameplay
{
    /// <summary>
    /// Stronghold behaviour.
    /// </summary>
    public class StrongholdgBehaviour : BuildingBehaviour
    {
    }
}
