using UnityEngine;

/// <summary>
/// A tap on the object's collider sends Message to Target, by method name.
/// </summary>
public class Button : MonoBehaviour
{
    [SerializeField]
    protected GameObject target;
    [SerializeField]
    protected string message;

    public GameObject Target
    {
        get { return target; }
        set { target = value; }
    }

    public string Message
    {
        get { return message; }
        set { message = value; }
    }

    protected virtual void OnMouseUpAsButton()
    {
        if (!MayContinueInput())
            return;

        SendMessageToTarget();
    }

    /// <summary>
    /// Does nothing while no target or message is set.
    /// </summary>
    public void SendMessageToTarget()
    {
        if (target != null && !string.IsNullOrEmpty(message))
        {
            target.SendMessage(message);
        }
    }

    protected virtual bool MayContinueInput()
    {
        return !UICamera.isOverUI;
    }
}
