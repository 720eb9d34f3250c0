using System;

namespace OpenApi.Data
{
    /// <summary>
    /// Excel字段类
    /// </summary>
    public class LYExcelField : LYDBFieldBase
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName { get; set; }

        internal LYExcelField(LYCreateAttribute field)
            :base(field)
        { }

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        public LYExcelField(string name, Type type)
            :base(name, type)
        {}

        /// <summary>
        /// 表格大小
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        public LYExcelField(string name, Type type, int size)
            :base(name, type, size)
        {}

        /// <summary>
        /// 可设置全部参数
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        /// <param name="decimalSize">小数未大小</param>
        /// <param name="allowNull">是否允许为空</param>
        public LYExcelField(string name, Type type, int size, int decimalSize, bool allowNull)
            :base(name, type, size, decimalSize, allowNull)
        {}

        /// <summary>
        /// 可设置全部参数
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        /// <param name="allowNull">是否允许为空</param>
        public LYExcelField(string name, Type type, int size, bool allowNull)
            :base(name, type, size, allowNull)
        {}

        /// <summary>
        /// 创建字段类型
        /// </summary>
        /// <returns>字段类型名称</returns>
        internal override string CreateFieldTypeName()
        {
            string dbType=string.Empty;
            switch(Type.Name)
            {
            case "String":
                // Strings map to Text; every numeric type and DateTime maps to Number.
                dbType = "Text";
                break;
            case "Int16":
            case "Int32":
            case "Single":
            case "Double":
            case "Decimal":
            case "DateTime":
                dbType = "Number";
                // Any other type, such as Boolean or Int64, matches no case and leaves dbType
                // empty, so the definition is just the name.
                break;
            }
            // The name is written as given, with no case change or quoting.
            return string.Format("{0} {1}{2}", Name, dbType, AllowNull?string.Empty:" not null");
        }
    }
}
