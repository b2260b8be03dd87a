// Stand-in for 2D Toolkit's tk2dRuntime.TileMap namespace (tile maps): three UI files import it but use none of its
// types; a namespace cannot be declared empty, so it holds this placeholder.
namespace tk2dRuntime.TileMap
{
    internal static class TileMapNamespace
    {
    }
}
