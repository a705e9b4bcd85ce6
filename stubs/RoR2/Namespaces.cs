// Stand-in for game namespaces the plug-in imports with `using` but takes no type from: each anchor only makes its namespace exist. Not the game's code.
namespace RoR2.Orbs
{
    public static partial class NamespaceAnchor
    {
    }
}

namespace RoR2.Mecanim
{
    public static partial class NamespaceAnchor
    {
    }
}

namespace RoR2.EntityLogic
{
    public static partial class NamespaceAnchor
    {
    }
}

namespace RoR2.Networking
{
    public static partial class NamespaceAnchor
    {
    }
}

namespace RoR2.Artifacts
{
    public static partial class NamespaceAnchor
    {
    }
}

namespace RoR2.ExpansionManagement
{
    public static partial class NamespaceAnchor
    {
    }
}

namespace RoR2.Navigation
{
    public static partial class NamespaceAnchor
    {
    }
}

namespace RoR2.HudOverlay
{
    public static partial class NamespaceAnchor
    {
    }
}

namespace RoR2.WwiseUtils
{
    public static partial class NamespaceAnchor
    {
    }
}
