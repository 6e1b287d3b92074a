using UnityEngine;

// Gives access to the java class of a wrapper on android, created on first use.

namespace Solmevio.Wrappers	{
	/// <summary>
	/// T must be the deriving class itself, since a throwaway T instance supplies the class name.
	/// </summary>
	public abstract class RenrenorWrapperTemplate<T> where T : RenrenorWrapperTemplate<T>, new() {

		protected RenrenorWrapperTemplate () {
		}

		protected abstract string GetClassName();

		private static AndroidJavaClass m_pWrapper = null;
		public static	AndroidJavaClass Wrapper {
			get {
				if (RenrenorWrapperTemplate<T>.m_pWrapper == null) {
					// Creates a throwaway instance only to ask for the Java class name.
					string sClassName = new T().GetClassName();
					RenrenorWrapperTemplate<T>.m_pWrapper = new AndroidJavaClass(sClassName);
				}
				return RenrenorWrapperTemplate<T>.m_pWrapper;
			}
			// Setting null makes the next read open the class again.
			set {
				RenrenorWrapperTemplate<T>.m_pWrapper = value;
			}
		}
	}

}
