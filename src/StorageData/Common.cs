namespace StorageData
{
    /// <summary>
    /// The shared helpers under the name some screens give them; every member is the global
    /// Common's.
    /// </summary>
    public class Common : global::Common
    {
    }
}
