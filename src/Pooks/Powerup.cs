/*
 * Base behaviour for an in-game powerup button, which subclasses specialise by overriding
 * OnPowerupActivation, CancelPowerup, CanUse and the lose-reason checks. OnEnable loads per-type
 * settings and availability, and Update refreshes sprite, collider and quantity from FinalCanUse.
 * A press goes through OnButtonPressed to Activate and ActivateCoroutine, which spends stock,
 * locks input, runs the effect or a blocking response, then restores input and raises events. In
 * networked play, SetNetworked switches on PvP data, and cooldown, cast limit, lifetime timers and
 * a lifetime view then add to usability and display. The Canceled flag is shared by subclass
 * cancels, the activation coroutine and lifetime updates.
 */
using System.Collections;
using System.Collections.Generic;
using Solmevio.Networking;
using Solmevio.NGUI;
using Solmevio.Patterns;
using Solmevio.Spawnpool;
using Solmevio.Trigger;
using Solmevio.Utils;
using Pooks.Networking;
using UnityEngine;
using Gartetec;

namespace Pooks
{
	/// <summary>
	/// Quantity shows owned stock offline, and remaining casts while networked.
	/// </summary>
	public class Powerup : MonoBehaviour, ICooldownComponent
	{
		///	<summary>
		///	Edit on the inspector
		///	</summary>
		[SerializeField]
		protected PowerupType m_eType;

		[SerializeField]
		protected string m_sNameId = string.Empty;

		[SerializeField]
		protected string m_sDescriptionId = string.Empty;

		///	<summary>
		///	Edit on the inspector
		///	</summary>
		[SerializeField]
		protected string m_sHelpTextId = string.Empty;

		/// <summary>
		/// Exposed through DisableInputOnActivation. When true, ActivateCoroutine locks screen and
		/// board input while the cast runs.
		/// </summary>
		protected bool m_bDisableInputOnActivation = true;

		protected int m_iMinLevelID;

		protected int m_iPriceValue = 500;

		protected int m_pBulkQuantity = 5;

		private bool m_bAnimatingButton = false;

		private Button m_pButton;

		private SpriteRenderer m_pSpriteRenderer;

		private Collider m_pCollider;

		private Quantity m_pQuantity;

		/// <summary>
		/// When set, the lifetime runs without the spawned progress view and without hiding the
		/// sprite.
		/// </summary>
		protected bool m_bHideProgressBar;
		//	<summary>
		//	References PvP Datas ----------------------------
		//	<summary>

		protected bool m_bNetWorking;

		/// <summary>
		/// Loaded per type in OnEnable and in SetNetworked. SetNetworked turns networking off when
		/// no data is found.
		/// </summary>
		protected PowerupPvpData m_pPvpData;

		protected RenrenorCooldownBase m_pTimerCooldown;

		/// <summary>
		/// Counts the casts spent in the current networked session. SetNetworked zeroes it, and a
		/// refunded cast decrements it.
		/// </summary>
		protected int m_iUsedAmount;

		protected RenrenorCooldownBase m_pTimerLifeTime;

		protected UIViewCooldown m_pViewLifeTime;

		public PowerupPvpData powerupPvpData {
			get {
				return this.m_pPvpData;
			}
		}

		public bool DisableInputOnActivation {
			get { return m_bDisableInputOnActivation; }
		}

		public bool InputEnabled { get; set; }

		/// <summary>
		/// Set by the subclasses' CancelPowerup. ActivateCoroutine reads and clears it after the
		/// effect, and UpdateLifeTime reacts to it.
		/// </summary>
		protected bool Canceled { get; set; }

		public virtual string Name {
			get { return PowerupExtensions.GetName(this.Type); }
		}

		public virtual string Description {
			get { return StringTable.GetText(this.m_sDescriptionId); }
		}

		public int Level { get; set; }

		public int PriceValue {
			get { return m_iPriceValue; }
			set { m_iPriceValue = value; }
		}

		public int BulkQuantity {
			get { return m_pBulkQuantity; }
		}

		public PowerupType Type {
			get { return this.m_eType; }
		}

