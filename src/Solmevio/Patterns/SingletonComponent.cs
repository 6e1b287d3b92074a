using UnityEngine;


// [Singleton] - Base class to create singletons for Unity components

///////////////////////////////////////////////////////////////////////////
//  Instructions:
//
//  You should inherit from SingletonComponent instead of from 
//  MonoBehaviour in order to create singleton components.
//  You use this class just like you would MonoBehaviour. There is 
//  no special behaviour you need to implement. It is recommended
//  that you not declare an Awake() in your inherited classes, however.   
///////////////////////////////////////////////////////////////////////////


namespace Solmevio.Patterns	{
	/// <summary>
	/// This is a base class for all Components that needs only one instance in the scene.
	/// This also allows easy access to the instance through T.Instance.
    /// <remarks>The first instance is used if there is multiple instance in the scene.</remarks>
	/// </summary>
	public abstract class SingletonComponent<T> : MonoBehaviour where T : SingletonComponent<T> {

		// Set this to true to destroy a duplicated instance found when another instance already exists,
		// e.g. when a newly loaded scene contains another instance of T.
		protected bool m_bLoadOnce;

		protected SingletonComponent() {
		}

		private static T m_pInstance;

        static SingletonComponent() {
		}

		/// <summary>
		/// Falls back to a scene search when no Awake has stored an instance yet; the search is
		/// repeated on every call while none exists.
		/// </summary>
		public static T GetInstance() {

			if (null == m_pInstance) {
				// With several instances in the scene, which one is found is not fixed.
				m_pInstance = FindObjectOfType<T>();
			}

			return m_pInstance;
		}

		public static T Instance {
			get {
				return GetInstance();
			}
		}

        // The call order of Awake between components is unpredictable.
        // If you want to call a function which refers to a singleton object,
        // call it after all singleton objects are initialized.
		public virtual void Awake() {

			// If it is to load once and if this object is already loaded, we need to destroy this object.
			if (m_bLoadOnce && null != m_pInstance && m_pInstance != this) {
				// Only the component is destroyed; its GameObject and other components stay.
				GameObject.Destroy(this);
				return;
			}

			// Without m_bLoadOnce the newest instance to wake replaces the stored one.
			m_pInstance = this as T;
		}

		/// <summary>
		/// Returns true if this component is instantiated.
		/// Check HasInstance() instead of Instance to avoid searching the scene.
		/// </summary>
		/// <returns></returns>
		public static bool HasInstance() {
			// Stays true after the component is destroyed until another instance replaces it,
			// since nothing clears the reference.
			return m_pInstance != null;
		}
	}








	/// <summary>
	/// Every method here is empty; calls have no effect.
	/// </summary>
	public static class SingletonManager {
		
		public static void Add(Object comp) { 
            
        }
		
        public static void Remove(Object comp) { 

        }

		public static void Clear() {
		}
	}
}
