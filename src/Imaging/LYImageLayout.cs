/*
 * Names five image layouts: None, Tile, Center, Stretch and Zoom.
 */
namespace OpenApi.Imaging
{
    public enum LYImageLayout
    {
        None,
        Tile,
        Center,
        Stretch,
        Zoom
    }
}
