/*
 * Holds a URL. In Process, it turns every entry of the data store into a Unity WWWForm field and
 * reads the encoded form bytes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DG.Commands.Processors
{
	public class RESTProcessor : BaseProcessor
	{
		//*******************************************************************************
		// Instance Variables
		//*******************************************************************************
		private string url;
		

		//*******************************************************************************
		// Constructor
		//*******************************************************************************
		public RESTProcessor(string url)
		{
			this.url = url;
		}

		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************
		public override void Process()
		{
			WWWForm form = new WWWForm();
			foreach(KeyValuePair<string, object> item in this.data)
			{
				// Each value is converted with ToString, so a null value throws a
				// NullReferenceException here.
				form.AddField(item.Key, item.Value.ToString());
			}
			
			byte[] rawData = form.data;
		}
	}
}
