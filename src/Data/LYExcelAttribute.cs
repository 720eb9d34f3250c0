using System;


namespace OpenApi.Data
{
    /// <summary>
    /// Excel多sheet特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LYExcelAttribute : Attribute
    {
        /// <summary>
        /// 导出题目
        /// <remarks>为空则用Table.Name内容</remarks>
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// SheetName名称
        /// <remarks>如果为空则用Title内容</remarks>
        /// </summary>
        public string SheetName { get; set; }

        /// <summary>
        /// 冻结区域(左表头)
        /// </summary>
        public string FreezeName { get; set; }

        /// <summary>
        /// 是否允许隔离行交替色
        /// <remarks>默认允许(true)</remarks>
        /// </summary>
        public bool AllowAlternatColor { get; set; }

        public LYExcelAttribute()
        {
            // Title stays null, so the type's table name can fill it when no attribute is found;
            // rows use alternating colours by default.
            this.SheetName = string.Empty;
            this.FreezeName = string.Empty;
            this.AllowAlternatColor = true;
        }
    }
}
