/*
 * Adds nothing to UIInput; it behaves exactly like its base class.
 */
using UnityEngine;

public class UIInputSaved : UIInput {
	
}
