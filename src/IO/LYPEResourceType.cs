namespace OpenApi.IO
{
    /// <summary>
    /// 资源类型
    /// </summary>
    public enum LYPEResourceType : uint
    {
        /// <summary>
        /// 光标：CUR
        /// </summary>
        RT_CURSOR = 1,
        /// <summary>
        /// 位图：BMP
        /// </summary>
        RT_BITMAP,
        /// <summary>
        /// 图标：ICO
        /// </summary>
        RT_ICON,
        /// <summary>
        /// 菜单
        /// </summary>
        RT_MENU,
        /// <summary>
        /// 对话框：DIALOG
        /// </summary>
        RT_DIALOG,
        /// <summary>
        /// 字符串
        /// </summary>
        RT_STRING,
        /// <summary>
        /// 字体文件：FONT
        /// </summary>
        RT_FONTDIR,
        /// <summary>
        /// 字体
        /// </summary>
        RT_FONT,
        /// <summary>
        /// 加速键表
        /// </summary>
        RT_ACCELERATOR,
        /// <summary>
        /// 类型数据
        /// </summary>
        RT_RCDATA,
        /// <summary>
        /// 消息表
        /// </summary>
        RT_MESSAGETABLE,
        /// <summary>
        /// 图标组
        /// </summary>
        RT_GROUPICON = 14,
        /// <summary>
        /// These values are the numeric resource type IDs stored in PE files, so they must not be
        /// renumbered. That is why the group icon is 14 and the manifest is 24, with gaps before
        /// them.
        /// </summary>
        RT_MANIFEST = 24
    }
}
