/*
 * Names three fill modes: Solid, Linear and Strip.
 */
namespace OpenApi.Imaging
{
    public enum LYFillMode
    {
        Solid,
        Linear,
        Strip
    }
}
