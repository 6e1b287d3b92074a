/*
 * Base component whose subclasses can hide their own screen object.
 */
using UnityEngine;

public class BaseScreen : MonoBehaviour {
    protected void Desactive()
    {
        // Deactivating also hides child objects and stops this component's Update calls.
        gameObject.SetActive(false);
    }
}
