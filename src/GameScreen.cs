/*
 * Game screen controller that handles pausing, background and world music selection, the focus
 * overlay and the player's currency label. Awake subscribes to balance changes and to the
 * exit-stage trigger. OnExitStage removes both subscriptions, unregisters this screen and the game
 * over screen from the screen manager, then destroys both. Pause state is pushed into the
 * GameBoard through SetPause. UnpauseGame keeps the board paused while a tutorial or the objective
 * popup is showing.
 */
using System;
using UnityEngine;
using Hive;
using Pooks;

public class GameScreen : BaseScreen
{
    [SerializeField] private TextMesh goalLabel;
    [SerializeField] private GameObject pausePopUp;
    [SerializeField] private GameObject gameOverScreen;

    [SerializeField] private GameObject[] m_lBackgrounds;
    [SerializeField] private Transform backgroundContainer;

    [SerializeField] private GameObject focusPotionTileOverlay;
    [SerializeField] private GameBoard gameBoard;

    [SerializeField] private GameObject totalCurrencyGameObject;
    [SerializeField] private ScoreCountAnimation totalCurrencyLabel;
    /// <summary>
    /// Target x and y scale the currency label tweens to when shown; z always tweens to 1.
    /// </summary>
    [SerializeField] private float totalCurrencyOriginalScale = 0.62f;
    [SerializeField] private float totalCurrencyScaleTime = 0.5f;

    [SerializeField] public PopupObjective popupObjective;
    [SerializeField] private PopupObjectiveComplete popupObjectiveComplete;
    [SerializeField] private TutorialManager tutorialManager;

    private GameObject m_pBackground;
    /// <summary>
    /// Cached in Awake; used as the object to destroy on exit and as the target iTween sends
    /// UpdateColor to.
    /// </summary>
    private GameObject m_pGameObject;

    public void Awake()
    {
        // The label only takes the new balance; the amount added is ignored here.
        PlayerStatus.Instance.OnPlayerBalanceChanged += OnPlayerCurrencyChanged;
        PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ExitStage, OnExitStage, 0);

        m_pGameObject = gameObject;
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background; the pause screen opens only
    /// if the board currently accepts input.
    /// </summary>
    public void OnApplicationPause(bool didPause)
    {
        // the game is paused while in background
        if (didPause && GameBoard.Instance.InputEnabled)
        {
            Singleton<Screens>.Instance.OpenPause();
        }
    }

    /// <summary>
    /// Subscriptions are removed before the objects are destroyed, so no trigger or balance
    /// callback reaches a destroyed screen.
    /// </summary>
    private void OnExitStage(Solmevio.Trigger.RenrenorTriggerEvent pEvent)
    { 
        Solmevio.Trigger.RenrenorTriggerManager.RemoveEvent( this );
        PlayerStatus.Instance.OnPlayerBalanceChanged -= OnPlayerCurrencyChanged;

        Singleton<ScreenManager>.Instance.RemoveScene(gameOverScreen);
        Singleton<ScreenManager>.Instance.RemoveScene(m_pGameObject);

        Destroy(m_pGameObject);
        Destroy(gameOverScreen);
    }

    public bool IsTutorialOpen()
    {
        return TutorialManager.IsTutorialOpen;
    }

    private void OnPlayerCurrencyChanged(int newValue, int currencyAdded)
    {
        totalCurrencyLabel.SetCurrentValue(newValue);
    }

    void OnEnable()
    {
        // Runs on every enable, so the Screens singleton is handed this screen's game over object
        // each time it becomes active.
        Singleton<Screens>.Instance.SetGameOverScreen(gameOverScreen);
    }

    public void ShowPopupObjective(GameMode gameMode, Action callback)
    {
        popupObjective.Show(gameMode, callback);
    }

    public void ShowPopupObjectiveComplete(Action callback)
    {
        popupObjectiveComplete.Show(callback);
    }

    public void ShowPausePopUp()
    {
        Debug.Log("ShowPausePopUp");
        // Acts as a toggle: a hidden popup is shown and the board paused; a visible one is hidden
        // and the board resumed, without the tutorial and objective checks that UnpauseGame makes.
        if (!pausePopUp.activeSelf)
        {
        pausePopUp.SetActive(true);
            if (gameBoard != null) gameBoard.SetPause(true);
        }
        else
        {
            pausePopUp.SetActive(false);
            if (gameBoard != null) gameBoard.SetPause(false);
        }
    }

