// Stand-in for CodeStage Anti-Cheat Toolkit: src/ imports the namespace but calls nothing in it; this type keeps the namespace.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class NamespaceKeeper
    {
    }
}
