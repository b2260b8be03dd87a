/*
 * Formats an int as a price with space-separated thousands, so 1234567 gives "1 234 567"; zero
 * gives "0".
 */
using UnityEngine;
using System;

public static class Extensions {
	public static string ToPrice(this int value)
	{
		string price = string.Format("{0:### ### ### ###}", value);
		if(value == 0)
			price = "0";
		price = price.Trim();
		return price;
	}
}
