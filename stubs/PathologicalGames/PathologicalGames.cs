// Stand-in for PathologicalGames PoolManager: src/ imports the namespace but calls nothing in it; this type keeps the namespace.
namespace PathologicalGames
{
    internal static class NamespaceKeeper
    {
    }
}
