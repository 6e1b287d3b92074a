/// <summary>
/// Watches for events that should open tutorials and starts the matching tutorial group.
/// InitTriggers wraps each trigger entry whose group is defined and not yet completed in a
/// WrappedTrigger subscribed to that entry's event; when an event passes the entry's validation,
/// that group's tutorial starts. While a tutorial runs every wrapper is unsubscribed, and when one
/// completes the wrappers for that group are dropped and the rest resubscribe. Refresh repeats
/// InitTriggers with the stored data, and OnDestroy unsubscribes everything.
/// </summary>
public class TutorialTriggerer : Solmevio.Patterns.SingletonComponent<TutorialTriggerer> {
	/// <summary>
	/// Last array passed to InitTriggers; Refresh reuses it and GetTriggerData searches it.
	/// </summary>
	protected TutorialTriggerData[] m_vTriggerData;
	/// <summary>
	/// Null until the first InitTriggers call.
	/// </summary>
	protected System.Collections.Generic.List<TutorialTriggerer.WrappedTrigger> m_lActiveTriggers;

	protected void OnDestroy() {
		CancelTrigger();
		Solmevio.Trigger.RenrenorTriggerManager.RemoveEvent((object)this);
	}

	public void Refresh() {
		InitTriggers(m_vTriggerData);
	}

	public void InitTriggers(TutorialTriggerData[] vTriggerData) {
		m_vTriggerData = vTriggerData;
		// Cancels each previous wrapper and clears the list before rebuilding.
		CancelTrigger();
		m_lActiveTriggers = new System.Collections.Generic.List<TutorialTriggerer.WrappedTrigger>();
		string[] vGroups = TutorialSettingsFactory.GetTutorialGroupAll();
		// With no groups returned, no wrappers are built and the start and complete listeners are
		// not registered.
		if(vGroups != null) {
			for(int i = 0; i < vTriggerData.Length; i++) {
				TutorialTriggerData pData = vTriggerData[i];
				string sGroup = pData.GetTutorialGroupName();
				if(!Profile.IsTutorialCompleted(sGroup) && TutorialSettingsFactory.IsTutorialGroupDefined(sGroup)) {
					TutorialTriggerer.WrappedTrigger pTrigger = new TutorialTriggerer.WrappedTrigger(pData);
					pTrigger.Init();
					m_lActiveTriggers.Add(pTrigger);
				}
			}
		}
		if(m_lActiveTriggers.Count >= 1) {
			// Clears registrations keyed to this object before adding the two listeners, as
			// OnDestroy also does.
			Solmevio.Trigger.RenrenorTriggerManager.RemoveEvent((object)this);
			Solmevio.Trigger.RenrenorTriggerManager.AddEvent(PooksGameEvents.OnTutorialStarted, new System.Action<Solmevio.Trigger.RenrenorTriggerEvent>(OnTutorialStarted));
			Solmevio.Trigger.RenrenorTriggerManager.AddEvent(PooksGameEvents.OnTutorialCompleted, new System.Action<Solmevio.Trigger.RenrenorTriggerEvent>(OnTutorialCompleted));
		}
	}

	protected void PauseTrigger() {
		if(this.m_lActiveTriggers != null) {
			for(int i = 0; i < this.m_lActiveTriggers.Count; i++) {
				this.m_lActiveTriggers[i].Cancel();
			}
		}
	}

	protected void ResumeTrigger() {
		if(this.m_lActiveTriggers != null) {
			for(int i = 0; i < this.m_lActiveTriggers.Count; i++) {
				this.m_lActiveTriggers[i].Init();
			}
		}
	}

	protected void CancelTrigger() {
		// Unlike PauseTrigger alone, the wrappers are then discarded instead of kept for
		// ResumeTrigger.
		this.PauseTrigger();
		if(this.m_lActiveTriggers != null) {
				this.m_lActiveTriggers.Clear();
			return;
		}
		
	}

	public TutorialTriggerData GetTriggerData(string sName) {
		if(m_vTriggerData == null) {
			return null;
		}
		// The first entry with a matching group name wins.
		for(int i = 0; i < m_vTriggerData.Length; i++) {
			if(m_vTriggerData[i].GetTutorialGroupName() == sName) {
				return m_vTriggerData[i];
			}
		}
		return null;
	}

	protected void OnTutorialStarted(Solmevio.Trigger.RenrenorTriggerEvent pEvent) {
		// Any tutorial starting unsubscribes every wrapper, so no other tutorial is triggered
		// while one runs.
		this.PauseTrigger();
	}

	protected void OnTutorialCompleted(Solmevio.Trigger.RenrenorTriggerEvent pEvent) {
		if(this.m_lActiveTriggers != null && this.m_lActiveTriggers.Count >= 1) {
			// The first event parameter is the completed group's name.
			string sGroup = pEvent.GetParam<string>(0);
			// Walks backwards so RemoveAt does not shift entries still to be visited.
			for(int i = this.m_lActiveTriggers.Count - 1; i >= 0; i--) {
				TutorialTriggerer.WrappedTrigger pTrigger = this.m_lActiveTriggers[i];
				if(pTrigger.m_pData.GetTutorialGroupName() == sGroup) {
					pTrigger.Cancel();
					this.m_lActiveTriggers.RemoveAt(i);
				}
			}
			// Init skips wrappers that are already subscribed.
			this.ResumeTrigger();
		}
	}

	[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
	protected class WrappedTrigger {
		public TutorialTriggerData m_pData;
		/// <summary>
		/// True while subscribed; keeps Init from adding twice and Cancel from removing what was
		/// never added.
		/// </summary>
		protected bool m_bInit;

		public WrappedTrigger(TutorialTriggerData pData) {
			m_pData = pData;
		}

		public void Init() {
			if(!m_bInit) {
				m_bInit = true;
				Solmevio.Trigger.RenrenorTriggerManager.AddEvent(m_pData.GetTriggerEventName(), new System.Action<Solmevio.Trigger.RenrenorTriggerEvent>(OnTrigger));
			}
		}

		public void Cancel() {
			if(m_bInit) {
				// A new delegate for the same instance method compares equal to the one Init
				// added.
				Solmevio.Trigger.RenrenorTriggerManager.RemoveEvent(m_pData.GetTriggerEventName(), new System.Action<Solmevio.Trigger.RenrenorTriggerEvent>(OnTrigger));
			}
			m_bInit = false;
		}

		protected void OnTrigger(Solmevio.Trigger.RenrenorTriggerEvent pEvent) {
			// The entry decides whether this particular event qualifies.
			if(m_pData.IsValidated(pEvent)) {
				Tutorial.Start(m_pData.GetTutorialGroupName());
			}
		}

		public string DebuggerDisplay {
			get {
				return string.Format("Tutorial: \"{0}\"", m_pData.GetTutorialGroupName());
			}
		}
	}

}
