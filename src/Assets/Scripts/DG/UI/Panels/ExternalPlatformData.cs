/*
 * Holds one external platform's friend list and whether loading it has finished.
 */
namespace DG.UI.Panels
{
	using DG.VO;
	using System.Collections;
	using System.Collections.Generic;

	public class ExternalPlatformData
	{
		public ExternalPlatformData()
		{
			IsInitialized = false;
			Friends = new List<UserDataVO>();
		}
		
		public bool IsInitialized { get; set; }
		
		public IList<UserDataVO> Friends { get; set; }
	}
}
