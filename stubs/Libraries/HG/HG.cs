// Stand-in for the game's HG utility library: the namespace that src imports (no member of it is called). Not the game's code.
// A namespace with no type is not written into the assembly, so one internal marker type keeps it there.
namespace HG
{
    internal static class NamespaceMarker
    {
    }
}
