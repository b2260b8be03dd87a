/*
 * Ties a building's optional behaviours together under selection. Awake caches whichever
 * sub-components exist on the same GameObject. Select resets through UnSelect, then enables each
 * cached sub-component and shows the building menu, while UnSelect disables them and hides that
 * menu. The menu is looked up by the scene object name BuildingMenu and kept once found.
 */
using Assets.Scripts.Gameplay.Items.BuildingComponent;
using DG.Gameplay.Items.BuildingComponent;
using DG.Gameplay.Items.Pits;
using DG.UI;
using UnityEngine;

namespace DG.Gameplay
{
    public class BuildingMainComponent : MonoBehaviour
    {
        #region Private

        /// <summary>
        /// These references are filled once in Awake and stay null when the building lacks that
        /// behaviour, which both activation passes check for.
        /// </summary>
        private InfoComponent infoComponent;
        private TrainComponent trainComponent;
        private ConstructionComponent constructionComponent;
        private PitsComponent pitsComponent;
        private GateComponent gateComponent;
        private RubbleComponent rubbleComponent;
        private StorageComponent storageComponent;
        private BuildingMenu buildingMenu;
        private WorkerHouseComponent workerHouseComponent;
        private BumpComponent bumpComponent;
        private HouseBuildingComponent houseComponent;
        private BarbarianCampComponent barbarianCampComponent;
        private ResearchComponent researchComponent;
        private HatcheryComponent hatcheryComponent;
        private VideoBuildingBehaviour videoBuildingBehaviour;

        #endregion

        #region Public / Interface
        /// <summary>
        /// The menu is resolved lazily and may be null if no active object named BuildingMenu
        /// exists or this building is inactive.
        /// </summary>
        public BuildingMenu BuildingMenu
        {
            get
            {
                // this != null uses Unity's overloaded equality, so a destroyed component skips
                // the lookup. GameObject.Find sees only active objects, and a failed search is
                // retried on the next access because the field stays null.
                if (buildingMenu == null && this != null && gameObject.activeInHierarchy)
                {
                    var menu = GameObject.Find("BuildingMenu");

                    if (menu != null)
                        buildingMenu = menu.GetComponent<BuildingMenu>();
                }
                return buildingMenu;
            }
        }
        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// Caching here spares Select and UnSelect any component searches, but sub-components added
        /// after Awake are not picked up.
        /// </summary>
        private void Awake()
        {
            infoComponent = GetComponent<InfoComponent>();
            trainComponent = GetComponent<TrainComponent>();
            constructionComponent = GetComponent<ConstructionComponent>();
            pitsComponent = GetComponent<PitsComponent>();
            gateComponent = GetComponent<GateComponent>();
            rubbleComponent = GetComponent<RubbleComponent>();
            storageComponent = GetComponent<StorageComponent>();
            workerHouseComponent = GetComponent<WorkerHouseComponent>();
            bumpComponent = GetComponent<BumpComponent>();
            houseComponent = GetComponent<HouseBuildingComponent>();
            barbarianCampComponent = GetComponent<BarbarianCampComponent>();
            researchComponent = GetComponent<ResearchComponent>();
            hatcheryComponent = GetComponent<HatcheryComponent>();
            videoBuildingBehaviour = GetComponent<VideoBuildingBehaviour>();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Each check uses Unity's bool conversion on UnityEngine.Object, which is false for a
        /// missing or destroyed component, so a building may carry any subset of these behaviours.
        /// </summary>
        private void ActivateSubComponents()
        {
            if (infoComponent)
            {
                infoComponent.Enable();
            }

            if (trainComponent)
            {
                trainComponent.Enable();
            }

            if (constructionComponent)
            {
                constructionComponent.Enable();
            }

            if (pitsComponent)
            {
                pitsComponent.Enable();
            }

            if (gateComponent)
            {
                gateComponent.Enable();
            }

            if (rubbleComponent)
            {
                rubbleComponent.Enable();
            }

            if (storageComponent)
            {
                storageComponent.Enable();
            }

            if (workerHouseComponent)
            {
                workerHouseComponent.Enable();
            }

            if (bumpComponent)
            {
                bumpComponent.Enable();
            }

            if (houseComponent)
            {
                houseComponent.Enable();
            }

            if (barbarianCampComponent)
            {
                barbarianCampComponent.Enable();
            }

            if (researchComponent)
            {
                researchComponent.Enable();
            }

            if (hatcheryComponent)
            {
                hatcheryComponent.Enable();
            }

            if (videoBuildingBehaviour)
            {
                videoBuildingBehaviour.Enable();
            }
        }

        /// <summary>
        /// Mirrors ActivateSubComponents except for the bump component, whose shown code defines
        /// Enable but no Disable.
        /// </summary>
        private void DeactivateSubComponents()
        {
            if (infoComponent)
            {
                infoComponent.Disable();
            }

            if (trainComponent)
            {
                trainComponent.Disable();
            }

            if (constructionComponent)
            {
                constructionComponent.Disable();
            }

            if (pitsComponent)
            {
                pitsComponent.Disable();
            }

            if (gateComponent)
            {
                gateComponent.Disable();
            }

            if (rubbleComponent)
            {
                rubbleComponent.Disable();
            }

            if (storageComponent)
            {
                storageComponent.Disable();
            }

            if (workerHouseComponent)
            {
                workerHouseComponent.Disable();
            }

            if (houseComponent)
            {
                houseComponent.Disable();
            }

            if (barbarianCampComponent)
            {
                barbarianCampComponent.Disable();
            }

            if (researchComponent)
            {
                researchComponent.Disable();
            }

            if (hatcheryComponent)
            {
                hatcheryComponent.Disable();
            }

            if (videoBuildingBehaviour)
            {
                videoBuildingBehaviour.Disable();
            }
        }
        #endregion

        /// <summary>
        /// Because UnSelect runs first, selecting an already selected building disables and then
        /// re-enables every part, so effects such as the bump replay.
        /// </summary>
        public void Select()
        {
            UnSelect();
            ActivateSubComponents();
            BuildingMenu.ShowMenu();
        }


        /// <summary>
        /// Select also calls this as a reset, so it hides the menu even when this building had not
        /// shown it.
        /// </summary>
        public void UnSelect()
        {
            DeactivateSubComponents();
            BuildingMenu.HideMenu();
        }
    }
}
