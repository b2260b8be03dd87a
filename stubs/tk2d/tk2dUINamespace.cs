// Stand-in for 2D Toolkit's tk2dUI namespace: three UI files import it but use none of its types; a namespace
// cannot be declared empty, so it holds this placeholder.
namespace tk2dUI
{
    internal static class tk2dUINamespace
    {
    }
}
