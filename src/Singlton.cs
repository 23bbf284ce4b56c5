/// <summary>
/// Base of the game's plain singletons: Instance makes the one instance on first use.
/// </summary>
public class Singlton<T> where T : Singlton<T>, new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}