    /// <summary>
    /// Hides every built-in background, then shows the one at the given index. Any ID outside the
    /// array is loaded from asset bundles instead: with three built-in backgrounds, ID 1 activates
    /// m_lBackgrounds[1] and ID 4 goes to GameAssetBundles.
    /// </summary>
    public void SetGameBackground( int iBackgroundID )
    {
        for ( int iIdx = 0; iIdx < m_lBackgrounds.Length; ++iIdx )
        {
            GameObject pBackground = m_lBackgrounds[iIdx];
            pBackground.SetActive( false );
        }
      
        if ( iBackgroundID < 0 || iBackgroundID >= m_lBackgrounds.Length )
        {
            GameObject pSpawnedBackground = GameAssetBundles.LoadBackground( iBackgroundID );
            if ( pSpawnedBackground != null )
            {
                // The loaded prefab is copied, and the copy is placed under the same parent as the
                // built-in backgrounds.
                GameObject pBackgroundGameObject = (GameObject) Instantiate( pSpawnedBackground );

                // Parent 
                Transform backgroundTransform = pBackgroundGameObject.transform;
                Transform boardTransform = pSpawnedBackground.transform;
                backgroundTransform.parent = m_lBackgrounds[0].transform.parent;
                // Local values are copied after reparenting, so the prefab's own local transform
                // is kept relative to the new parent.
                backgroundTransform.localPosition = boardTransform.localPosition;
                backgroundTransform.localEulerAngles = boardTransform.localEulerAngles;
                backgroundTransform.localScale = boardTransform.localScale;
            }
        }
        else
        {
            // In this branch the ID is already between 0 and Length - 1, so the clamp leaves it
            // unchanged.
            int iBckIdx = Mathf.Clamp( iBackgroundID, 0, m_lBackgrounds.Length );
            GameObject pBackground = m_lBackgrounds[ iBckIdx ];
            pBackground.SetActive( true );
        }

        
        // Music is picked by ID in both branches: IDs 0–2 play World1, 3–5 play World2, and any
        // other ID only logs a warning.
        switch (iBackgroundID)
        {
            case 0:
            case 1:
            case 2:
                SoundManager.PlayBGMWorld1();
                break;
            case 3:
            case 4:
            case 5:
                SoundManager.PlayBGMWorld2();
                break;
            default:
                Debug.LogWarning("#BGM NOT SELECTED: PLEASE SELECT A BGM TO PLAY FOR " + (BackgroundType)iBackgroundID);
                break;
        }
    }

    public void ShowFocusPotionTileOverlay(Vector3 position)
    {
        
        focusPotionTileOverlay.SetActive(true);
        // Only x and y follow the tile, so the overlay keeps its own depth.
        focusPotionTileOverlay.transform.position = new Vector3(position.x, position.y, focusPotionTileOverlay.transform.position.z);

        // Fades from transparent black to about 55% alpha over half a second; on each tween update
        // iTween calls UpdateColor on this screen's object.
        iTween.ValueTo(focusPotionTileOverlay.gameObject, iTween.Hash(
                          "from", new Color(0.0f, 0.0f, 0.0f, 0.0f),
                          "to", new Color(0.0f, 0.0f, 0.0f, 0.549019608f),
                          "time", 0.5f,
                          "onupdate", "UpdateColor",
                          "onupdatetarget", m_pGameObject
                          ));
    }

    public void SetFocusPotionOverlayScale(float scale)
    {
        focusPotionTileOverlay.transform.localScale = new Vector3(scale, scale, scale);
    }

    public void HideFocusPotionTileOverlay(float time = 0.5f)
    {
        focusPotionTileOverlay.SetActive(false);
    }

    /// <summary>
    /// Each child of the overlay is expected to have a SpriteRenderer; they all get the same
    /// tweened color.
    /// </summary>
    void UpdateColor(Color color)
    {
        for (int i = 0; i < focusPotionTileOverlay.transform.childCount; i++)
        {
            focusPotionTileOverlay.transform.GetChild(i).GetComponent<SpriteRenderer>().color = color;
        }
    }

    internal void PauseGame()
    {
        if (gameBoard != null)
        {
            gameBoard.SetPause(true);
        }
    }

    internal void UnpauseGame()
    {
        // Resuming is withheld while a tutorial is open or the objective popup is active, so those
        // keep the board paused.
        if (gameBoard != null && !IsTutorialOpen() && !popupObjective.isActiveAndEnabled)
        {
            gameBoard.SetPause(false);
        }
    }

    public void ShowTotalCurrencyLabel()
    {
        // Starts from zero so the label pops in from nothing to its configured scale.
        totalCurrencyGameObject.transform.localScale = Vector3.zero;
        iTween.ScaleTo(totalCurrencyGameObject,
                      iTween.Hash("x", totalCurrencyOriginalScale, "y", totalCurrencyOriginalScale, "z", 1, "time", totalCurrencyScaleTime));
    }

    public void HideTotalCurrencyLabel()
    {
        // The label is invisible at once; the tween that follows keeps it at zero.
        totalCurrencyGameObject.transform.localScale = Vector3.zero;
        iTween.ScaleTo(totalCurrencyGameObject,
                       iTween.Hash("scale", Vector3.zero, "time", totalCurrencyScaleTime));
    }

    public void UpdateTotalCurrency()
    {
        // Reads the balance directly, for callers that need the label refreshed outside the
        // balance-changed event.
        totalCurrencyLabel.SetCurrentValue(PlayerStatus.Instance.GetPlayerCurrency());
    }

    public TutorialManager TutorialManager { get { return tutorialManager; } }
}
