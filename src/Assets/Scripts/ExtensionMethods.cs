using UnityEngine;
using System;

public static class Extensions {
	public static string ToPrice(this int value)
	{
		string save = string.Format("{0:### ### ### ###}", value);
		if(value == 0)
			save = "0";
		save = save.Trim();
		return save;
	}
}
