// Stand-in for the RenderFx library: the game only writes `using RenderFx;` (MainMenuManager.cs) and uses
// nothing from it. A namespace exists for another assembly only through a type in it, so this one empty
// internal class is the whole stand-in.
namespace RenderFx
{
    internal static class NamespacePlaceholder
    {
    }
}
