// Stand-in for the sdkwrapper platform SDK: src/ imports the namespace but calls nothing in it; this type keeps the namespace.
namespace sdkwrapper
{
    internal static class NamespaceKeeper
    {
    }
}
