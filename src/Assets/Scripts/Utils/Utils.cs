using System;
using System.Globalization;
using UnityEngine;
using DG.Core;
using DG.Model;

namespace DG.Utils
{
	/// <summary>
	/// Formatting, gem prices and small helpers used everywhere (also as extension methods).
	/// </summary>
	public static class Utils
	{
		private static NumberFormatInfo priceFormat = new NumberFormatInfo { NumberGroupSeparator = " " };

		/// <summary>
		/// Formats an amount with its thousands separated by spaces ("1 250 000")
		/// </summary>
		public static string FormatPrice(this int value)
		{
			return value.ToString("#,0", priceFormat);
		}

		/// <summary>
		/// Formats a duration with its two largest units ("2d 5h", "5h 12m", "12m 30s", "30s").
		/// When withoutDays is set, the days are left out (they are shown elsewhere).
		/// </summary>
		public static string FormatTimeSpan(this TimeSpan time, bool withoutDays = false)
		{
			if (time < TimeSpan.Zero)
				time = TimeSpan.Zero;

			int days = withoutDays ? 0 : time.Days;
			int hours = withoutDays ? time.Hours : (int)time.TotalHours - days * 24;

			if (days > 0)
				return days + "d " + hours + "h";
			if (hours > 0)
				return hours + "h " + time.Minutes + "m";
			if (time.Minutes > 0)
				return time.Minutes + "m " + time.Seconds + "s";
			return time.Seconds + "s";
		}

		/// <summary>
		/// The gems it costs to skip a waiting time, from the game config's calculator
		/// </summary>
		public static int TimeToGems(this int seconds)
		{
			GameConfig config = DataManager.Instance.Get<ConfigModel>().GameConfig;
			return Calculate(seconds, config.GemsCalculatorTimeToGemsRanges, config.GemsCalculatorTimeToGemsCost);
		}

		/// <summary>
		/// The gems it costs to buy an amount of resources, from the game config's calculator
		/// </summary>
		public static int ResourceToGems(int resources)
		{
			GameConfig config = DataManager.Instance.Get<ConfigModel>().GameConfig;
			return Calculate(resources, config.GemsCalculatorResourcesToGemsRanges, config.GemsCalculatorResourcesToGemsCost);
		}

		// ranges[i] costs costs[i]; between two ranges the cost is interpolated, above the last one it goes on in proportion
		private static int Calculate(int value, int[] ranges, int[] costs)
		{
			if (value <= 0)
				return 0;

			if (value <= ranges[0])
				return costs[0];

			for (int i = 1; i < ranges.Length; i++)
			{
				if (value <= ranges[i])
				{
					float ratio = (float)(value - ranges[i - 1]) / (ranges[i] - ranges[i - 1]);
					return Mathf.CeilToInt(costs[i - 1] + ratio * (costs[i] - costs[i - 1]));
				}
			}

			int last = ranges.Length - 1;
			return Mathf.CeilToInt((float)value * costs[last] / ranges[last]);
		}

		/// <summary>
		/// Whether the device is too small for the costly effects
		/// </summary>
		public static bool IsDeviceLowEnd()
		{
			return SystemInfo.systemMemorySize < 1024 || SystemInfo.processorCount < 2;
		}

		/// <summary>
		/// Distance between two map positions, the vertical axis being stretched back by yFactor
		/// (the isometric view squeezes it)
		/// </summary>
		public static float IsometricDistance(Vector3 a, Vector3 b, float yFactor)
		{
			float dx = a.x - b.x;
			float dy = (a.y - b.y) * yFactor;
			return Mathf.Sqrt(dx * dx + dy * dy);
		}

		public static void OpenURL(string url)
		{
			Application.OpenURL(url);
		}

		/// <summary>
		/// Puts the transform and all its children on the named layer
		/// </summary>
		public static void ChangeLayersRecursively(this Transform transform, string layerName)
		{
			transform.gameObject.layer = LayerMask.NameToLayer(layerName);
			for (int i = 0; i < transform.childCount; i++)
			{
				ChangeLayersRecursively(transform.GetChild(i), layerName);
			}
		}

		/// <summary>
		/// Moves the transform out of the view (a menu is shown again by putting it back in place)
		/// </summary>
		public static void MoveOut(this Transform transform)
		{
			transform.localPosition = new Vector3(OutOfViewOffset, 0, transform.localPosition.z);
		}

		private const float OutOfViewOffset = 100000f;
	}
}
