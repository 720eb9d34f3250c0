/*
 * Contract exposing a WMI ManagementObject and its WMI name.
 */
using System.Management;

namespace OpenApi.WMI
{
    public interface ILYWMI
    {
        ManagementObject MO { get; }
        string WMIName { get; }
    }
}
