/*
 * State values for a combo box's button, as reported in its stateButton field.
 */
namespace OpenApi.API
{
    /// <summary>
    /// 组合框按钮的状态(PCOMBOBOXINFO.stateButton)
    /// </summary>
    internal enum ComboBoxButtonState : int
    {
        STATE_SYSTEM_NONE = 0,
        STATE_SYSTEM_PRESSED = 0x00000008,
        STATE_SYSTEM_INVISIBLE = 0x00008000
    }
}
