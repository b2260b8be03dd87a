using System;
using UnityEngine;
using DG.VO;

namespace DG.VO
{
	[Serializable()]
	public class UserDataVO : IEquatable<UserDataVO>, IItemVO
	{
		public UserDataVO() : base() 
		{
			id = 0;
			userId = string.Empty;
			externalPlatforms = new ExternalPlatformVO[0];
			name = string.Empty;
			trophies = 0;
			// houseId starts at -1, not 0, while the counters start at zero.
			houseId = -1;
			likes = 0;
			isLiked = false;
		}

		public int id { get; set; }
		public string userId { get; set; }
		public ExternalPlatformVO[] externalPlatforms { get; set; }
		public string name { get; set; }
		public int trophies { get; set; }
		public int houseId { get; set; }
		public int likes { get; set; }
		public bool isLiked { get; set; }

		public override bool Equals(System.Object obj)
		{
		    // If parameter is null return false.

			if (obj == null)
			{
				return false;
			}

			// If parameter cannot be cast to UserDataVO return false.
			UserDataVO p = obj as UserDataVO;

			if ((System.Object)p == null)
			{
				return false;
			}

			// Return true if the fields match:
			return Equals(p);
		}

		public override int GetHashCode()
		{
			// This throws if userId has been set to null. The constructor starts it as an empty
			// string.
			return userId.GetHashCode();
		}

		public bool Equals(UserDataVO other)
		{
			if (other == null)
			{
				return false;
			}

			// Return true if the fields match:
			return userId.Equals(other.userId);
		}

	}
}
