// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. The game only imports this namespace; this type makes it exist.
namespace Microsoft.Xna.Framework.Design
{
    internal class Vector3Converter { }
}
