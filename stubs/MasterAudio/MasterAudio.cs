// Stand-in for DarkTonic MasterAudio: src/ imports the namespace but calls nothing in it; this type keeps the namespace.
namespace DarkTonic.MasterAudio
{
    internal static class NamespaceKeeper
    {
    }
}