		public virtual string HelpText {
			get {
				if (!string.IsNullOrEmpty(this.m_sHelpTextId)) {
					return StringTable.GetText(this.m_sHelpTextId);
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Found lazily on the child named "pwpSprite". A value that is set replaces the cached
		/// one.
		/// </summary>
		public SpriteRenderer SpriteRenderer {
			get {
				if (this.m_pSpriteRenderer == null) {
					this.m_pSpriteRenderer = transform.FindChild("pwpSprite").GetComponent<SpriteRenderer>();
				}

				return this.m_pSpriteRenderer;
			}
			set {
				if (this.m_pSpriteRenderer == null) {
					this.m_pSpriteRenderer = transform.FindChild("pwpSprite").GetComponent<SpriteRenderer>();
				}

				this.m_pSpriteRenderer = value;
			}
		}

		private Collider Collider {
			get {
				if (this.m_pCollider == null) {
					this.m_pCollider = GetComponent<Collider>();
				}

				return this.m_pCollider;
			}
			set {
				if (this.m_pCollider == null) {
					this.m_pCollider = GetComponent<Collider>();
				}
				this.m_pCollider = value;
			}
		}

		public Quantity Quantity {
			get {
				if (this.m_pQuantity == null) {
					this.m_pQuantity = GetComponent<Quantity>();
				}

				return this.m_pQuantity;
			}
			set {
				if (this.m_pQuantity == null) {
					this.m_pQuantity = GetComponent<Quantity>();
				}
				this.m_pQuantity = value;
			}
		}

		private Button Button {
			get {
				if (this.m_pButton == null) {
					this.m_pButton = GetComponent<Button>();
				}
				return this.m_pButton;
			}
			set {
				if (this.m_pButton == null) {
					this.m_pButton = GetComponent<Button>();
				}
				this.m_pButton = value;
			}
		}

		protected GameSettingsData GameSettingsData { get; private set; }

		/// <summary>
		/// Reads per-type settings under the title-cased type name, then decides availability for
		/// the current game mode. An unavailable powerup disables itself and returns before its
		/// button is wired or its visuals are shown.
		/// </summary>
		public virtual void OnEnable()
		{
			string strPowerUpID = Type.ToString();
			string strPowerUpIDParam = strPowerUpID.toTitleCase();
			GameSettingsData = Solmevio.Patterns.SingletonClass<GameManager>.GetInstance().GameDefs;
			m_iMinLevelID = GameSettingsData.GetInt(strPowerUpIDParam, "MinLevelId");
			m_iPriceValue = GameSettingsData.GetInt(strPowerUpIDParam, "PriceValue");
			// The 5 passed here matches the field's initial value.
			m_pBulkQuantity = GameSettingsData.GetInt(strPowerUpIDParam, "BulkQuantity", 5);

			Level = PlayerStatus.Instance.GetPowerupLevel(strPowerUpID);

			//	PvP Datas ----------------------------
			m_pPvpData = GamedataReaderUtility.GetPowerupPvpData(m_eType);

			bool bAvailable = IsAvailable(GameModeManager.Instance.CurrentGameMode.Id);
			// In network mode, the offline answer is replaced by whether the powerup is networked
			// and equipped.
			Network_IsAvailable(ref bAvailable);

			if (!bAvailable) {
				this.enabled = false;
				return;
			}

			Button.Target = gameObject;
			// Button presses arrive, by message name, at OnButtonPressed on this object.
			Button.Message = "OnButtonPressed";

			Canceled = false;
			m_bAnimatingButton = false;
			SpriteRenderer.enabled = true;
			Collider.enabled = true;
			Quantity.enabled = true;
			Quantity.Show(true);
		}

		protected virtual void Awake()
		{
			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.OnInventoryChanged, this.OnQuantityChanged);
		}

		protected virtual void Start()
		{
			PowerupSprite powerupSprite = NGUITools.AddMissingComponent<PowerupSprite>(transform.FindChild("pwpSprite").gameObject);
			powerupSprite.SetPowerupType(this.m_eType);
		}

		protected virtual void OnDestroy()
		{
			// Removes every trigger handler registered for this object, including the inventory
			// handler added in Awake, then releases any lifetime view.
			RenrenorTriggerManager.RemoveEvent(this);
			Network_OnDestroy();
		}

		/// <summary>
		/// A powerup is available when the player owns it, or when it is the powerup currently
		/// waiting to be unlocked.
		/// </summary>
		public virtual bool IsAvailable(GameModeId eGameModeId)
		{
			if (PlayerStatus.Instance.GetPowerupAvailable(Type.ToString())) {
				return true;
			}
			if (PowerupsManager.Instance.PowerupToUnlock != null) {
				PowerupType powerID = PowerupsManager.Instance.PowerupToUnlock.Value;
				return powerID == Type;
			}

			return false;
		}

		protected bool HasOtherPowerupActive()
		{
			// Returns true only when some other type is casting. The powerup's own cast does not
			// count, so its button stays pressable to cancel.
			PowerupType? activePowerupType = PowerupsManager.Instance.CastingPowerupType;
			if (activePowerupType != null) {
				PowerupType activePowerup = activePowerupType.Value;
				return !(activePowerup == this.Type);
			}
			return false;
		}
			
		/// <summary>
		/// Runs every frame. When FinalCanUse fails, the sprite is dimmed to half alpha and the
		/// collider is disabled, so presses only arrive while the powerup is usable. The quantity
		/// label follows CanUse alone.
		/// </summary>
		public virtual void Update()
		{			
			bool bCanUse = CanUse();
			bool bFinalCanUse = FinalCanUse();

			SpriteRenderer.enabled = true;
			SpriteRenderer.color = bFinalCanUse ? Color.white : new Color(1.0f, 1.0f, 1.0f, 0.5f);
			Collider.enabled = bFinalCanUse;
			Quantity.enabled = bCanUse;

			Network_Update();
		}

		private void OnButtonPressed()
		{
			// A press is ignored while a network reconnection is under way.
			if (PooksUtility.IsNetworkModePlaying()) { // Reconnecting (in anycase) even with bUseOffline the server is started and
				if (RenrenorLobbyController.GetInstance().IsReconnecting()) { // The connection should be disabled but enabled once is reconnected.
				    Debug.Log("reconnecting! cant use powerup!");
				    return; // if the connection lost (reconnection is active), the powerup cant be used due to server limitation.
			    }
		    }

			// Presses are ignored while the press animation is playing.
			if (m_bAnimatingButton) {
				return;
			}

			if (PowerupsManager.Instance.bSilencePowerupEnabled) {
				return;
			}

			// With nothing casting, a press with zero stock opens acquisition instead of
			// activating. With stock, the press announces the use and activates locally.
			if (PowerupsManager.Instance.CastingPowerupType == null) {
				SoundManager.PlayBtnA();
				StartCoroutine(this.Animate());

				if (this.Quantity.Value <= 0) {
					PowerupsManager.Instance.OpenAcquirePowerup(this);
				} else {
					RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGamePowerupUsed, this.m_eType, false);
					this.Activate();
				}
			}
			else {
				PowerupType activatedPowerup = PowerupsManager.Instance.CastingPowerupType.Value;
				// Pressing the powerup that is already casting cancels it.
				if (activatedPowerup == this.Type) {					
					SoundManager.PlayBtnA();
					CancelPowerup();
				}
				else {
					Debug.LogError("You pressed a powerup when it was supposed to be inactive. Something is wrong!");
				}
			}
		}

		public void Activate(bool bRemote)
		{
			// Network bookkeeping (cooldown, limit, lifetime) runs before the coroutine starts, so
			// the button reflects it on the next Update.
			Network_Activate(bRemote);
			StartCoroutine(this.ActivateCoroutine(bRemote));
		}

		public void Activate()
		{
			Activate(false);
		}

		/// <summary>
		/// Scales the button to EnterScale, then to EndScale. m_bAnimatingButton blocks presses
		/// until both tweens finish.
		/// </summary>
		protected IEnumerator Animate()
		{
			this.m_bAnimatingButton = true;

			float duration = PowerupsManager.Instance.EnterScaleParams.Duration;
			EaseType easeType = PowerupsManager.Instance.EnterScaleParams.EaseType;
			Vector3 enterScale = PowerupsManager.Instance.EnterScale;
			yield return StartCoroutine(Auto.ScaleTo(transform, enterScale, duration, easeType));
			duration = PowerupsManager.Instance.EndScaleParams.Duration;
			easeType = PowerupsManager.Instance.EndScaleParams.EaseType;
			enterScale = PowerupsManager.Instance.EndScale;
			yield return StartCoroutine(Auto.ScaleTo(transform, enterScale, duration, easeType));
			this.m_bAnimatingButton = false;
		}

		/// <summary>
		/// Stock is only spent for local activations. A remote activation only plays the effect,
		/// and in network mode a local cast at the opponent skips the cast step: it lands on the
		/// opponent's board, where it comes as a remote activation.
		/// </summary>
		protected virtual IEnumerator ActivateCoroutine(bool bRemote)
		{
			// Offline, both flags stay true. When networked, a remote activation does not count as
			// self use, and a local Enemy-targeted cast skips the cast step here.
			bool bSelfUsed = true;
			bool bSelfCast = true;

			if (PooksUtility.IsNetworkMode()) {
				if (bRemote) {
					bSelfUsed = false;
					bSelfCast = true;
				} else {
					PowerupPvpData pData = this.m_pPvpData;
					if (pData.GetCastTarget() == PowerupCastTarget.Enemy) {
						bSelfCast = false; // No need to do cast thing.
					}
				}
			}

			bool bAuxCanceled = false;
			if (!bRemote) {
				// Stock is taken before the effect runs. In network mode, the displayed value is
				// then rewritten from the cast limit.
				Quantity.Value--;

				if (PooksUtility.IsNetworkMode()) {
					++m_iUsedAmount;
					UpdateQuantity();
				}
			}

			PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.BeginActivatePowerup, this);

			if (bSelfCast) { // Process the cast. Only the player cast, and the rivals if local mode.
				// Input is locked only when the subclass asks for it, but it is re-enabled after
				// the cast in every case.
				if (m_bDisableInputOnActivation) {
					Singleton<Screens>.Instance.EnableInput(false, Type.ToString());
					GameBoard.Instance.DisableInput();
				}

				// Waits for any pending cast animation before the effect runs.
				yield return StartCoroutine(Network_PreOnPowerupActivation());

				if (bRemote) {
					RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnGamePowerupActived, this.m_eType, false);
				}

				// Avoid the power "OnPowerupActivation" like swapping tile.
				bool bPowerBlocked = (m_pPvpData.GetCategory() == PowerupCategory.OFFENSE) && PowerupsManager.Instance.bBlockingPowerupEnabled;
				// An offensive powerup that meets an active block runs no effect. Instead it
				// cancels the visible blocking powerup if that one is active, otherwise the hidden
				// one, and then reports the block.
				if (!bPowerBlocked) {
					yield return StartCoroutine(OnPowerupActivation());
				}
				else {
					BlockingPowerup pBlockingPup = (BlockingPowerup)PowerupsManager.Instance.GetPowerup(PowerupType.BlockingPower, true);
					if (pBlockingPup.bIsPowerupActive) {
						pBlockingPup.CancelPowerup();
					} else {
						HiddenBlockingPowerup pHiddenBlockingPup = (HiddenBlockingPowerup)PowerupsManager.Instance.GetPowerup(PowerupType.HiddenBlockingPower, true);
						pHiddenBlockingPup.CancelPowerup();
						SoundManager.PlayCastingHiddenBlock();
					}
					RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnPowerupBlocked, false);
				}

