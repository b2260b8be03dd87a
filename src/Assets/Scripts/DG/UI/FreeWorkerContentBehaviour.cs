using DG.Core;
using DG.Gameplay.Items.BuildingComponent;
using DG.Gameplay.Items.Units;
using DG.Model;

using UnityEngine;

namespace DG.UI
{
	/// <summary>
	/// "All workers are busy": offers to finish, with gems, the construction that ends first, which frees its worker.
	/// OnClick is raised once the worker is free, so that the caller retries its action.
	/// </summary>
	public class FreeWorkerContentBehaviour : MonoBehaviour
	{
		public tk2dUIItem freeButton;
		public tk2dTextMesh priceLbl;

		public event System.Action OnClick;

		private ConstructionComponent construction;
		private UnitModel unitModel;

		public void Init (string origin)
		{
			unitModel = DataManager.Instance.Get<UnitModel>();
			construction = null;
			foreach (WorkerBehaviour worker in unitModel.Workers)
			{
				if (worker.Action == WorkerBehaviour.UnitAction.Build && worker.Building != null)
				{
					ConstructionComponent workerConstruction = worker.Building.GetComponent<ConstructionComponent>();
					// Keeps the worker whose construction has the smallest constructionDuration.
					// Workers that are not building, or have no building, are skipped.
					if (construction == null || workerConstruction.constructionDuration < construction.constructionDuration)
					{
						construction = workerConstruction;
					}
				}
			}

			if (construction != null)
			{
				priceLbl.text = Utils.Utils.TimeToGems(construction.constructionDuration).ToString();
				freeButton.OnClick += ProcessClick;
			}
			else
			{
				// With no such worker the button is disabled and no price is shown.
				priceLbl.text = string.Empty;
				freeButton.enabled = false;
			}
		}

		private void ProcessClick ()
		{
			// Subscribes before hurrying, so the worker change raised during HurryUpConstruction
			// is caught.
			unitModel.WorkerActionChanged += OnWorkerFreed;
			construction.HurryUpConstruction(false);
		}

		private void OnWorkerFreed (object sender, System.EventArgs e)
		{
			// Unsubscribes first, so each click closes the popup and raises OnClick only once.
			unitModel.WorkerActionChanged -= OnWorkerFreed;
			PopupManager.Instance.Close();
			if (OnClick != null)
			{
				OnClick();
			}
		}

		void OnDestroy ()
		{
			freeButton.OnClick -= ProcessClick;
			if (unitModel != null)
			{
				unitModel.WorkerActionChanged -= OnWorkerFreed;
			}
		}
	}
}
