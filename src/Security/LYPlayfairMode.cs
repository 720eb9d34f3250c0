/*
 * Names two Playfair modes: Row and Column.
 */
namespace OpenApi.Security
{
    public enum LYPlayfairMode
    {
        Row,
        Column
    }
}
