/*
 * A contract for types that expose a reflected PropertyInfo through one read-only property.
 */
using System.Reflection;

namespace OpenApi.Data
{
    public interface ILYAttribute
    {
        PropertyInfo Property { get; }
    }
}
