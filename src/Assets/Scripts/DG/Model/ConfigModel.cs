using UnityEngine;
using DG.Core;

namespace DG.Model
{
	/// <summary>
	/// 应用配置
	/// </summary>
	public class ConfigModel : BaseModel
	{
		public DG.Core.Config AppConfig
		{
			get;
			set;
		}

		/// <summary>
		/// 游戏相关配置
		/// </summary>
		/// <value>The game config.</value>
		public GameConfig GameConfig
		{
			get;
			set;
		}

		public override void InitModel ()
		{
		}

		/// <summary>
		/// Reset keeps AppConfig and GameConfig as they are; nothing here clears or reloads them.
		/// </summary>
		public override void ResetModel ()
		{
		}
	}
}
