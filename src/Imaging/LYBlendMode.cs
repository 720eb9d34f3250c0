/*
 * Names the two blend modes, Solid and Linear.
 */
namespace OpenApi.Imaging
{
    public enum LYBlendMode
    {
        Solid,
        Linear
    }
}
