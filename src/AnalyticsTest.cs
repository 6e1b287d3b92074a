/*
 * Draws a column of test buttons every GUI pass. The last three each send a fixed, colon-separated
 * design event through RenrenorDirect.AnalyticsManager.RegisterEvent when clicked.
 */
using UnityEngine;

public class AnalyticsTest : MonoBehaviour {

    private void OnGUI()
    {
        int iYCounter = 0;
        int iXPos = 0;
        int iWidth = 220;
        int iHeight = 30;

        // iYCounter++ moves each button 50 pixels below the previous one, starting at y 20. The
        // first button uses counter 0 (y 20) and the fourth uses 3 (y 170).
        if (GUI.Button(new Rect(iXPos, iYCounter++ * 50 + 20, iWidth, iHeight), "Spent Gem"))
        {
        }

        if (GUI.Button(new Rect(iXPos, iYCounter++ * 50 + 20, iWidth, iHeight), "Get Gem"))
        {
        }

        if (GUI.Button(new Rect(iXPos, iYCounter++ * 50 + 20, iWidth, iHeight), "BUY Gem"))
        {
        }

        if (GUI.Button(new Rect(iXPos, iYCounter++ * 50 + 20, iWidth, iHeight), "Design event test"))
        {
            // GUI.Button returns true only for the click itself, so each click registers one
            // event.
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Design, "Tutorial:Step01:Start");
        }

        if (GUI.Button(new Rect(iXPos, iYCounter++ * 50 + 20, iWidth, iHeight), "Design event test2"))
        {
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Design, "Tutorial:Step01:Finish");
        }


        if (GUI.Button(new Rect(iXPos, iYCounter++ * 50 + 20, iWidth, iHeight), "Design event test3"))
        {
            RenrenorDirect.AnalyticsManager.RegisterEvent(RenrenorAnalyticsEventType.Design, "SocialFlow:Home:SendEnergy");
        }
    }
}
