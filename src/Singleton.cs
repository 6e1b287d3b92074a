/*
 * Gives each MonoBehaviour type T one lazily found or created instance, guarded by a lock. The
 * first Instance read searches the loaded objects; if none exists and the app is not quitting, it
 * builds a new GameObject carrying T and keeps it across scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour
        where T : MonoBehaviour
{
    protected static bool IsApplicationQuitting { get; private set; }

    private static T _instance;
    private static object _lock = new object();

    public static T Instance
    {
        get
        {
            lock(_lock)
            {
                if (_instance == null)
                {
                    _instance = (T) FindObjectOfType(typeof(T));
 
                    // With duplicates present, the found object is cached and returned without
                    // creating or persisting anything.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        return _instance;
                    }
 
                    if (_instance == null)
                    {
                        // After OnApplicationQuit, returning null keeps a new object from being
                        // spawned during shutdown.
                        if (IsApplicationQuitting)
                        {
                            return null;
                        }

                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) "+ typeof(T).ToString();
 
                        DontDestroyOnLoad(singleton);
                    }
                }
 
                return _instance;
            }
        }
    }

    protected virtual void OnApplicationQuit()
    {
        // Set when the application quits, after which Instance no longer creates replacements.
        IsApplicationQuitting = true;
    }
}
