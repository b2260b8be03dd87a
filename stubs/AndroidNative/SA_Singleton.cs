// Stands in for Stan's Assets' SA_Singleton<T>: one lazily made instance of each Android Native manager.
using UnionAssets.FLE;

public abstract class SA_Singleton<T> : EventDispatcher where T : SA_Singleton<T>, new()
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }
}
