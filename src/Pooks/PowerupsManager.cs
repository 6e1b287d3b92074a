/*
 * Manages the set of Powerup components found under this object: it records which ones are
 * running, locks board input while one runs, lays docked powerups out in a centred row and
 * rescales the panel to the screen's aspect ratio. Activation state is split between a fixed
 * number of slots for lifetime powerups and a single casting slot, and both are filled and emptied
 * only through trigger events subscribed in OnEnable. A restart event is deferred to Update, which
 * turns the GameObject off and on so that OnDisable and OnEnable clear all of that state. It also
 * serves shop and game-over lookups, and PvP superpower unlock queries against PlayerStatus and
 * the game data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Anima;
using Facebook.Unity;
using Gartetec;

namespace Pooks
{
    public class PowerupsManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake, or found on demand by Instance when still null.
        /// </summary>
        private static PowerupsManager _instance = null;

        [SerializeField]
        private tk2dTextMesh m_pHelpText;

        /// <summary>
        /// Filled in Awake from GetComponentsInChildren, so it holds only children active at that
        /// moment, in hierarchy order; every lookup below returns the first match in this order.
        /// </summary>
        private Powerup[] m_lPowerups;

        /// <summary>
        /// Aspect ratio targetted.
        /// </summary>
        [SerializeField]
        private int m_iTargetAspectWidth = 10;

        /// <summary>
        /// Aspect ratio.
        /// </summary>
        [SerializeField]
        private int m_iTargetAspectHeight = 16;

        /// <summary>
        /// Reference scale.
        /// </summary>
        [SerializeField]
        private Vector3 m_vTargetLocalScale = new Vector3(125, 125, 1);

        /// <summary>
        /// Shop panel that both OpenAcquirePowerup methods configure and hand back to the caller.
        /// </summary>
        [SerializeField]
        private AcquirePowerups m_pAcquirePowerups;

        /// <summary>
        /// The minimum distance between each powerup when docked.
        /// </summary>
        [SerializeField]
        private float m_fMinDistanceBetweenPowerups = 1.5f;

        /// <summary>
        /// The maximum number of powers that can be activated at the same time.
        /// </summary>
        [SerializeField]
        private int m_iMaxActivePowers = 1;

		/// <summary>
		/// Static, so it is loaded once on the first OnEnable and shared by every instance;
		/// IsSuperPowerUnlocked reads it and needs that load to have happened.
		/// </summary>
		private static PowerupPvpData[] m_vPowerUpsData;
		/// <summary>
		/// Configurable initialize tweenings
		/// </summary>
		[SerializeField]
		protected Vector3 m_pEnterScale = new Vector3(0.5f, 0.5f, 0.5f);
		[SerializeField]
		protected AnimParameters m_pEnterScaleParams = new AnimParameters(0.5f, EaseType.CubeOut);
		[SerializeField]
		protected Vector3 m_pEndScale = Vector3.one;
		[SerializeField]
		protected AnimParameters m_pEndScaleParams = new AnimParameters(0.5f, EaseType.CubeOut);

		/// <summary>
		/// Track the active powerups, maximum number of active powerups will be defined by m_iMaxActivePowers
		/// </summary>
		private PowerupType?[] m_eActivePowerups = null;

		/// <summary>
		/// The casting powerup will stop all other powerups if not null.
		/// </summary>
		private PowerupType? m_eCastingPowerup = null;

		/// <summary>
		/// Cached in Awake so that Update can toggle this object's active state on restart.
		/// </summary>
		private GameObject m_pGameObject;
		/// <summary>
		/// Set by the restart event and consumed on the next Update, so the reset runs in the
		/// update loop instead of during event dispatch.
		/// </summary>
		private bool m_bRestart;

		/// <summary>
		/// Takes the DisableInputOnActivation value of the most recently activated powerup; only
		/// the end of a casting powerup and a restart set it back to false.
		/// </summary>
		private bool m_bLockBoardInput = false;
        private PowerupType? m_ePowerupToUnlock;

        #region Singleton
        /// <summary>
        /// Returns the cached instance, or searches the scene with FindObjectOfType; the result is
        /// null when no active PowerupsManager exists.
        /// </summary>
        public static PowerupsManager Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = GameObject.FindObjectOfType<PowerupsManager>();
                }

                return _instance;
            }
        }
        #endregion

        #region Properties
        public PowerupType? CastingPowerupType
        {
            get { return m_eCastingPowerup; }
        }

        public bool bBlockingPowerupEnabled
        {
            get; private set;
        }

        /// <summary>
        /// Set to true on powerup activation (to silence other powerups)
        /// </summary>
        public bool bSilencePowerupEnabled { get; set; }
        #endregion

        #region Powerups
        public void EnableBlockingMode(bool bValue)
        {
            bBlockingPowerupEnabled = bValue;
        }

        /// <summary>
        /// Looks only at the lifetime slots, so it returns false for the current casting powerup;
        /// the slots array is null after OnDisable, so this must be called while the component is
        /// enabled.
        /// </summary>
        public bool IsPowerActive(PowerupType eType)
        {
            for (int i = 0; i < m_eActivePowerups.Length; ++i)
            {
                if (m_eActivePowerups[i] == eType)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// True while any lifetime slot is empty; with the default m_iMaxActivePowers of 1, one
        /// running lifetime powerup fills the only slot. The casting slot is not counted.
        /// </summary>
        public bool CanActivateMorePowers()
        {
            for (int i = 0; i < m_eActivePowerups.Length; ++i)
            {
                if (m_eActivePowerups[i] == null)
                {
                    return true;
                }
            }
            return false;
        }

        public bool LockBoardMovement
        {
            get { return m_bLockBoardInput; }
        }

        /// <summary>
        /// Specify what powerup must be unlock (if not set as available) when playing on tutorial
        /// </summary>
        /// <value>The powerup to unlock.</value>
        public PowerupType? PowerupToUnlock
        {
            get { return m_ePowerupToUnlock; }
            // Re-docks the enabled powerups plus the one to unlock, so a disabled tutorial powerup
            // still gets a place in the row; setting null docks only the enabled ones. Unlike
            // SetVisibleAll, this list is not sorted and keeps hierarchy order.
            set
            {
                m_ePowerupToUnlock = value;
                List<Powerup> lActivePowerups = new List<Powerup>();
                for (int i = 0; i < m_lPowerups.Length; ++i)
                {
                    var pPowerup = m_lPowerups[i];
                    if (pPowerup.enabled || (pPowerup.Type == m_ePowerupToUnlock))
                    {
                        lActivePowerups.Add(pPowerup);
                    }
                }
                DockPowerups(lActivePowerups);
            }
        }

        public Vector3 EnterScale
        {
            get { return m_pEnterScale; }
        }

        public AnimParameters EnterScaleParams
        {
            get { return m_pEnterScaleParams; }
        }

        public Vector3 EndScale
        {
            get { return m_pEndScale; }
        }

        public AnimParameters EndScaleParams
        {
            get { return m_pEndScaleParams; }
        }

        /// <summary>
        /// On pause, cancels whatever is running and returns the player to the pause screen with
        /// input restored under the powerup's name.
        /// </summary>
        public void OnApplicationPause(bool didPause)
        {
            if (didPause)
            {
                for (int i = 0; i < m_eActivePowerups.Length; ++i)
                {
                    if (m_eActivePowerups[i].HasValue)
                    {
                        var ePowerup = m_eActivePowerups[i].Value;
                        // Passing false keeps the availability check, so a running powerup that is
                        // not available in the current game mode is not cancelled.
                        Powerup pPowerup = GetPowerup(ePowerup, false);
                        if (pPowerup != null)
                            pPowerup.CancelPowerup();

                        // The pause screen is opened only when the last slot is occupied; with the
                        // default single slot this is slot 0.
                        if (i == m_eActivePowerups.Length - 1)
                        {
                            Singleton<Screens>.Instance.EnableInput(true, ePowerup.ToString());
                            Singleton<Screens>.Instance.OpenPause();
                        }
                    }
                }

                if (m_eCastingPowerup.HasValue)
                {
                    var ePowerup = m_eCastingPowerup.Value;

                    Powerup pPowerup = GetPowerup(ePowerup, false);
                    if (pPowerup != null)
                        pPowerup.CancelPowerup();

                    Singleton<Screens>.Instance.EnableInput(true, ePowerup.ToString());
                    Singleton<Screens>.Instance.OpenPause();
                }
            }
        }

        #endregion
        #region Logic

        /// <summary>
        /// Sets the enabled flag on every powerup, then sorts and docks the enabled ones; when
        /// hiding, the list is empty, DockPowerups does nothing and positions stay as they were.
        /// </summary>
        public void SetVisibleAll(bool enabled)
        {
            var activePowerups = new List<Powerup>();
            for (int i = 0; i < m_lPowerups.Length; ++i)
            {
                var powerup = m_lPowerups[i];
                powerup.enabled = enabled;

                if (powerup.enabled)
                    activePowerups.Add(powerup);
            }
            SortPowerupOrder(activePowerups);
            DockPowerups(activePowerups);
        }

        /// <summary>
        /// Sorts the powerup order accordingly to our PvP preferences.
        /// </summary>
        /// <param name="lActivePowerups">Active powerups.</param>
        protected void SortPowerupOrder(List<Powerup> lActivePowerups)
        {
            // In network mode the order is the player's equipped order, e.g. equipped [C, A] gives
            // C index 0 and A index 1, so C is placed first. Every enabled powerup must be
            // equipped, or the dictionary lookup throws; if a type is equipped twice, its later
            // index wins.
            if (PooksUtility.IsNetworkMode())
            {
                var equippedPowerups = PlayerStatus.Instance.Data.GetPvpData().GetEquippedPowerupAll();
                var dPowerups = new Dictionary<PowerupType, int>(equippedPowerups.Length);
                for (int i = 0; i < equippedPowerups.Length; ++i)
                {
                    dPowerups[equippedPowerups[i]] = i;
                }
                lActivePowerups.Sort((Powerup x, Powerup y) => {
                    int indexX = dPowerups[x.Type];
                    int indexY = dPowerups[y.Type];
                    return indexX.CompareTo(indexY);
                });
            }
            else
            {
                // Outside network mode the order follows the PowerupType enum values.
                lActivePowerups.Sort((Powerup x, Powerup y) => {
                    return x.Type.CompareTo(y.Type);
                });
            }
        }

        /// <summary>
        /// Applies to every child powerup, whether available in the current mode or not.
        /// </summary>
        public void EnableInputAll(bool enableInput)
        {
            for (int i = 0; i < m_lPowerups.Length; ++i)
            {
                var powerup = m_lPowerups[i];
                powerup.InputEnabled = enableInput;
            }
        }

        /// <summary>
        /// Goes through the availability check, so a powerup that is not available in the current
        /// mode logs an error and is left unchanged.
        /// </summary>
        public void EnableInput(PowerupType type, bool enableInput)
        {
            Powerup pPowerup = GetPowerup(type);
            if(pPowerup != null)
            {
                pPowerup.InputEnabled = enableInput;
            } else
            {
                Debug.LogError("Calling an unavailable Powerup");
            }
        }

		/// <summary>
		/// Returns the first child of the given type, or null. With the availability check, a
		/// matching but unavailable powerup is skipped and the search goes on, so a later child of
		/// the same type can still match.
		/// </summary>
		public Powerup GetPowerup(PowerupType type, bool bIgnoreAvailability = false)
		{
            Powerup pRes = null;
            for (int i = 0; i < m_lPowerups.Length && (pRes == null); ++i)
			{
				var pPowerup = m_lPowerups[i];

                if (pPowerup.Type == type)
                {
                    if (bIgnoreAvailability)
                    {
                        pRes = pPowerup;
                    }
                    else if (pPowerup.IsAvailable(GameModeManager.Instance.CurrentGameMode.Id))
                    {
                        pRes = pPowerup;
                    }
                }
			}
			return pRes;
		}

		/// <summary>
		/// Awake runs before OnEnable, which the PowerupToUnlock setter needs because it iterates
		/// m_lPowerups.
		/// </summary>
		protected virtual void Awake()
		{
            if (_instance == null)
            {
                _instance = this;
            }

            m_lPowerups = GetComponentsInChildren<Powerup>();
            m_pGameObject = gameObject;
        }

        //Unity
        protected virtual void OnEnable()
        {
			// Each enable recreates the slots as empty, clears the casting powerup and re-docks
			// through the PowerupToUnlock setter before subscribing to events and starting the
			// scaling loop.
			if (m_vPowerUpsData == null) {
				m_vPowerUpsData = GamedataReaderUtility.GetPowerupPvpDataAll ();
			}
			m_eActivePowerups = new PowerupType?[m_iMaxActivePowers];
			m_eCastingPowerup = null;
			PowerupToUnlock = null;
            ResetHelpText();
			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.BeginActivatePowerup, OnPowerupActivated);
			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.EndActivatePowerup, OnPowerupDeactivated);
			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.CancelPowerup, OnPowerupDeactivated);
			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.RestartStage, OnRestart);
            PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnTutorialFinished, OnTutorialFinished);
			Solmevio.Trigger.RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameBoardInit, OnGameBoardInit);
            StartCoroutine(UpdateCoroutine());
        }

        /// <summary>
        /// Persists availability of the tutorial powerup under its enum name, then clears it, which
        /// re-docks the row without it.
        /// </summary>
        private void OnTutorialFinished(Solmevio.Trigger.RenrenorTriggerEvent pEvent)
        {
            if(Instance.PowerupToUnlock.HasValue)
            {
                PlayerStatus.Instance.SetPowerupAvailable(Instance.PowerupToUnlock.Value.ToString(), true);
                Instance.PowerupToUnlock = null;
            }
        }

        /// <summary>
        /// Toggling the object runs OnDisable and OnEnable again, which empties every slot, clears
        /// the casting and unlock state, re-subscribes events and restarts the scaling loop; help
        /// text and board lock are then cleared here.
        /// </summary>
        public void Update()
		{
			if (m_bRestart) 
			{
				if (m_pGameObject != null)
				{
					m_pGameObject.SetActive(false);
					m_pGameObject.SetActive(true);
				}
				ResetHelpText();
				m_bLockBoardInput = false;
				m_bRestart = false;
			}
		}
		        
		//RenrenorTrigger
		private void OnRestart(Solmevio.Trigger.RenrenorTriggerEvent pEvent)
		{
			m_bRestart = true;
		}

		/// <summary>
		/// Runs when the game board is initialised, marking powerups as networked in network mode.
		/// </summary>
		protected void OnGameBoardInit (Solmevio.Trigger.RenrenorTriggerEvent pEvent)
		{
			InitPowerups ();
		}

		private void ResetHelpText()
		{
            if(m_pHelpText != null)
            {
                m_pHelpText.text = string.Empty;
            }
        }
        
        /// <summary>
        /// Does nothing when no text mesh is assigned.
        /// </summary>
        public void UpdateHelpText(string sText)
        {
            if(m_pHelpText != null)
            {
                m_pHelpText.text = sText;
            }
        }

        /// <summary>
        /// Setting PowerupToUnlock to null here also re-docks; RemoveEvent(this) drops this
        /// object's handlers, and StopAllCoroutines ends the scaling loop.
        /// </summary>
        protected virtual void OnDisable()
        {
            m_eActivePowerups = null;
            m_eCastingPowerup = null;
            PowerupToUnlock = null;
            Solmevio.Trigger.RenrenorTriggerManager.RemoveEvent(this);
            StopAllCoroutines();
        }

        /// <summary>
        /// Routes by class: a PowerupWithLifetime takes the first free slot, and any other powerup
        /// becomes the single casting powerup and shows its help text. When no slot is free, or
        /// another powerup is already casting, it only logs and leaves the state unchanged.
        /// </summary>
        private void OnPowerupActivated(Solmevio.Trigger.RenrenorTriggerEvent obj)
        {
            if(obj.HasParam<Powerup>(0))
            {
                var pPowerup = obj.GetParam<Powerup>(0);
                bool bWithLifetime = pPowerup is PowerupWithLifetime;
                if(bWithLifetime)
                {
                    int iFreeSlot = -1;
                    for (int i = 0; i < m_eActivePowerups.Length; ++i)
                    {
                        if (m_eActivePowerups[i] == null)
                        {
                            iFreeSlot = i;
                            break;
                        }
                    }

                    if(iFreeSlot != -1)
                    {
                        m_eActivePowerups[iFreeSlot] = pPowerup.Type;
                        m_bLockBoardInput = pPowerup.DisableInputOnActivation;
                    }
                    else
                    {
                        Debug.LogError("Can't activate more powerups");
                    }
                }
                else
                {
                    if(m_eCastingPowerup == null)
                    {
                        m_eCastingPowerup = pPowerup.Type;
                        m_bLockBoardInput = pPowerup.DisableInputOnActivation;

						if(m_pHelpText != null)
                        {
							m_pHelpText.text = pPowerup.HelpText;
                        }
                    }
                    else
                    {
                        Debug.LogError("A powerup was already active");
                    }
                }
            }
            else
            {
                Debug.LogError("There is no Powerup on the event params");
            }
        }

        /// <summary>
        /// Handles both the end and cancel events. The casting powerup is checked first and clears
        /// the board lock and help text; otherwise the first slot holding the same type is emptied
        /// and the board lock is left as it was.
        /// </summary>
        private void OnPowerupDeactivated(Solmevio.Trigger.RenrenorTriggerEvent obj)
        {
            if (obj.HasParam<Powerup>(0))
            {
                var pPowerup = obj.GetParam<Powerup>(0);
                if(pPowerup.Type == m_eCastingPowerup)
                {
                    m_eCastingPowerup = null;
                    m_bLockBoardInput = false;
					ResetHelpText ();
					return;
                }

                for (int i = 0; i < m_eActivePowerups.Length; ++i)
                {
                    var type = m_eActivePowerups[i];
                    if(type.HasValue && (pPowerup.Type == m_eActivePowerups[i]))
                    {
                        m_eActivePowerups[i] = null;
                        return;
                    }
                }
                Debug.LogError("No powerup was active prior to the deactivation");
            }
            else
            {
                Debug.LogError("There is no Powerup on the event params");
            }
        }

        //Ienumerators
        protected IEnumerator UpdateCoroutine()
        {
            // Re-evaluated every 0.15 s so that resolution changes are picked up. Example: the
            // target is 10/16 = 0.625; a 1080x1920 screen gives 0.5625, InverseLerp gives 0.9, and
            // the scale becomes (112.5, 112.5, 0.9). Screens as wide as the target or wider keep
            // the full reference scale.
            while (enabled)
            {
                float targetRatio = (float)m_iTargetAspectWidth / m_iTargetAspectHeight;
                float screenRatio = (float)Screen.width / Screen.height;
                if (screenRatio < targetRatio)
                {
                    float targetScale = Mathf.InverseLerp(0, targetRatio, screenRatio);
                    transform.localScale = m_vTargetLocalScale * targetScale;
                }
                else
                {
                    transform.localScale = m_vTargetLocalScale;
                }
                yield return new WaitForSeconds(0.15f);
            }
        }

        /// <summary>
        /// Spreads the powerups evenly, centred on local x = 0, changing only x. Example: 3
        /// powerups with spacing 1.5 span 3 units and land at -1.5, 0 and 1.5; a single powerup
        /// uses step 1 and lerps between 0 and 0, so it sits at 0; an empty list is ignored.
        /// </summary>
        private void DockPowerups(List<Powerup> activePowerups)
        {
            if (activePowerups.Count > 0)
            {
                float powerupsDistance = m_fMinDistanceBetweenPowerups * (activePowerups.Count - 1);
                for (int i = 0; i < activePowerups.Count; ++i)
                {
                    float fStep = activePowerups.Count > 1 ? (float)i / (activePowerups.Count - 1) : 1;
                    var pPowerupPos = activePowerups[i].transform.localPosition;
                    pPowerupPos.x = Mathf.Lerp(-powerupsDistance / 2, powerupsDistance / 2, fStep);
                    activePowerups[i].transform.localPosition = pPowerupPos;
                }
            }
        }

        #endregion

        #region PowerupsShop

		/// <summary>
		/// Fills the shop panel with the powerup's own bulk quantity and price before returning it.
		/// </summary>
		public AcquirePowerups OpenAcquirePowerup(Powerup powerup)
		{
            m_pAcquirePowerups.Offer(powerup, powerup.BulkQuantity, powerup.PriceValue);
			return m_pAcquirePowerups;
		}

		public AcquirePowerups OpenAcquirePowerupGameOver(Powerup powerup, string loseReason)
		{
			m_pAcquirePowerups.OfferAnotherChance(powerup, loseReason);
			return m_pAcquirePowerups;
		}

        /// <summary>
        /// Returns the first child, in hierarchy order, that is available, usable and grants
        /// another chance for this lose reason; always null in network mode.
        /// </summary>
        public Powerup GetAnotherChance(string loseReason)
        {
            if (!PooksUtility.IsNetworkMode()) // PvP does not allow any extra life power
            {
                for (int i = 0; i < m_lPowerups.Length; ++i)
                {
                    var pPowerup = m_lPowerups[i];
                    if (pPowerup != null && pPowerup.IsAvailable(GameModeManager.Instance.CurrentGameMode.Id)
                        && pPowerup.CanUse() && pPowerup.GrantsAnotherChance(loseReason, GameModeManager.Instance.CurrentGameMode.Id))
                        return pPowerup;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetAnotherChance, this neither checks CanUse nor excludes network mode.
        /// </summary>
        public Powerup GetHighscoreRush(string loseReason)
        {
            for (int i = 0; i < m_lPowerups.Length; ++i)
            {
                var pPowerup = m_lPowerups[i];
                GameModeId currentID = GameModeManager.Instance.CurrentGameMode.Id;
                if (pPowerup != null && pPowerup.IsAvailable(currentID)
                    && pPowerup.GrantsHighscoreRush(loseReason, currentID))
                    return pPowerup;
            }
            return null;
        }
		/// <summary>
		/// Gets the available, not casting powerup.
		/// </summary>
		/// <param name="ePowerup">Powerup to search for</param>
		/// <returns>Not NULL if there's a valid powerup, NULL otherwise</returns>
		public Powerup ActivePowerupRemote(PowerupType ePowerup)
		{
			// Returns null while a casting powerup is running; otherwise it looks the powerup up
			// ignoring availability and activates it.
			Powerup pPowerup = null;

			//Only when no powerup is casting
            if (m_eCastingPowerup != null)
            {
                return pPowerup; 
            }

			pPowerup = GetPowerup(ePowerup, true);

			if(pPowerup != null)
			{
				pPowerup.Activate(true);
			}

			return pPowerup;
		}
        #endregion

		/// <summary>
		/// Only ever sets networked to true; outside network mode it leaves the powerups unchanged.
		/// </summary>
		protected void InitPowerups()
		{
            if(PooksUtility.IsNetworkMode())
            {
                for (int i = 0; i < m_lPowerups.Length; ++i)
                {
                    m_lPowerups[i].SetNetworked(true);
                }
            }
		}

        #region PvP

		/// <summary>
		/// Gets the unlocked super power, to show an superpower equiped (unique type) from superpowers. 
		/// </summary>
		/// <returns>The super power and type.</returns>
		/// <param name="iLevelPlayed">Level played to check if is unlocked super power.</param>
		public PowerupPvpData GetUnlockedSuperPower(int iLevelPlayed)
		{
			// Reads fresh data instead of the static cache. In the first pass, a superpower still
			// at level 1 or below whose unlock stage equals the level played is returned at once.
			PowerupPvpData[] vSuperPowersData = GamedataReaderUtility.GetPowerupPvpDataAll ();
			foreach (var superPower in vSuperPowersData) {
				int iLevelPowerUp = PlayerStatus.Instance.GetPowerupLevel (superPower.GetPowerupType ().ToString ());
				if (iLevelPowerUp <= 1) {
					int iStagePowerUp = superPower.GetUnlockStage ();
					if (iStagePowerUp == iLevelPlayed) {
						return superPower;
					}
				}
			}

			PowerupPvpData pSuperPowerSelected = null;
			foreach (var superPower in vSuperPowersData) {
				string sPowerUpName = superPower.GetPowerupType ().ToString ();
				int iLevelPowerUp = PlayerStatus.Instance.GetPowerupLevel (sPowerUpName);
				int iStagePowerUp = superPower.GetUnlockStage ();
				// Second pass, over superpowers whose stored level is below their unlock stage and
				// whose stage has been reached: one the player still holds has its level raised to
				// its unlock stage with its quantity kept, as a side effect. Among those with no
				// quantity left, the one with the lowest unlock stage is returned. Example: stages
				// 3 and 5, progress 6, both at level 1 with none held, level played 4: the first
				// pass finds nothing and stage 3 is returned.
				if (iLevelPowerUp < iStagePowerUp && iStagePowerUp <= PlayerStatus.Instance.GameProgress) {
					int iQuantityRemaining = PlayerStatus.Instance.GetPowerupQuantity (sPowerUpName);
					if (iQuantityRemaining > 0) {
                        PlayerStatus.Instance.SetPowerup (sPowerUpName, iQuantityRemaining, superPower.GetUnlockStage ());
					} else {
						if (pSuperPowerSelected != null) {
							if (superPower.GetUnlockStage () < pSuperPowerSelected.GetUnlockStage ()) {
								pSuperPowerSelected = superPower;
							}
						} else {
							pSuperPowerSelected = superPower;
						}
					}
				}
			}
			return pSuperPowerSelected;
		}

		/// <summary>
		/// Check if the selected superpower is unlocked.
		/// </summary>
		/// <returns><c>true</c>, if super power unlocked was ised, <c>false</c> otherwise.</returns>
		/// <param name="ePowerUpType">Superpower type.</param>
		public bool IsSuperPowerUnlocked(PowerupType ePowerUpType) 
		{
			// Uses the static data loaded in OnEnable. A superpower counts as unlocked once the
			// level after its unlock stage is unblocked, e.g. stage 4 checks level 5; a type
			// missing from the data logs and returns false.
			foreach (var superPower in m_vPowerUpsData) {
				if (superPower.GetPowerupType () == ePowerUpType) {
					int iStage = superPower.GetUnlockStage ();
					return PlayerStatus.Instance.IsLevelUnblocked (iStage + 1);
				}
			}
			Debug.LogError ("Power up type " + ePowerUpType + " not found on powerupsData");
			return false;
		}

        /// <summary>
        /// Gets the enabled powerups.
        /// </summary>
        /// <returns>The enabled powerups.</returns>
        public BetterList<Powerup> GetEnabledPowerups()
		{
            // Builds a new list on each call, in hierarchy order, checking only the enabled flag
            // and not availability.
            BetterList<Powerup> activePowerups = new BetterList<Powerup>();
			for (int i = 0; i < m_lPowerups.Length; ++i)
            {
				var powerup = m_lPowerups[i];
				if (powerup.enabled)
                    activePowerups.Add(powerup);
			}
			return activePowerups;
		}
        #endregion
    }
}
