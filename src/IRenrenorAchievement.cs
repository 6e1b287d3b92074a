using Solmevio.Trigger;

/// <summary>
/// An achievement: its name id on the platform, its sort key, and the event that advances it.
/// </summary>
public interface IRenrenorAchievement
{
    string NameId { get; }

    int Sort { get; }

    string EventName { get; }

    void OnEventTriggered(RenrenorTriggerEvent pEvent);
}
