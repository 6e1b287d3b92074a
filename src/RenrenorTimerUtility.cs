/*
 * Keeps a client-side estimate of server time. SetServerTime stores the last server tick count
 * together with the Unity realtime clock at that moment, and GetServerTime adds the real seconds
 * elapsed since then. The date helpers all build on GetServerTime. A fake-time offset is loaded
 * once from PlayerPrefs and folded into a stored client-server delay by SetServerTime, AddFakeTime
 * and ResetTime.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;

public class RenrenorTimerUtility {

	static float m_fTimeServerTimeReceived;
	static long m_iClientServerDelay;
	static long lFakeTime;

	static bool binit= false;
	static bool m_bIsSynchronized;

	private static long m_iLastServerTimeReceived = 0;

	public static bool IsSynchronizedWithServer{
		get{
			return m_bIsSynchronized;
		}
	}

	public RenrenorTimerUtility () {

	}

	/// <summary>
	/// Whole seconds since 1970-01-01 in the same Kind as date; Convert.ToInt32 rounds fractional
	/// seconds and throws OverflowException outside the int range.
	/// </summary>
	public static int ToUnixDate (DateTime date) {
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, date.Kind);
		int tt= Convert.ToInt32((date - epoch).TotalSeconds);
		return tt;
	}

	public static void SetServerTime (long iTicks) {
		m_bIsSynchronized = true;
		m_iLastServerTimeReceived = iTicks;
		m_fTimeServerTimeReceived = Time.realtimeSinceStartup;
		m_iClientServerDelay = iTicks - DateTime.Now.Ticks + GetFakeTime();
	}

	public static long GetFakeTime()
	{
		// Parsed from PlayerPrefs only on the first call; later calls return the cached value as
		// AddFakeTime and ResetTime change it.
		if (!binit) {
			binit = true;
			lFakeTime = long.Parse(PlayerPrefs.GetString("aaafaketime", "0"));
		}
		return lFakeTime;
	}

	public static void AddFakeTime(long lTime)
	{
		m_iClientServerDelay += lTime;
		lFakeTime += lTime;
	}

	public static void ResetTime()
	{
		m_iClientServerDelay -= lFakeTime;
		lFakeTime = 0;
		PlayerPrefs.SetString("aaafaketime", lFakeTime.ToString());
	}

	public static long GetServerTime () {
		// With no server time received yet, the current UTC time becomes the base.
		if (m_iLastServerTimeReceived == 0){
			m_iLastServerTimeReceived = DateTime.UtcNow.Ticks;
		}
		
		// Realtime since startup ignores Time.timeScale, so the estimate keeps advancing while the
		// game is paused.
		float fLocalElapsed = Time.realtimeSinceStartup - m_fTimeServerTimeReceived;
		
		DateTime stServerTime = new DateTime(m_iLastServerTimeReceived).AddSeconds(fLocalElapsed);
		return stServerTime.Ticks;
	}


	public static bool IsToday(DateTime dateTime)
	{
		DateTime now=RenrenorTimerUtility.GetServerTimeDate ();
		return  now.Day == dateTime.Day && now.Month == dateTime.Month && now.Year == dateTime.Year;
	}
	
	public static DateTime GetServerTimeDate() {
		long dd=GetServerTime();
		return new DateTime(dd);
	}

	public static int GetServerTimeUnix() {
		long dd=GetServerTime();
		return ToUnixDate(new DateTime(dd));
	}



	public static DateTime GetServerNextDate(string sDate) {

		DateTime stDate;
		
		if (!string.IsNullOrEmpty(sDate) && sDate.Contains(":")) {
			
			DateTime stCurrentDate = new DateTime(GetServerTime());
			
			// Example: server time 10:00 and "08:30" give parts {8, 30}, with seconds left at 0;
			// 08:30 today is already past, so the result is 08:30 tomorrow.
			string[] sTime = sDate.Split(':');
			int[] iTime = new int[3];
			
			for (int i = 0; i < sTime.Length; ++i) {
				int iTmp;
				int.TryParse(sTime[i], out iTmp);
				iTime[i] = iTmp;
			}
			
			stDate = new DateTime(stCurrentDate.Year, stCurrentDate.Month, stCurrentDate.Day, iTime[0], iTime[1], iTime[2]);
			if (stDate < stCurrentDate) {
				stDate = stDate.AddDays(1);
			}
		}
		else {
			stDate = new DateTime(GetServerTime());
		}
		
		return stDate;
	}

	
	public static long GetServerDateRemaining (DateTime stTargetDate) {

		long iNow = GetServerTime();

		// Clamped at zero, so a target already reached reports 0 instead of a negative span.
		long iRemaining = Math.Max(0, stTargetDate.Ticks - iNow);
		
		return iRemaining;
		
	}


	public static long GetServerDatePast (DateTime stTargetDate) {

		long iNow = GetServerTime();
		
		long iPast = Math.Max(0, iNow - stTargetDate.Ticks);
		
		return iPast;
		
	}

}
