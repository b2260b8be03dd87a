// Stand-in for 2D Toolkit's tk2dUI namespace: three UI files import it but use none of its types, so it is
// declared empty.
namespace tk2dUI
{
}
