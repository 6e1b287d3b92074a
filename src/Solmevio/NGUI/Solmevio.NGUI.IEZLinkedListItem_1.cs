/*
 * Node of a doubly linked list, with settable prev and next of type T.
 */
namespace Solmevio.NGUI
{
    public interface IEZLinkedListItem<T>
    {
        T prev
        {
            get;
            set;
        }

        T next
        {
            get;
            set;
        }
    }
}
