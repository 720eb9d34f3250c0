/*
 * Turns a field description into an Access column definition for CREATE TABLE; the constructors
 * only forward to LYDBFieldBase.
 */
using System;

namespace OpenApi.Data
{
    /// <summary>
    /// 为Access服务器数据库的数据操作，提供字段描述信息服务。
    /// </summary>
    public class LYAccessField : LYDBFieldBase
    {
        internal LYAccessField(LYCreateAttribute field) : 
            base(field) { }

        public LYAccessField(string name, Type type) : 
            base(name, type) { }

        public LYAccessField(string name, Type type, int size) : 
            base(name, type, size) { }

        public LYAccessField(string name, Type type, int size, int decimalSize, bool allowNull) : 
            base(name, type, size, decimalSize, allowNull) { }

        public LYAccessField(string name, Type type, int size, bool allowNull)
            : base(name, type, size, allowNull) { }

        internal override string CreateFieldTypeName()
        {
            string ntName = string.Empty;
            // A type not listed below leaves the type name empty, so the definition is just the
            // name plus any "not null".
            switch (Type.Name)
            {
                case "String":
                    // Size 300 gives "Text", while Size 50 gives "VarChar (50)".
                    ntName = Size > 255 ? "Text" : string.Format("VarChar ({0})", Size);
                    break;
                case "Int16":
                    ntName = "SmallInt";
                    break;
                case "Int32":
                    ntName = "Int";
                    break;
                case "Single":
                    ntName = "Real";
                    break;
                case "Double":
                    ntName = "Float";
                    break;
                case "Decimal":
                    // Size is the precision and Decimal the scale, so Size 10 and Decimal 2 give
                    // "Decimal(10,2)".
                    ntName = string.Format("Decimal({0},{1})", Size, Decimal);
                    break;
                case "DateTime":
                    ntName = "DateTime";
                    break;
                case "Byte[]":
                    ntName = "Image";
                    break;
                case "Boolean":
                    ntName = "Bit";
                    break;
            }
            // An automatic field becomes an auto-number column starting at 1 with step 1, whatever
            // its mapped type.
            if (IsAutomatic)
            {
                ntName = "Counter(1,1)";
            }
            // Example: an automatic field ID that disallows null gives "ID Counter(1,1) not null".
            return string.Format("{0} {1}{2}", Name, ntName, AllowNull ? string.Empty : " not null");
        }

    }
}
