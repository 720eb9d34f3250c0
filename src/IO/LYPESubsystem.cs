/*
 * Subsystem codes from the optional header. Unnumbered members follow on from the previous value,
 * so NativeWindows is 8.
 */
namespace OpenApi.IO
{
    internal enum LYPESubsystem : ushort
    {
        Unkonwn,
        Native,
        WindowsGUI,
        WindowsCUI,
        OS2CUI = 5,
        PosixCUI = 7,
        NativeWindows,
        WIndowsCEGui
    }
}
