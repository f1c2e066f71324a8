// Stand-in for Prime31's P31 and P31RestKit namespaces: src/ imports them but calls nothing in them; these types keep the namespaces.
namespace P31
{
    internal static class NamespaceKeeper
    {
    }
}

namespace P31RestKit
{
    internal static class NamespaceKeeper
    {
    }
}

namespace P31RestKit.UI
{
    internal static class NamespaceKeeper
    {
    }
}
