/*
 * Draws a two-column on-screen panel of cheat buttons and a script evaluator for testers. Update
 * flips the shared show flag, and OnGUI draws only while it is set: the left column changes
 * progress, powerups, lives and coins through PlayerStatus, and the right column clears the
 * asset-bundle cache, completes tutorials and hosts DrawEval. The evaluator keeps its input and
 * output text in fields, so both persist from one frame to the next.
 */
using System;
using UnityEngine;
using Pooks;

/// <summary>
/// On-screen tester panel, toggled by a key or by holding three or more touches; both Update and
/// OnGUI compile away unless RENRENOR_DEBUG is defined.
/// </summary>
public class DebugOptions : MonoBehaviour
{
    [SerializeField]
    public KeyCode toggleKey = KeyCode.F1;
    private bool show = false;
    private float update_timer = 0;
    /// <summary>
    /// Seconds that three or more touches must be held before the panel flips.
    /// </summary>
    private float TIME = 2f;

    [System.Diagnostics.Conditional ("RENRENOR_DEBUG")]
    void Update()
    {
        if (Input.GetKeyDown(toggleKey))
        {
            show = !show;
        }
        // The timer flips the panel every 2 seconds while the touches stay down. It is not cleared
        // when fewer than three touches remain, so time from separate holds adds up.
        if (Input.touchCount >= 3){
            update_timer += Time.deltaTime;
            if (update_timer >= TIME){
                show = !show;
                update_timer = 0.0f;
            }
        } 
    }

    [System.Diagnostics.Conditional ("RENRENOR_DEBUG")]
    void OnGUI()
    {
        if (!show)
            return;

        // A lower depth draws this GUI in front of GUI with higher depth values.
        GUI.depth = -1;

        // The left column takes the left half of the screen, 10 pixels down. The second column
        // below uses the right half.
        Rect rect = new Rect(0, 10, Screen.width / 2, Screen.height);
        GUI.Box(rect, string.Empty);
        GUILayout.BeginArea(rect);

        // Each button is a tenth of the column height, so ten buttons fill a column.
        GUILayoutOption height = GUILayout.Height(rect.height / 10.0f);
        
        if (GUILayout.Button("Unlock all books", height))
        {
            int MAX_LEVELS_PER_BOOK = 12;
            for (int i = 1; i <= 6; i++){
                PlayerStatus.Instance.SaveUnblockedBook(i);
                for (int j = 1; j <= MAX_LEVELS_PER_BOOK; j++) {
                    // Levels are numbered across 6 books of 12: book 3, level 5 gives 12 * 2 + 5 =
                    // 29.
                    int levelId = MAX_LEVELS_PER_BOOK * (i-1) + j;
                    PlayerStatus.Instance.AddStars(i, levelId, 4);
                    PlayerStatus.Instance.SaveUnblockedLevel(levelId);
                    PlayerStatus.Instance.SaveScorePerLevel(levelId, 9999);
                }    
            }
            PlayerStatus.Instance.SaveCheat(1);
            PlayerStatus.Instance.SetPlayerCurrency(9999);
        }

        if (GUILayout.Button("Remove all powerups", height))
        {
            var powerups = Enum.GetValues(typeof(Pooks.PowerupType)) as Pooks.PowerupType[];
            for(int i = 0; i < powerups.Length; ++i){
                string powerupName = powerups[i].ToString();
                // Only enum members whose names are all upper case (MOVES, SHUFFLE and the like)
                // are treated as one-shot powerups here. Mixed-case members such as ShufflePvp are
                // skipped.
                if(powerupName.ToUpper() == powerupName)
                {
                    PlayerStatus.Instance.SetPowerup(powerupName, 0, 1);
                    PlayerStatus.Instance.SetPowerupAvailable(powerupName, false);
                }
            }

            Solmevio.RenrenorEval.Eval("TutorialHelper.UnequipAllPowerups();");
        }

        if (GUILayout.Button("Unlock all powerups", height))
        {
            var powerups = Enum.GetValues(typeof(Pooks.PowerupType)) as Pooks.PowerupType[];
            for (int i = 0; i < powerups.Length; ++i){
                Pooks.PowerupType powerupEnum = powerups[i];
                string powerupName = powerups[i].ToString();
                int powerUpTypeId = (int)powerupEnum;
                // Every enum member gets the maximum quantity with 1 as the third argument. The
                // PVP loop below replaces that argument for PVP powerups.
                PlayerStatus.Instance.SetPowerup(powerupName, Quantity.MAX_QUANTITY, 1);

                //Desbloqueia os OneShot
                if(powerupName.ToUpper() == powerupName)
                {
                    PlayerStatus.Instance.SetPowerupAvailable(powerupName, true);
                }
            }

            //Desbloqueia todos os Powerups PVP
            Pooks.PowerupPvpData[] powerupsPvp = GamedataReaderUtility.GetPowerupPvpDataAll();
            for(int i = 0; i < powerupsPvp.Length; i++)
            {
                Pooks.PowerupType powerupPVPType = powerupsPvp[i].GetPowerupType();
                string powerupPVPName = powerupPVPType.ToString();
                int quantidade = PlayerStatus.Instance.GetPowerupQuantity(powerupPVPName);
                int unlockStage = powerupsPvp[i].GetUnlockStage();

                // Rewrites each PVP powerup with the quantity just stored, passing the unlock
                // stage from game data as the third argument in place of the 1 used above.
                PlayerStatus.Instance.SetPowerup(powerupPVPName, quantidade, unlockStage);
            }

            RefreshFindMatchPppup();
        }

        if(GUILayout.Button("Get 99 Lives", height))
        {
            PlayerStatus.Instance.AddEnergy(99);
        }

        if(GUILayout.Button("Remove 99 Lives", height))
        {
            PlayerStatus.Instance.ConsumeEnergy(99);
        }

        if(GUILayout.Button("Add 1000 Coins", height))
        {
            PlayerStatus.Instance.AddCurrency(1000);
        }

        if(GUILayout.Button("Remove 1000 Coins", height))
        {
            PlayerStatus.Instance.SubtractCurrency(1000, false);
        }
        
        GUILayout.EndArea();

        rect = new Rect(Screen.width/2, 10, Screen.width / 2, Screen.height);
        GUI.Box(rect, string.Empty);
        GUILayout.BeginArea(rect);

        // The label shows the current downloaded-bundle size from GameAssetBundles.
        if( GUILayout.Button("Clear Bundle Cache\n("+GameAssetBundles.GetDownloadSize()+");", height) ) {
            GameAssetBundles.ClearDownloaded();
        }

        if( GUILayout.Button("Complete All tutorial", height) ) {
            Solmevio.RenrenorEval.Eval("TutorialHelper.SetCompletedAll(true);");
            Tutorial.End();
        }

        DrawEval(height);

        GUILayout.EndArea();
    }

