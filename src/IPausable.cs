/// <summary>
/// Pausable contract: InitializePausable sets it up, IsExecuting reports running state.
/// </summary>
public interface IPausable
{
    void InitializePausable();

    bool IsExecuting();
}
