/*
 * Exposes the transform under which unlock lists place an icon's images.
 */
using DG.Core;
using UnityEngine;

namespace DG.UI.Panels.Components
{

    public class BuildingInfoIconBehaviour : DGBehaviour
    {
        public Transform content;
    }
}
