/*
 * Sorts Telegram-derived values by delegating to their own > and < operators, returning 0 when
 * neither holds.
 */
namespace LanteNo {

public class TelegramComparer<T> : System.Collections.Generic.IComparer<T>
    where T:Telegram
{
    public int Compare(T obj1, T obj2)
    {
      if(obj1 > obj2)
          return 1;
      if(obj1 < obj2)
          return -1;

      return 0;
    }
}

}
