using UnityEngine;


// [Singleton] - Base class to create singletons for regular classes

namespace Solmevio.Patterns	{
	/// <summary>
	/// This is a base class for all general objects that needs only one instance.
	/// This also allows easy access to the instance through T.Instance.
	/// </summary>
	public abstract class SingletonClass<T> where T : SingletonClass<T>, new()
	{
		protected SingletonClass() {
        }

		/// <summary>
		/// Protected, so derived classes may set or clear the instance directly.
		/// </summary>
		protected static T m_pInstance;

        static SingletonClass() {
        }

		public static T GetInstance() {
            if (null == m_pInstance) {
                m_pInstance = new T();
            }

			return m_pInstance;
		}

		public static T Instance {
			get {
				return GetInstance();
			}
		}

		/// <summary>
		/// Check if this object is instantiated.
		/// Use it instead of (m_pInstance == null) or Instance to avoid creating the instance.
		/// </summary>
		public static bool HasInstance() {
			return m_pInstance != null;
		}
    }
}
