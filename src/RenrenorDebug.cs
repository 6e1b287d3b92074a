/// <summary>
/// Log calls of the framework, passed on to the engine log.
/// </summary>
public static class RenrenorDebug
{
    public static void LogWarning(object pMessage)
    {
        UnityEngine.Debug.LogWarning(pMessage);
    }

    public static void LogError(object pMessage)
    {
        UnityEngine.Debug.LogError(pMessage);
    }
}
