/*
 * Forwards the game's analytics calls to the GameAnalytics SDK. RegisterEvent picks an SDK call
 * from the event type and the number of parameters, casting or parsing the loosely typed
 * arguments. When the count fits no overload, it logs a warning that lists them. RegisterPurchase
 * chooses between a plain business event and the Google Play variant, depending on whether receipt
 * data is present. Readiness depends only on the SDK settings object being non-null.
 */
using UnityEngine;
using Solmevio.Analytics;
using System;
using GameAnalyticsSDK;
using SimpleJSON;

public class RenrenorGameAnalyticsImplementation : IRenrenorAnalyticImplementation
{
    #region IRenrenorTrackerImplementation
    //Do not change the constructor 

    public bool IsInitialized()
    {
        return GameAnalytics.SettingsGA != null;
    }

    public bool IsEnabled()
    {
        // Returns the same check as IsInitialized, so there is no separate on/off switch.
        return IsInitialized();
    }

    /// <summary>
    /// Parameters given without a type are sent as a design event.
    /// </summary>
    public virtual void RegisterEvent(params System.Object[] vParams)
    {
        RegisterEvent(RenrenorAnalyticsEventType.Design, vParams);
    }

    /// <summary>
    /// Joins the parameters with ", ", so ("level", 3) becomes "level, 3". The result is logged as
    /// a warning together with the message and the event type.
    /// </summary>
    private void PrintRegisterEventMessage(string sMessage, RenrenorAnalyticsEventType eType, params System.Object[] vParams)
    {
        string sParams = string.Empty;
        if (vParams != null && vParams.Length > 0)
        {
            sParams = vParams[0].ToString();
            for (int i = 1; i < vParams.Length; ++i)
            {
                sParams += ", " + vParams[i].ToString();
            }
        }

        string sWrongParams = "Error: [" + sMessage + "] for Event Type: [" + eType.ToString() + "] and Parameters: [" + sParams + "]";
        LogWarning(sWrongParams);
    }

    /// <summary>
    /// Casts such as (int)vParams[1] unbox, so the argument must be a boxed int; a long or a string
    /// throws InvalidCastException. Single.Parse throws on text that is not a number. Event types
    /// not handled below send nothing and log nothing.
    /// </summary>
    public virtual void RegisterEvent(RenrenorAnalyticsEventType eType, params System.Object[] vParams)
    {

        if (eType == RenrenorAnalyticsEventType.Business)
        {
            // Five parameters are currency, amount, item type, item id and cart type; seven add
            // receipt and signature for the Google Play call.
            if (vParams.Length == 5)
            {
                GameAnalytics.NewBusinessEvent
                    (
                        vParams[0].ToString(),
                        (int)vParams[1],
                        vParams[2].ToString(),
                        vParams[3].ToString(),
                        vParams[4].ToString()
                    );
            }
            else if (vParams.Length == 7)
            {
                GameAnalytics.NewBusinessEventGooglePlay
                    (
                        vParams[0].ToString(),
                        (int)vParams[1],
                        vParams[2].ToString(),
                        vParams[3].ToString(),
                        vParams[4].ToString(),
                        vParams[5].ToString(),
                        vParams[6].ToString()
                    );
            }
            else
            {
                PrintRegisterEventMessage("Number of params doesnt' match", eType, vParams);
            }
        }
        else if (eType == RenrenorAnalyticsEventType.Design)
        {
            // One parameter is the event id; a second one is sent as a float parsed from its
            // string form.
            if (vParams.Length == 1)
            {
                GameAnalytics.NewDesignEvent(vParams[0].ToString());
            }
            else if (vParams.Length == 2)
            {
                GameAnalytics.NewDesignEvent(vParams[0].ToString(), Single.Parse(vParams[1].ToString()));
            }
            else
            {
                PrintRegisterEventMessage("Number of params doesnt' match", eType, vParams);
            }
        }
        else if (eType == RenrenorAnalyticsEventType.Progression)
        {
            // The status comes first. With three or more parameters the last one is an integer
            // score and the strings in between are progression levels; for example, four
            // parameters give status, two levels and a score.
            if (vParams.Length == 2)
            {
                GameAnalytics.NewProgressionEvent
                    (
                        (GAProgressionStatus)(vParams[0]),
                        vParams[1].ToString()
                    );
            }
            else if (vParams.Length == 3)
            {
                GameAnalytics.NewProgressionEvent
                    (
                       (GAProgressionStatus)(vParams[0]),
                        vParams[1].ToString(),
                        (int)vParams[2]
                    );

            }
            else if (vParams.Length == 4)
            {
                GameAnalytics.NewProgressionEvent
                    (
                       (GAProgressionStatus)(vParams[0]),
                        vParams[1].ToString(),
                        vParams[2].ToString(),
                        (int)vParams[3]
                    );
            }
            else if (vParams.Length == 5)
            {
                GameAnalytics.NewProgressionEvent
                    (
                       (GAProgressionStatus)(vParams[0]),
                        vParams[1].ToString(),
                        vParams[2].ToString(),
                        vParams[3].ToString(),
                        (int)vParams[4]
                    );
            }
            else
            {
                PrintRegisterEventMessage("Number of params doesnt' match", eType, vParams);
            }
        }
        else if (eType == RenrenorAnalyticsEventType.Error)
        {
            // Expects a severity enum value followed by the message.
            if (vParams.Length == 2)
            {
                GameAnalytics.NewErrorEvent
                    (
                        (GAErrorSeverity)(vParams[0]),
                        vParams[1].ToString()
                    );
            }
            else
            {
                PrintRegisterEventMessage("Number of params doesnt' match", eType, vParams);
            }
        }
        else if (eType == RenrenorAnalyticsEventType.Resource)
        {
            // Expects flow type, currency, amount, item type and item id. A currency or item type
            // not yet in the SDK settings is added there first, so new values are registered at
            // runtime as they appear.
            if (vParams.Length == 5)
            {
                string sResourceCurrency = vParams[1].ToString();
                if (!GameAnalytics.SettingsGA.ResourceCurrencies.Contains(sResourceCurrency))
                {
                    GameAnalytics.SettingsGA.ResourceCurrencies.Add(sResourceCurrency);
                }

                string sItemType = vParams[3].ToString();
                if (!GameAnalytics.SettingsGA.ResourceItemTypes.Contains(sItemType))
                {
                    GameAnalytics.SettingsGA.ResourceItemTypes.Add(sItemType);
                }

                GameAnalytics.NewResourceEvent
                    (
                        (GAResourceFlowType)(vParams[0]),
                        sResourceCurrency,
                        Single.Parse(vParams[2].ToString()),
                        sItemType,
                        vParams[4].ToString()
                    );
            }
            else
            {
                PrintRegisterEventMessage("Number of params doesnt' match", eType, vParams);
            }
        }
    }

