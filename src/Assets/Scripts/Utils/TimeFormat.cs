namespace DG.Utils
{
	public static class TimeFormat
	{
		/// <summary>
		/// Formats a number of seconds as minutes and seconds ("m:ss")
		/// </summary>
		public static string SecondsToMinuteSeconds(int seconds)
		{
			if (seconds < 0)
				seconds = 0;

			return (seconds / 60) + ":" + (seconds % 60).ToString("00");
		}
	}
}
