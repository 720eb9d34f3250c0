/*
 * Turns one field's .NET type, size, scale and nullability into an Oracle column clause. LYOracle
 * passes lists of these fields to LYOracleTable to build CREATE TABLE statements. LYOracleCTL uses
 * their Name and Type to write the column list of a control file.
 */
using System;

namespace OpenApi.Data
{
    /// <summary>
    /// Oracle字段类
    /// </summary>
    public class LYOracleField : LYDBFieldBase
    {
        internal LYOracleField(LYCreateAttribute field)
            :base(field)
        { }

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        public LYOracleField(string name, Type type)
            :base(name, type)
        {}

        /// <summary>
        /// 表格大小
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        public LYOracleField(string name, Type type, int size)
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
        public LYOracleField(string name, Type type, int size, int decimalSize, bool allowNull)
            :base(name, type, size, decimalSize, allowNull)
        {}

        /// <summary>
        /// 可设置全部参数
        /// </summary>
        /// <param name="name">表格名称</param>
        /// <param name="type">表格类型</param>
        /// <param name="size">大小</param>
        /// <param name="allowNull">是否允许为空</param>
        public LYOracleField(string name, Type type, int size, bool allowNull)
            :base(name, type, size, allowNull)
        {}

        /// <summary>
        /// 创建字段类型
        /// </summary>
        /// <returns>字段类型名称</returns>
        internal override string CreateFieldTypeName()
        {
            string dbType = string.Empty;
            switch(Type.Name)
            {
            case "String":
                //不定长度，最大4000
                if (Size <= 4000)
                {
                    // A size of up to 4000 gives a VarChar2 of that size, so 200 becomes
                    // VarChar2(200), while 5000 becomes Clob.
                    dbType = string.Format("VarChar2({0})", Size);
                }
                else
                {
                    dbType = "Clob";
                }
                break;
            case "DateTime":
                // Oracle Date holds the date and time to the second, matching the masks LYOracle
                // and LYOracleCTL use.
                dbType = "Date";
                break;
            case "Boolean":
                // A Boolean is stored as a one-digit number.
                dbType = "Number(1)";
                break;
            case "Byte[]":
                dbType = "Blob";
                break;
            default:
                // The clause is built in three steps. Size 10 with Decimal 2 gives "Number(10",
                // then "Number(10,2", then "Number(10,2)"; with Decimal 0 the result is
                // Number(10).
                if (Type.IsNumberType())
                {
                    dbType = string.Format("Number({0}", Size);
                    if (Decimal > 0)
                    {
                        dbType = string.Format("{0},{1}", dbType, Decimal);
                    }
                    dbType = string.Format("{0})", dbType);
                }
                break;
            }
            // The name is upper-cased and double-quoted, so the stored name is exactly upper case.
            // A nullable DateTime field Created gives "CREATED" Date, and AllowNull false appends
            // not null.
            return string.Format("\"{0}\" {1}{2}", Name.ToUpper(), dbType, AllowNull?"":" not null");
        }
    }
}
