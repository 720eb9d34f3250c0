using System;

namespace OpenApi.Data
{
    /// <summary>
    /// 基础字段类
    /// </summary>
    public abstract class LYDBFieldBase
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// 大小
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// 小数未大小
        /// </summary>
        public int Decimal { get; set; }

        /// <summary>
        /// 是否允许为空
        /// </summary>
        public bool AllowNull { get; set; }

        /// <summary>
        /// 是否是自动生成
        /// </summary>
        public bool IsAutomatic { get; set; }

        /// <summary>
        /// 注释
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 创建字段类型
        /// </summary>
        /// <returns></returns>
        internal abstract string CreateFieldTypeName();

        /// <summary>
        /// 初始化
        /// </summary>
        public LYDBFieldBase()
        {
            // Defaults for a field built with no arguments: a nullable, non-automatic string
            // column with zero size and no decimals.
            Name = string.Empty;
            Type = typeof(string);
            Size = 0;
            Decimal = 0;
            AllowNull = true;
            IsAutomatic = false;
            Comment = string.Empty;
        }

        /// <summary>
        /// 从字段属性中创建字段
        /// </summary>
        /// <param name="field">字段属性实例</param>
        public LYDBFieldBase(LYCreateAttribute field)
        {
            // Name, type and the automatic flag come from the attribute's DataField, while size,
            // decimals, nullability and comment come from the attribute itself.
            Name = field.DataField.Name;
            Type = field.DataField.Type;
            Size = field.Size;
            Decimal = field.Decimal;
            AllowNull = field.AllowNull;
            IsAutomatic = field.DataField.IsAutomatic;
            Comment = field.Comment;
        }

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        public LYDBFieldBase(string name, Type type)
        {
            // Size is not set here, so it keeps the int default of zero; String fields then become
            // VarChar(0) in MySQL and VarChar2(0) in Oracle unless a size constructor is used.
            Name=name;
            Type=type;
            Decimal=0;
            AllowNull=true;
            IsAutomatic=false;
            Comment=string.Empty;
        }

        /// <summary>
        /// 表格大小
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        public LYDBFieldBase(string name, Type type, int size)
            :this(name, type)
        {
            Size=size;
        }

        /// <summary>
        /// 可设置全部参数
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        /// <param name="decimalSize">小数未大小</param>
        /// <param name="allowNull">是否允许为空</param>
        public LYDBFieldBase(string name, Type type, int size, int decimalSize, bool allowNull)
            :this(name, type, size)
        {
            // Chains through the (name, type, size) constructor, so name, type and size are
            // assigned before the decimals and nullability.
            Decimal=decimalSize;
            AllowNull=allowNull;
        }

        /// <summary>
        /// 可设置全部参数
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        /// <param name="allowNull">是否允许为空</param>
        public LYDBFieldBase(string name, Type type, int size, bool allowNull)
            :this(name, type, size, 0, allowNull)
        {}
    }
}