				Singleton<Screens>.Instance.EnableInput(true, Type.ToString());
				GameBoard.Instance.EnableInput();

				// Canceled is captured before it is cleared, so the refund below still sees it.
				// Clearing it lets the next activation start fresh.
				bAuxCanceled = Canceled;
				if (!this.Canceled) {
					PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.EndActivatePowerup, this);

					// Analytics are sent only for local uses. The chapter label falls back to
					// "PvP" when no chapter was chosen.
					if (bSelfUsed) {
						string powerupname = this.Type.ToString();
						string chaptername = "PvP";
						if(Singleton<Screens>.Instance.ChapterSelectionScreen.ChapterChosed != null)
						{
							chaptername = Singleton<Screens>.Instance.ChapterSelectionScreen.ChapterChosed.ChapterID.ToString();
							chaptername = "Chapter" + chaptername;
						}
						PooksRenrenorTriggerManager.TriggerEvent(PooksAnalyticsEvents.OnPowerupUsed, powerupname, 1f, chaptername);
					}

				}
				else {
					PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.CancelPowerup, this);
					this.Canceled = false;
				}
			} else if (!Canceled) {
				PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.EndActivatePowerup, this);
			}

			// PvP, cant use powerups that affect to user.
			if (!bRemote && bAuxCanceled) {
				if (this.m_eType == PowerupType.Unblock || this.m_eType == PowerupType.SuperUnblock) {
					Quantity.Value++;
					if (PooksUtility.IsNetworkMode()) {
						--m_iUsedAmount;
						UpdateQuantity();
					}
				}
			}

			yield return null;
		}

		/// <summary>
		/// The base does nothing; subclasses undo their effect and set Canceled.
		/// </summary>
		public virtual void CancelPowerup()
		{
		}

		/// <summary>
		/// Subclasses put their effect here; the base only yields one frame.
		/// </summary>
		protected virtual IEnumerator OnPowerupActivation()
		{
			yield return null;
		}

		public virtual bool CanUse()
		{
			return true;
		}

		/// <summary>
		/// A powerup is usable when CanUse holds, networked cooldown and cast limit allow it, input
		/// is enabled, no other powerup is casting and powerups are not silenced.
		/// </summary>
		public bool FinalCanUse()
		{
			bool bCanUse = CanUse();
			Network_CheckUsable(ref bCanUse);

			bool bFinalCanUse = bCanUse && 
				InputEnabled && 
				!HasOtherPowerupActive() && 
				!PowerupsManager.Instance.bSilencePowerupEnabled;

			return bFinalCanUse;
		}

		public virtual bool GrantsAnotherChance(string loseReason, GameModeId eGameModeId)
		{
			return false;
		}

		public virtual bool GrantsHighscoreRush(string loseReason, GameModeId eGameModeId)
		{
			return false;
		}

		/// <summary>
		/// Stops all coroutines, including any activation in progress, and hides the sprite,
		/// collider and quantity.
		/// </summary>
		public virtual void OnDisable()
		{
			StopAllCoroutines();
			SpriteRenderer.enabled = false;
			Collider.enabled = false;
			Quantity.enabled = false;
			Quantity.Show(false);
		}

		/// <summary>
		/// Offline only: an event carrying (PowerupType, int) sets this powerup's quantity when the
		/// type matches.
		/// </summary>
		private void OnQuantityChanged(RenrenorTriggerEvent pEvent)
		{
			if (PooksUtility.IsNetworkMode()) {
				return; // Network has it own handling for it.
			}

			if (pEvent.HasParam<PowerupType>(0) == true &&
				pEvent.HasParam<int>(1) == true) {
				PowerupType eType = pEvent.GetParam<PowerupType>(0);
				if (this.Type == eType) {
					int iValue = pEvent.GetParam<int>(1);
					Quantity.Value = iValue;
				}
			}
		}

		/// <summary>
		/// Returns a random potion tile (without status and not Immovable), or null if there are
		/// none available
		/// </summary>
		protected PotionTile GetRandomPotionOnBoard(GameBoard m_pGameboard)
		{
			PotionTile pPotionSelected = null;

			var tilesPos = new BetterList<PotionTile>();
			// Collects non-null tiles that have neither a PotionTileStatus nor an
			// ImmovablePotionTile. Random.Range with ints excludes the upper bound, so with 4
			// candidates the index runs from 0 to 3.
			for (int iLines = 0; iLines < m_pGameboard.NumberOfLines; iLines++) {
				for (int iColumns = 0; iColumns < m_pGameboard.NumberOfColumns; iColumns++) {
					PotionTile pPotion = m_pGameboard.LogicalTilesPosition[iLines, iColumns];
					if (pPotion != null && pPotion.GetComponent<PotionTileStatus>() == null && pPotion.GetComponent<ImmovablePotionTile>() == null) {
						tilesPos.Add(pPotion);
					}
				}
			}

			if (tilesPos.size == 0) {
				return null;
			}

			pPotionSelected = tilesPos[Random.Range(0, tilesPos.size)];
			return pPotionSelected;
		}

		protected void OnDrawGizmosSelected()
		{
			// Selecting the object in the editor renames it to "pwp-" plus its type.
			this.name = "pwp-" + this.m_eType;
		}

		//	<summary>
		//	Network control----------------------
		//	<summary>

		private void Network_Update()
		{
			UpdateLifeTime();
		}

		private void Network_CheckUsable(ref bool bCanUse)
		{
			// While networked, an active cooldown or a reached cast limit makes the powerup
			// unusable.
			if (IsNetworked()) {
				if (IsInCooldown()) {
					bCanUse = false;
				}
				else if (IsLimitReached()) {
					bCanUse = false;
				}
			}
		}

		/// <summary>
		/// A remote cast at the Enemy is one that lands on the receiver's own board, so its lifetime starts here.
		/// </summary>
		private void Network_Activate(bool bRemote)
		{
			if (bRemote) {
				if (this is PowerupWithLifetime &&
				    m_pPvpData.GetCastTarget() == PowerupCastTarget.Enemy) { // The remote player's attack, on this board.
					StartLifeTime();
				}
			}
			else if (IsNetworked()) {
				// Cooldown.
				float fCooldown = m_pPvpData.GetCoolDown();
				if (HasLifeTime()) {
					fCooldown += m_pPvpData.GetLifeTime(); // Cooldown just start after launch powerup, not returns. 
				}
				SetCooldown(fCooldown);

				// Limit.
				UpdateQuantity();

				// Lifetime.
				StartLifeTime();
			}
		}

		protected virtual IEnumerator Network_PreOnPowerupActivation()
		{
			if (!IsNetworked()) {
				yield break;
			}

			// For Enemy-targeted casts, the trigger returns how many listeners took the wait
			// request. If there are any, the coroutine waits until the finish event fires;
			// otherwise it continues at once.
			if (m_pPvpData.GetCastTarget() == PowerupCastTarget.Enemy) {
				// We need wait some cast powerups to finish and continue.
				int iListenerCount = RenrenorTriggerManager.TriggerEvent("_Internal_Powerup_WaitAnimation", this);

				bool bAnimationFinished = false;
				if (iListenerCount > 0) { // Someone is waiting?.					
					RenrenorTriggerManager.AddEvent("_Internal_Powerup_OnFinishAnimation", (obj) => {
						bAnimationFinished = true;
					}, 1);
				}
				else { // No one is listening? Just continue.
					bAnimationFinished = true;
				}
				while (!bAnimationFinished) {
					yield return null;
				}
			}
		}

		private void Network_IsAvailable(ref bool bAvailable)
		{
			if (PooksUtility.IsNetworkMode()) {
				if (IsNetworked()) {
					bAvailable = PooksUtility.IsPowerupEquipped(m_eType);
				}
				else { // Not equiped.
					bAvailable = false;
				}
			}
		}

		private void Network_OnDestroy()
		{
			DeinitLifeTimeView();
		}
		//	<summary>
		//	Cooldown-----------------------------
		//	<summary>

		public RenrenorCooldownBase GetCooldownData()
		{
			// Cooldown is exposed only while the component is enabled, so views treat a disabled
			// powerup as having none.
			if (this.enabled) {
				return m_pTimerCooldown;
			}
			return null;
		}

		public void SetNetworked(bool bEnabled)
		{
			// Network rules are turned on only when PvP data exists for the type. Enabling resets
			// used casts, starts the start cooldown and subscribes to cooldown-finish events.
			// Disabling drops the lifetime view and the cooldown.
			if (bEnabled) {
				m_pPvpData = GamedataReaderUtility.GetPowerupPvpData(m_eType);
				if (m_pPvpData == null) {
					bEnabled = false;
				}
			}
			m_bNetWorking = bEnabled;

			if (bEnabled) {
				m_iUsedAmount = 0;

				SetCooldown(m_pPvpData.GetStartCoolDown());

				UpdateQuantity();

				RenrenorTriggerManager.AddEvent(PooksGameEvents.OnPowerupCooldownFinish, OnPowerupCooldownFinish);
			}
			else {
				DeinitLifeTimeView();

				SetCooldown(0.0f);
			}
		}

		protected void SetCooldown(float fCooldown)
		{
			// A positive duration approximately equal to the current timer's restarts that timer,
			// and a different one replaces it. Zero or less removes the cooldown.
			if (fCooldown > 0.0f) {
				bool bNew = true;
				if (m_pTimerCooldown != null) {
					if (Mathf.Approximately(fCooldown, m_pTimerCooldown.GetCooldown())) {
						bNew = false;
					}
				}

				if (bNew) {
					m_pTimerCooldown = new NetworkTimeCooldown(fCooldown);
				}
				else {
					m_pTimerCooldown.Reset();
				}
			}
			else {
				m_pTimerCooldown = null;
			}
		}

		public bool IsNetworked()
		{
			return m_bNetWorking;
		}

		public bool IsInCooldown()
		{
			bool bCooldown = false;
			if (m_pTimerCooldown != null) {
				bCooldown = m_pTimerCooldown.IsInCooldown();
			}

			return bCooldown;
		}

		public bool IsLimitReached()
		{
			bool bReached = false;
			// A limit of zero or less means unlimited. Example: a limit of 3 with 3 casts used is
			// reached.
			if (IsNetworked() && HasLimit()) {
				int iLimit = m_pPvpData.GetCastLimit();
				if (m_iUsedAmount >= iLimit) {
					bReached = true;
				}
			}

			return bReached;
		}

		protected bool HasLimit()
		{
			bool bLimit = false;
			if (m_pPvpData != null) {
				int iLimit = m_pPvpData.GetCastLimit();
				if (iLimit > 0) {
					bLimit = true;
				}
			}

			return bLimit;
		}

		protected int GetRemainingUses()
		{
			int iRemaining = 0;
			if (m_pPvpData != null) {
				int iLimit = m_pPvpData.GetCastLimit();

				// Example: a limit of 3 with 1 cast used leaves 2.
				iRemaining = iLimit - m_iUsedAmount;
			}

			return iRemaining;
		}

		protected void UpdateQuantity()
		{
			// While networked, the quantity shows remaining casts, or 0 for unlimited powerups.
			if (HasLimit()) {
				Quantity.Value = GetRemainingUses();
			}
			else {
				Quantity.Value = 0;
			}
		}
		//	<summary>
		//	Lifetime processing ------------------
		//	<summary>

		public bool HasLifeTime()
		{
			bool bLifeTime = false;

			// A lifetime requires a PowerupWithLifetime subclass, networking and a positive PvP
			// lifetime.
			if ((this is PowerupWithLifetime) &&
				IsNetworked() &&
				m_pPvpData.GetLifeTime() > 0.0f) {
				bLifeTime = true;
			}

			return bLifeTime;
		}

		protected void StartLifeTime()
		{
			if (IsNetworked() && HasLifeTime()) {
				SetupLifeTimeView();

				float fLifeTime = m_pPvpData.GetLifeTime();
				if (fLifeTime > 0.0f) {
					// A new timer replaces any running one, which restarts the lifetime.
					m_pTimerLifeTime = new NetworkTimeCooldown(fLifeTime);
				}
			}
		}

		protected void UpdateLifeTime()
		{
			// While the lifetime runs, the sprite is hidden unless the progress bar is hidden.
			// When the lifetime ends, the powerup is cancelled and the timer is dropped.
			if (m_pTimerLifeTime != null) {
				if (m_pTimerLifeTime.IsInCooldown()) {
					if (m_bHideProgressBar) {
						// Intentionally left empty.
					}
					else {
						SpriteRenderer.enabled = false; // Disable the sprite when it is running.
					}
				}
				else {
					CancelPowerup();
					SpriteRenderer.enabled = this.enabled; // Enable again if it is not finished.
					m_pTimerLifeTime = null;
				}

				// A cancel during the lifetime ends it early and restarts the regular cooldown.
				if (this.Canceled) {
					CancelPowerup();
					SpriteRenderer.enabled = this.enabled; // Enable again if it is not finished.
					m_pTimerLifeTime = null;

					SetCooldown(m_pPvpData.GetCoolDown()); // Even if finished by cancel, we need to see the powerup become cold.
				}
			}
		}

		public RenrenorCooldownBase GetLifeTimeCooldown(bool bIgnoreEnable = false)
		{
			if (this.enabled || bIgnoreEnable) {
				return m_pTimerLifeTime;
			}
			return null;
		}

		protected void SetupLifeTimeView()
		{
			if (m_bHideProgressBar) {
				return;
			}

			// A view is spawned from the "PowerupLifeTimePool" pool only when none exists, the
			// powerup is equipped and it has a lifetime.
			if (m_pViewLifeTime == null && PooksUtility.IsPowerupEquipped(Type) && HasLifeTime()) { // Only available for powerups that are used.
				// Broadcast request of Lifetime view.
				SpawnPool pPowerupLifetimeSpawnPool = PoolManager.GetInstance().GetPool<SpawnPool>("PowerupLifeTimePool");
				if (pPowerupLifetimeSpawnPool != null) {
					UIViewCooldown pViewCooldown = pPowerupLifetimeSpawnPool.Spawn<UIViewCooldown>();
					if (pViewCooldown != null) {
						Transform trParent = transform;

						// Send host.
						pViewCooldown.SetCooldownComponent(new LifeTimeLink() { m_pPowerup = this });

						// Set local position.
						Transform trView = pViewCooldown.transform;
						Vector3 vGlobalPoint = trParent.position;
						// The powerup's world position is converted into the view parent's local
						// space, and the view keeps its own z.
						vGlobalPoint = trView.parent.InverseTransformPoint(vGlobalPoint);
						vGlobalPoint.z = trView.position.z;
						trView.localPosition = vGlobalPoint;

						// Set sprite id.
						PowerupSprite pPowerupSprite = pViewCooldown.GetComponent<PowerupSprite>();
						if (pPowerupSprite != null) {
							pPowerupSprite.SetPowerupType(this.Type);
						}

						// Set scale.
						Vector3 vLocalScale = trView.parent.InverseTransformPoint(Vector3.one);
						vLocalScale.x = vLocalScale.y; // Keep aspect.
						trView.localScale = vLocalScale / 6.5f; // Trim to match the other.
					}

					// A null spawn result is stored too, so a later call tries again.
					m_pViewLifeTime = pViewCooldown;
				}
			}
		}

		protected void DeinitLifeTimeView()
		{
			if (m_pViewLifeTime != null) {
				m_pViewLifeTime.Despawn();
				m_pViewLifeTime = null;
			}
		}

		public void HideLifeTimeProgressBar(bool bValue)
		{
			this.m_bHideProgressBar = bValue;

			if (bValue) {
				DeinitLifeTimeView();
			}
		}

		/// <summary>
		/// Adapter that lets a cooldown view read this powerup's lifetime timer instead of its
		/// cooldown. It returns null when unlinked or when the powerup is disabled.
		/// </summary>
		public class LifeTimeLink : ICooldownComponent
		{
			public Powerup m_pPowerup;

			public RenrenorCooldownBase GetCooldownData()
			{
				if (m_pPowerup != null) {
					return m_pPowerup.GetLifeTimeCooldown();
				}
				return null;
			}
		}

		// ----------------------------------

		protected void OnPowerupCooldownFinish(RenrenorTriggerEvent pEvent)
		{
			// Pulses only for this powerup, and only while casts remain.
			if (pEvent.GetParam<Powerup>(0) == this && !IsLimitReached()) {
				AnimateFinishCooldown();
			}
		}

		protected void AnimateFinishCooldown()
		{
			float kPulseTime = 1.45f;
			float kHighDurationPercentage = 0.15f;
			
			Vector3 vRestScale = gameObject.transform.localScale;
			// The button scales between its rest size and 1.3 times rest, ping-ponging 3 times.
			Vector3 vHighScale = vRestScale * 1.3f;
			
			AnimateScale animScale = AnimateScale.Do(
				gameObject,
				EZAnimation.ANIM_MODE.By,
				vRestScale,
				vHighScale,
				EZAnimation.linear,
				-kHighDurationPercentage,
				0.0f
				);
			
			animScale.pingPong = true;
			animScale.pingPongAmount = 3;
		}
	}
}
