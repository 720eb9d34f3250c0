using System;

namespace OpenApi.Data
{
    /// <summary>
    /// MySql字段类
    /// </summary>
    public class LYMySqlField : LYDBFieldBase
    {
        internal LYMySqlField(LYCreateAttribute field)
            :base(field)
        { }

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        public LYMySqlField(string name, Type type)
            :base(name, type)
        {}

        /// <summary>
        /// 表格大小
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        public LYMySqlField(string name, Type type, int size)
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
        public LYMySqlField(string name, Type type, int size, int decimalSize, bool allowNull)
            :base(name, type, size, decimalSize, allowNull)
        {}

        /// <summary>
        /// 可设置全部参数
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        /// <param name="allowNull">是否允许为空</param>
        public LYMySqlField(string name, Type type, int size, bool allowNull)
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
                // A string field with a size of 0 gives VarChar(0).
                dbType = string.Format("VarChar({0})", Size);
                break;
            case "DateTime":
                dbType = "DateTime";
                break;
            case "Boolean":
                dbType = "Int(1)";
                break;
            case "Byte[]":
                dbType = "Blob";
                break;
            default:
                if (Type.IsNumberType())
                {
                    // Decimal 0 gives Int(Size); a non-zero value gives Decimal(Size,Decimal), for
                    // example Size 10 and Decimal 2 give Decimal(10,2).
                    if (Decimal == 0)
                    {
                        dbType = string.Format("Int({0})", Size);
                    }
                    else
                    {
                        dbType = string.Format("Decimal({0},{1})", Size, Decimal);
                    }
                }
                // A type that is not numeric and matches no case leaves dbType empty.
                break;
            }
            // An automatic field becomes an auto-increment Int, which MySQL takes only on a key.
            if (IsAutomatic)
            {
                dbType = "Int Auto_Increment Primary Key";
            }
            // Names are upper-cased and wrapped in backticks, for example "id" becomes `ID`.
            return string.Format("`{0}` {1}{2}", Name.ToUpper(), dbType, AllowNull?"":" not null");
        }
    }
}
