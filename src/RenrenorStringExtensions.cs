/*
 * Extension helpers that turn text into numbers with a fallback default and format a TimeSpan as
 * clock text using the current culture's time separator.
 */
using System;
using System.Globalization;

public static class RenrenorStringExtensions
{
	public static float ToFloat(this string sStr, float fDefault = 0)
	{
		float fValue;
		// Parsing uses the invariant culture. Null or unparsable text gives the default, so
		// "abc".ToFloat(1.5f) returns 1.5.
		if (!float.TryParse(sStr, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fValue))
		{
			fValue = fDefault;
		}
		return fValue;
	}
	public static int ToInt(this string sStr, int iDefault = 0)
	{
		int iValue;
		// Unlike ToFloat, this parse uses the current culture and the default integer style, and
		// null or bad text returns iDefault.
		if (!int.TryParse(sStr, out iValue))
		{
			iValue = iDefault;
		}
		return iValue;
	}

	public static string ToFormattedTimeSpan(this TimeSpan pTimeSpan)
	{
		string sTimeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
		string sFormat = "{0:D2}"+ sTimeSeparator + "{1:D2}"+ sTimeSeparator + "{2:D2}";
		string sTime = String.Format(sFormat,
		                             pTimeSpan.Hours,
		                             pTimeSpan.Minutes,
		                             pTimeSpan.Seconds);
		// With ':' as separator, 1 day 2h 3m 4s gives "1:02:03:04", while anything under one day
		// gives only "02:03:04".
		if (pTimeSpan.TotalDays < 1)
		{
			return sTime;
		}
		else
		{
			return pTimeSpan.Days.ToString()+ sTimeSeparator + sTime;
		}
	}
}
