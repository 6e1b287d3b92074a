/*
 * One state over an entity T, with Enter, Execute and Exit calls.
 */
namespace Solmevio.FSM
{
    public interface FSMState<T>
    {
        void Enter(T entity);

        void Execute(T entity);

        void Exit(T entity);
    }
}
