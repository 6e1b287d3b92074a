/// <summary>
/// Snapshot of an object's state: Save copies the state of the target into the memento, Restore
/// puts it back on a target.
/// </summary>
public interface IMemento<T>
{
    IMemento<T> Save(T target);

    T Restore(T target);
}
