using System;
using System.Collections.Generic;
using DG.Model;
using Zenrorel.Core;
using UnityEngine;

namespace DG.Core
{
	/// <summary>
	/// Data Manager
	/// </summary>
	public class DataManager : Singleton<DataManager>
	{
		/// <summary>
		/// Holds only the models added through Set. Reset iterates this dictionary.
		/// </summary>
		private IDictionary<Type, BaseModel> models;
		
		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
			models = new Dictionary<Type, BaseModel>();
		}

		/// <summary>
		/// Get The Model that will be passed in the generic
		/// </summary>
		/// <returns>The model.</returns>
		/// <typeparam name="T">The 1st type Parameter. Returns Null when nothing is passed.</typeparam>
		public T Get<T>() where T : BaseModel
		{
			// Reads the component directly, not the dictionary. It returns null if Set<T> was
			// never called and no such component exists.
			return gameObject.GetComponent<T>();
		}

		/// <summary>
		/// Set the Model that will be passed in the generic
		/// </summary>
		/// <typeparam name="T">The 1st type Parameter. Set's Nothing when nothing is passed.</typeparam>
		
		public void Set<T>() where T : BaseModel
		{
			Type ModelType = typeof(T);
			
			// Each model type may be registered only once. A second Set with the same type throws
			// instead of adding another component.
			if (!models.ContainsKey(ModelType))
			{
				T model = gameObject.AddComponent<T>();
				Instance.models.Add(ModelType, model);
			}
			else
			{
				throw(new Exception("Model Type " + ModelType + " Already Exists"));
			}
		}

		/// <summary>
		/// Resets the model of All Types.
		/// </summary>
		public void Reset(){

			// Models attached without Set are not reset.
			foreach (KeyValuePair<Type, BaseModel> model in Instance.models){
				model.Value.ResetModel();
			}
		}
	}
}
