namespace GameDefine
{
    /// <summary>
    /// The shared data singleton under the name some callers give it: Instance is the one object of
    /// the global Singleton&lt;T&gt;.
    /// </summary>
    public class Singleton<T> : global::Singleton<T> where T : class, new()
    {
    }
}
