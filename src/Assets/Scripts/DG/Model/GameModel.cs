/*
 * Caches item value objects in a two-level map, first by their runtime type and then by id, and
 * raises system-message and resume-collect events to subscribers. InitModel, also run by
 * ResetModel, builds an empty map, so it must run before Get or Set. Set files an item under
 * item.GetType(), while both Get overloads look up typeof(T), so an item is found only when T is
 * its exact runtime type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrorel.Core;
using DG.Core;
using DG.VO;

namespace DG.Model
{
	/// <summary>
	/// 游戏模型
	/// </summary>
	public class GameModel : BaseModel
	{
		/// <summary>
		/// 缓存游戏道具的数据
		/// </summary>
		private IDictionary<
			System.Type,
			IDictionary<int, IItemVO>
		> itemsByType;

		public delegate void MessageEventHandler(System.Object sender, MessageEventArgs args);

		/// <summary>
		/// 系统向玩家发送消息
		/// </summary>
		public event MessageEventHandler SystemMessage;

		public event EventHandler ResumeCollect;

		public GameModel()
		{
		}

		public override void InitModel ()
		{
			this.itemsByType = new Dictionary<
				System.Type,
				IDictionary<int, IItemVO>
			>();
		}

		private void OnDestroy()
		{
			this.SystemMessage = null;
		}

		/// <summary>
		/// 根据类型和id获取缓存中的游戏道具的数据
		/// </summary>
		/// <returns>The item.</returns>
		/// <param name="itemId">道具的id</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T Get<T>(int itemId) where T:IItemVO
		{
			IItemVO item = null;			
			if(
				this.itemsByType.ContainsKey(typeof(T)) &&
				this.itemsByType[typeof(T)].ContainsKey(itemId)
			)
			{
				item = this.itemsByType[typeof(T)][itemId];
			}
			// A miss leaves item null, so a reference-type T comes back as null rather than
			// throwing.
			return (T)item;
		}

		/// <summary>
		/// 系统向玩家发送广播消息
		/// </summary>
		private void OnSystemMessage(string message, SystemMessageType type)
		{
			if(this.SystemMessage != null)
			{
				this.SystemMessage(
					this,
					new MessageEventArgs(
						message,
						type
					)
				);
			}
		}

		public void OnResumeCollect()
		{
			if (this.ResumeCollect != null)
				this.ResumeCollect (this, EventArgs.Empty);
		}

		/// <summary>
		/// 显示系统消息
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="type">Type.</param>
		public void DisplayMessage(string message, SystemMessageType type)
		{
			//如果是新手指引，则不弹出提示消息
			UserModel userModel = Singleton<DataManager>.Instance.Get<UserModel>();
			// Any pending tutorial step drops the message entirely.
			if (userModel.TutorialSteps.Count > 0)
				return;

			this.OnSystemMessage(message, type);
		}

		/// <summary>
		/// 获得指定类型的道具信息
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public IDictionary<int, IItemVO> Get<T>() where T:IItemVO
		{
			// The indexer throws KeyNotFoundException when no item of type T has been Set since
			// the last InitModel.
			return this.itemsByType[typeof(T)];
		}

		/// <summary>
		/// 设置缓存中的道具数据
		/// </summary>
		public void Set(IItemVO item)
		{	
			if(!this.itemsByType.ContainsKey(item.GetType()))
			{
				this.itemsByType.Add(
					item.GetType(),
					new Dictionary<int, IItemVO>()
				);
			}
			// Add throws ArgumentException if an item with the same id and type is already cached.
			this.itemsByType[item.GetType()].Add(item.id, item);
		}

		public override void ResetModel ()
		{
			// Replacing the map discards every cached item.
			InitModel();
		}
	}

}