    protected string m_sCommandInput = string.Empty;
    protected string m_sCommandOutput = string.Empty;

    protected void DrawEval(GUILayoutOption pHeight)
    {
        GUILayout.Box("Eval:");
        // IMGUI returns the edited text, so assigning it back each frame is what keeps the typed
        // command.
        m_sCommandInput = GUILayout.TextArea(m_sCommandInput, pHeight);
        GUILayout.BeginHorizontal();
        if( GUILayout.Button("Eval", pHeight) ) {
            object oRes = Solmevio.RenrenorEval.Eval(m_sCommandInput);
            if(oRes != null)
                m_sCommandOutput = oRes.ToString();
            else
                m_sCommandOutput = "(null)";
        }
        if( GUILayout.Button("Eval (Debug)", pHeight) ) {
            Solmevio.RenrenorEval.EvalResult oRes = Solmevio.RenrenorEval.EvalDebug(m_sCommandInput);
            if(oRes == null)
                m_sCommandOutput = "(null)";
            else
            {
                if(oRes.GetOutput() == null)
                    m_sCommandOutput = "(null)";
                else
                    m_sCommandOutput = oRes.GetOutput().ToString();

                // The debug variant appends the total execution time that EvalResult reports.
                m_sCommandOutput += "\n(Executed in "+oRes.GetExecutionTimeTotal()+"ms)";
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.Box("Eval Output:");
        GUILayout.TextArea(m_sCommandOutput);
    }

    public void RefreshFindMatchPppup()
    {
        UIFindMatch popup = Solmevio.NGUI.UIPopupManager.GetPopup<UIFindMatch>(true);
        // The popup is refreshed only when it exists and is open, so its lists show the powerups
        // just unlocked.
        if(popup != null && popup.IsOpen() == true)
        {            
            popup.RefreshAll();
        }   
    }

    void Log(string sMsg)
    {
	}
}
