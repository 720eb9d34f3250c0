/*
 * Builds the table, Excel and per-property attribute lists for one class type, and links each
 * property attribute to its matching LYDataFieldAttribute in both directions. CreateAttributeField
 * reads the class-level attributes first, then the data-field list, because every later step
 * matches entries against that list by Property. Each private helper walks one list, attaches the
 * matching data field, fills in defaults such as quoted select names, captions or sort indexes,
 * and drops entries that match no data field.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Collections.Generic;

namespace OpenApi.Data
{
    /// <summary>
    /// 类属性相关字段集合
    /// </summary>
    public class LYAttributeField
    {
        /// <summary>
        /// 数据表绑定属性集合
        /// </summary>
        public LYTableBindAttribute Table { get; private set; }

        /// <summary>
        /// 导出相关属性
        /// </summary>
        public LYExcelAttribute Excel { get; private set; }

        /// <summary>
        /// 主键集合
        /// </summary>
        public List<LYDMLAttribute> PrimaryKeys
        {
            // Filters DMLFields anew on each read, so it follows later changes to that list; each
            // entry needs DataField set for IsPrimaryKey to be read.
            get { return DMLFields.FindAll(field => field.DataField.IsPrimaryKey); }
        }

        /// <summary>
        /// 属性集合
        /// </summary>
        public List<LYDataFieldAttribute> Fields { get; private set; }

        /// <summary>
        /// 展现字段集合
        /// <remarks>DataTable数据生成时调用</remarks>
        /// </summary>
        public List<LYDisplayAttribute> DisplayFields { get; private set; }

        /// <summary>
        /// DML字段集合
        /// </summary>
        public List<LYDMLAttribute> DMLFields { get; private set; }

        /// <summary>
        /// DML插入字段集合
        /// </summary>
        public List<LYCreateAttribute> CreateFields { get; private set; }

        /// <summary>
        /// Excel导入相关字段集合
        /// </summary>
        public List<LYImportAttribute> ImportFields { get; private set; }

        #region Constructors
        /// <summary>
        /// Every list starts empty rather than null, so the Get calls below can fill them in place.
        /// </summary>
        private LYAttributeField()
        {
            this.Table = new LYTableBindAttribute();
            this.Excel = new LYExcelAttribute();

            this.Fields = new List<LYDataFieldAttribute>();
            this.DisplayFields = new List<LYDisplayAttribute>();
            this.DMLFields = new List<LYDMLAttribute>();
            this.CreateFields = new List<LYCreateAttribute>();
            this.ImportFields = new List<LYImportAttribute>();
        }
        #endregion

        #region StaticMethods
        /// <summary>
        /// 创建属性记录
        /// </summary>
        /// <param name="db"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static LYAttributeField CreateAttributeField(ILYDB db, Type type)
        {
            LYAttributeField attribute = new LYAttributeField();

            //绑定数据表名称
            LYTableBindAttribute bind = new LYTableBindAttribute();
            // GetClass fills bind through ref and its result is ignored, so a class without the
            // attribute keeps the default LYTableBindAttribute.
            LYAttributeDictionary.GetClass<LYTableBindAttribute>(type, ref bind);
            attribute.Table = bind;

            LYExcelAttribute excel = new LYExcelAttribute();
            bool get = LYAttributeDictionary.GetClass<LYExcelAttribute>(type, ref excel);
            attribute.Excel = excel;

            // Runs only when GetClass returned false: an empty Title takes the table name, then an
            // empty SheetName takes that Title, so with Table.Name "Orders" both become "Orders".
            if (!get)
            {
                if (string.IsNullOrEmpty(attribute.Excel.Title))
                    attribute.Excel.Title = attribute.Table.Name;

                if (string.IsNullOrEmpty(attribute.Excel.SheetName))
                    attribute.Excel.SheetName = attribute.Excel.Title;
            }

            //获取所有属性特性
            LYAttributeDictionary.Get<LYDataFieldAttribute>(type, attribute.Fields);

            // Fields must be loaded before this point, since every helper below matches its
            // entries against attribute.Fields by Property.
            if (!LYAttributeDictionary.Get<LYDisplayAttribute>(type, attribute.DisplayFields))
                _SetDisplayFields(attribute.DisplayFields, attribute.Fields);

            //dml
            if (!LYAttributeDictionary.Get<LYDMLAttribute>(type, attribute.DMLFields))
                _FormatSelectName(attribute, db);

            //create
            if (!LYAttributeDictionary.Get<LYCreateAttribute>(type, attribute.CreateFields))
                _SetDataField<LYCreateAttribute>(attribute.CreateFields, attribute.Fields);

            //import
            if (!LYAttributeDictionary.Get<LYImportAttribute>(type, attribute.ImportFields))
                _SetDataField<LYImportAttribute>(attribute.ImportFields, attribute.Fields);

            return attribute;
        }

        internal static LYAttributeField CreateAttributeField<T>(ILYDB db) where T : class
        {
            return CreateAttributeField(db, typeof(T));
        }
        #endregion

        #region PrivateStatic
        /// <summary>
        /// 格式化DML字段名称
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="db"></param>
        static void _FormatSelectName(LYAttributeField attribute, ILYDB db)
        {
            // Unmatched entries are collected and removed after the walk, because removing from
            // DMLFields inside its own ForEach would change the list being enumerated.
            List<LYDMLAttribute> fields = new List<LYDMLAttribute>();

            attribute.DMLFields.ForEach(d =>
            {
                var field = attribute.Fields.Find(b => b.Property.Equals(d.Property));

                if (field != null)
                {
                    d.DataField = field;
                    field.DMLField = d;

                    // The upper-cased column name between the provider's quote marks: with
                    // EnclosedStart "[" and EnclosedStop "]" a field named id gives [ID]; with db
                    // null both marks format as nothing, giving ID.
                    d.InternalFieldName = string.Format(
                        "{1}{0}{2}", field.Name.ToUpper(), db?.EnclosedStart, db?.EnclosedStop
                    );

                    // An unset SelectName, or one equal to the field name, becomes the same quoted
                    // name; any other expression is aliased back to the field name, so "t.code" on
                    // field Code becomes t.code as [Code].
                    if (string.IsNullOrEmpty(d.SelectName) || d.SelectName == field.Name)
                    {
                        d.SelectName = string.Format(
                            "{1}{0}{2}", field.Name.ToUpper(), db?.EnclosedStart, db?.EnclosedStop
                        );
                    }
                    else
                    {
                        d.SelectName = string.Format(
                            "{0} as {2}{1}{3}",
                            d.SelectName,
                            field.Name,
                            db?.EnclosedStart,
                            db?.EnclosedStop
                        );
                    }
                }
                else
                {
                    fields.Add(d);
                }
            });

            fields.ForEach(d => attribute.DMLFields.Remove(d));
        }

        static void _SetDisplayFields(List<LYDisplayAttribute> attributes, List<LYDataFieldAttribute> fields)
        {
            List<LYDisplayAttribute> attrs = new List<LYDisplayAttribute>();

            // Entries with Index 0 are numbered from 101 upward in list order, after explicit
            // indexes up to 100: indexes 0, 5, 0 become 101, 5, 102 and sort to 5, 101, 102.
            int index = 100;

            attributes.ForEach(d =>
            {
                //排序
                if (d.Index == 0)
                {
                    d.Index = ++index;
                }

                //标题
                var field = fields.Find(b => b.Property.Equals(d.Property));

                if (field != null)
                {
                    d.DataField = field;
                    field.DisplayField = d;

                    if (string.IsNullOrEmpty(d.Caption))
                    {
                        d.Caption = field.Property.Name;
                    }
                }
                else
                {
                    attrs.Add(d);
                }
            });

            attrs.ForEach(d => attributes.Remove(d));
            // List.Sort is not stable, so entries with equal Index may end up in any relative
            // order.
            attributes.Sort((x, y) => x.Index.CompareTo(y.Index));
        }

        /// <summary>
        /// Shared linking for the create and import lists: each entry gets the data field with the
        /// same Property, and that field records the entry under the slot chosen by T's name.
        /// </summary>
        static void _SetDataField<T>(List<T> attributes, List<LYDataFieldAttribute> fields)
             where T : Attribute, ILYAttribute
        {
            List<T> attrs = new List<T>();

            attributes.ForEach(attr =>
            {
                // Entries with a null Property are skipped and stay in the list, unlike unmatched
                // entries, which are removed.
                if (attr.Property != null)
                {
                    var field = fields.Find(b => b.Property.Equals(attr.Property));

                    if (field != null)
                    {
                        // T is only known as Attribute and ILYAttribute, so DataField is set
                        // through dynamic dispatch, resolved at run time; a T without a settable
                        // DataField throws here.
                        dynamic v = attr;

                        v.DataField = field;

                        // Matches on the simple type name, so a T named otherwise gets DataField
                        // set but no back-link on the data field.
                        switch (typeof(T).Name)
                        {
                            case "LYDMLAttribute":
                                field.DMLField = attr as LYDMLAttribute;
                                break;
                            case "LYCreateAttribute":
                                field.CreateField = attr as LYCreateAttribute;
                                break;
                            case "LYDisplayAttribute":
                                field.DisplayField = attr as LYDisplayAttribute;
                                break;
                            case "LYImportAttribute":
                                field.ImportField = attr as LYImportAttribute;
                                break;
                        }
                    }
                    else
                    {
                        attrs.Add(attr);
                    }
                }
            });

            attrs.ForEach(d => attributes.Remove(d));
        }
        #endregion
    }
}
