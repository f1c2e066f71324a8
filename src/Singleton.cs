/// <summary>
/// Plain lazy singleton for data and controller classes that are not MonoBehaviours: the first
/// read of Instance creates the one object, later reads return it.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new T();
            }
            return m_instance;
        }
    }
}
