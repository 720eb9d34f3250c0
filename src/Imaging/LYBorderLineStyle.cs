/*
 * Names three border line styles: None, Single and Double.
 */
namespace OpenApi.Imaging
{
    public enum LYBorderLineStyle
    {
        None,
        Single,
        Double
    }
}
