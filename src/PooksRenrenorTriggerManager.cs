/*
 * Forwards each call unchanged to RenrenorTriggerManager, so game events and analytics events
 * share one bus. The overloads only fix the enum type, which lets callers pass PooksGameEvents or
 * PooksAnalyticsEvents without casts.
 */
using System;
using Solmevio.Trigger;

/// <summary>
/// The trigger bus for the game's own events: RenrenorTriggerManager typed to PooksGameEvents and
/// PooksAnalyticsEvents.
/// </summary>
public static class PooksRenrenorTriggerManager
{
	public static void TriggerEvent(PooksGameEvents eEvent, params object[] vParams)
	{
		RenrenorTriggerManager.TriggerEvent(eEvent, vParams);
	}

	public static void TriggerEvent(PooksAnalyticsEvents eEvent, params object[] vParams)
	{
		RenrenorTriggerManager.TriggerEvent(eEvent, vParams);
	}

	/// <summary>
	/// iTimes defaults to RenrenorTriggerEvent.MODE.ALWAYS, and the returned event object comes
	/// straight from RenrenorTriggerManager.
	/// </summary>
	public static RenrenorTriggerEvent AddEvent(PooksGameEvents eEvent, Action<RenrenorTriggerEvent> pCallback, int iTimes = RenrenorTriggerEvent.MODE.ALWAYS)
	{
		return RenrenorTriggerManager.AddEvent(eEvent, pCallback, iTimes);
	}

	public static RenrenorTriggerEvent AddEvent(PooksAnalyticsEvents eEvent, Action<RenrenorTriggerEvent> pCallback, int iTimes = RenrenorTriggerEvent.MODE.ALWAYS)
	{
		return RenrenorTriggerManager.AddEvent(eEvent, pCallback, iTimes);
	}

	/// <summary>
	/// Pairs with AddEvent and takes the same enum value and callback.
	/// </summary>
	public static void RemoveEvent(PooksGameEvents eEvent, Action<RenrenorTriggerEvent> pCallback)
	{
		RenrenorTriggerManager.RemoveEvent(eEvent, pCallback);
	}

	public static void RemoveEvent(PooksAnalyticsEvents eEvent, Action<RenrenorTriggerEvent> pCallback)
	{
		RenrenorTriggerManager.RemoveEvent(eEvent, pCallback);
	}
}