    /// <summary>
    /// Logs every registered item type, then every currency, including those added at runtime by
    /// resource events.
    /// </summary>
    public void DumpSetup()
    {
        foreach (var type in GameAnalytics.SettingsGA.ResourceItemTypes)
        {
            Log("ResourceItemTypes:" + type);
        }

        foreach (var cur in GameAnalytics.SettingsGA.ResourceCurrencies)
        {
            Log("ResourceCurrencies:" + cur);
        }
    }

    private static void Log(string msg)
    {
        Debug.Log("[RenrenorGameAnalyticsImplementation]" + msg);
    }

    private static void LogWarning(string msg)
    {
        Debug.LogWarning("[RenrenorGameAnalyticsImplementation]" + msg);
    }

    private static void LogError(string msg)
    {
        Debug.LogError("[RenrenorGameAnalyticsImplementation]" + msg);
    }

    public void RegisterPurchase(string sCurrency, int iAmount, string sItemType, string sItemId, string sCartType, string sReceipt, string sSignature, string sDeveloperPayload, string sPurchaseError)
    {
        // The package prefix is removed, so "com.solmeviogames.pooks.gems" is reported as "gems".
        sItemId = sItemId.Replace("com.solmeviogames.pooks.", string.Empty);
        // Without both receipt and signature, the plain business event is sent; with both, the
        // Google Play variant receives them. sPurchaseError appears only in the log line.
        if (string.IsNullOrEmpty(sReceipt) || string.IsNullOrEmpty(sSignature))
        {
            GameAnalytics.NewBusinessEvent(sCurrency, iAmount, sItemType, sItemId, sCartType);

            Log("RegisterPurchase(" + sCurrency + ", " + iAmount + "," + sItemType + "," + sItemId + "," + sCartType + ")");
        }
        else
        {
            GameAnalytics.NewBusinessEventGooglePlay(sCurrency, iAmount, sItemType, sItemId, sCartType, sReceipt, sSignature);

            Log("RegisterPurchase(" + sCurrency + ", " + iAmount + "," + sItemType + "," + sItemId + "," + sCartType + "," + sReceipt + "," + sSignature + "," + sPurchaseError + ")");
        }
    }
    #endregion



}
