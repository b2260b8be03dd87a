/*
 * Names the single resource that a resource event is about.
 */
using System;

namespace DG.Model
{
	public class ResourceEventArgs : EventArgs
	{
		#region PROPERTIES

		public ResourceEventArgs(Resource resource)
		{
			Resource = resource;
		}

		public Resource Resource { get; private set; }

		#endregion
	}
}
