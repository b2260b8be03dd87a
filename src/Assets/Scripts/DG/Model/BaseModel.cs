/*
 * Base for model components: Awake calls InitModel and Start calls the overridable StartModel,
 * which does nothing by default.
 */
using UnityEngine;
using DG.Core;

namespace DG.Model
{
	public abstract class BaseModel : DGBehaviour
	{
		#region ABSTRACT METHODS

		public abstract void InitModel();
		public abstract void ResetModel();

		#endregion

		#region UNITY METHODS

		private void Awake ()
		{
			InitModel();
		}

		void Start()
		{
			StartModel();
		}

		public virtual void StartModel()
		{

		}

		#endregion
	}
}
