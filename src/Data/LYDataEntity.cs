/*
 * Wraps one entity of type T together with the reflected field metadata of its type, and turns it
 * into SQL against an ILYDB. It covers reads by primary key or by command text, paged lists,
 * DataViews, JSON and XML text, and insert, update, merge and delete statements. Command text
 * passes through Parse, which fills the {field}, {table} and {sort} placeholders from
 * AttributeField, and is then handed to DB.CreateReader or DB.Execute. Overloads without an entity
 * argument act on the Entity property, so reads fill it in place and writes take their values from
 * it. When built with an LYDBContext, Insert and Execute add their commands to the context instead
 * of running them, while Update, Delete and the table methods call the database directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;
using System.Data.Common;
using OpenApi.Security;

namespace OpenApi.Data
{
    /// <summary>
    /// 字段记录类
    /// </summary>
    /// <typeparam name="T">实体类型</typeparam>
    public class LYDataEntity<T>
        where T : class, ILYDataEntity
    {
        /// <summary>
        /// Set only by the internal constructors; when non-null, Insert and Execute add an
        /// LYDBCommand to the context's Commands list and return 0 without touching the database.
        /// </summary>
        private LYDBContext _Context = null;
        /// <summary>
        /// Explicit table name override; while it is null or empty, the TableName getter falls back
        /// to the name from the entity's table attribute.
        /// </summary>
        private string _TableName;

        /// <summary>
        /// 获得当前数据库接口
        /// </summary>
        public ILYDB DB { get; private set; }

        /// <summary>
        /// 记录实体
        /// </summary>
        public T Entity { get; private set; }

        /// <summary>
        /// 字段反射
        /// </summary>
        public LYAttributeField AttributeField { get; private set; }

        /// <summary>
        /// 获得实体对应的数据表名
        /// </summary>
        public string TableName {
            get {
                // The attribute name is used lazily; assigning null or an empty string makes the
                // next read return the attribute name again, so the name can never be cleared to
                // empty this way.
                if (string.IsNullOrEmpty(this._TableName))
                    this._TableName = this.AttributeField.Table.Name;
                return _TableName;
            }
            set {
                this._TableName = value;
            }
        }

        /// <summary>
        /// 获得实体内添加动态属性
        /// </summary>
        public Dictionary<string, string> Attributes { get; private set; }

        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="context">数据库上下文</param>
        /// <param name="entity">记录实体</param>
        internal LYDataEntity(LYDBContext context, T entity)
        {
            // A context is mandatory on this path because DB is read from it on the next lines.
            if (context == null)
                throw new ArgumentNullException("context");

            this._Context = context;
            this.DB = this._Context.DB;
            // A null entity is replaced with a fresh instance from _CreateInstance, so Entity is
            // not left null after construction.
            this.Entity = entity == null ? this._CreateInstance() : entity;
            // Field metadata is derived from T and the database interface; every SQL builder below
            // reads its column lists, keys and flags from this object.
            this.AttributeField = LYAttributeField.CreateAttributeField<T>(this.DB);
            this.Attributes = new Dictionary<string, string>();
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="context">数据库上下文</param>
        internal LYDataEntity(LYDBContext context) : this(context, null) { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="db">数据库接口</param>
        /// <param name="entity">记录实体</param>
        public LYDataEntity(ILYDB db, T entity)
        {
            // Unlike the context constructor, db is not checked here; a null db leaves DB null,
            // and the later calls that check it throw DBIsNull.
            this.DB = db;
            this.Entity = entity == null ? this._CreateInstance() : entity;
            this.AttributeField = LYAttributeField.CreateAttributeField<T>(this.DB);
            this.Attributes = new Dictionary<string, string>();
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="db">数据库接口</param>
        public LYDataEntity(ILYDB db) : this(db, null) { }

        /// <summary>
        /// 构造方法
        /// </summary>
        public LYDataEntity()
        {
            // DB is never assigned on this path and its setter is private, so Parse and every
            // database method throw DBIsNull. Only members that never touch DB, such as Import,
            // the DataRow Read, CreateView from a list and the serializers, avoid that check.
            this.Entity = _CreateInstance();
            this.AttributeField = LYAttributeField.CreateAttributeField<T>(this.DB);
            this.Attributes = new Dictionary<string, string>();
        }

        #endregion

        #region 属性操作

        /// <summary>
        /// 将命令解析成可用于当前数据库类型的命令
        /// </summary>
        /// <param name="command">命令语句</param>
        public string Parse(string command)
        {
            // Collection and the CreatePage overloads have no DB check of their own and rely on
            // this one.
            if (this.DB == null)
                throw LYDBException.DBIsNull();

            // Placeholders are replaced by regex. Example: with selectable fields whose select and
            // internal names are Id and Name, table Users and no sort fields, "select {field} from
            // {table} order by {sort}" becomes "select Id,Name from Users order by Id".
            command = LYStringExtension.RegexReplace(command, @"\{field\}", this._GetSelectFields());
            command = LYStringExtension.RegexReplace(command, @"\{table\}", this.TableName);
            string sort = this._GetSortFields();
            // If no field is marked for sorting, the first DML field is used. With no DML fields
            // at all, the literal '' is substituted so that an order by clause still has an
            // expression.
            if (string.IsNullOrEmpty(sort))
                sort = this.AttributeField.DMLFields.Count > 0 ?
                    this.AttributeField.DMLFields[0].InternalFieldName : "''";
            command = LYStringExtension.RegexReplace(command, @"\{sort\}", sort);

            return command;
        }

        /// <summary>
        /// 将实体序列化成Json对象
        /// </summary>
        /// <param name="includeTypeName">是否序列化为包含类型的Json对象</param>
        public string JsonSerializer(bool includeTypeName)
        {
            return LYHelper.JsonSerializer(this.Entity, includeTypeName);
        }

        /// <summary>
        /// 将实体序列化成Json对象
        /// </summary>
        public string JsonSerializer()
        {
            // Same as JsonSerializer(true): the type name is included by default.
            return LYHelper.JsonSerializer(this.Entity, true);
        }
        
        /// <summary>
        /// 输入实体，将实体序列化成包含字段的Json对象
        /// </summary>
        /// <param name="entity">输入的实体</param>
        public string JsonEntitySerializer(T entity)
        {
            List<string> json = new List<string>();

            // Produces one JSON object per display field, in DisplayFields order, each with a
            // value member appended.
            this.AttributeField.DisplayFields.ForEach(delegate(LYDisplayAttribute field)
            {
                // Every closing brace in the field's JSON is replaced, so CreateJson is expected
                // to yield a flat object with a single closing brace. For example, {"name":"Id"}
                // becomes {"name":"Id","value":5} when GetStringValue returns 5. The value text is
                // inserted as-is, so it must already be valid JSON text.
                json.Add(field.CreateJson().Replace("}", string.Format(",\"value\":{0}}}"
                    , field.DataField.GetStringValue(entity))));
            });

            // The per-field objects are wrapped in a JSON array.
            return string.Format("[{0}]", json.Join(","));
        }

        /// <summary>
        /// 将类的实例序列化成包含字段的Json对象
        /// </summary>
        public string JsonEntitySerializer()
        {
            return this.JsonEntitySerializer(this.Entity);
        }

        /// <summary>
        /// 将类的实例序列化成Xml对象
        /// </summary>
        public string XmlSerializer()
        {
            return LYHelper.XmlSerializer(this.Entity);
        }

        /// <summary>
        /// 将类的实例转换成字符串
        /// </summary>
        public override string ToString()
        {
            List<string> str = new List<string>();

            // Builds name=value pairs over all DML fields using the C# property name, not the
            // column name, joined with &. For example, Id=5 and a Name whose value text is "Tom"
            // in quotes give Id=5&Name=Tom. Values are not URL-encoded, so an & or = inside a
            // value appears unescaped.
            this.AttributeField.DMLFields.ForEach(delegate(LYDMLAttribute field)
            {
                string name = field.Property.Name;
                // Double quotes are removed anywhere in the value text, not only at its ends.
                string value = field.DataField.GetStringValue(this.Entity).Replace("\"","");
                str.Add(string.Format("{0}={1}", name, value));
            });

            return str.Join("&");
        }
        #endregion

        #region 导入，导出，读取

        /// <summary>
        /// 通过指定的实体将DataRow行数据导入到实体中
        /// </summary>
        internal T Import(T entity,DataRow row)
        {
            // The row is required; a null entity is replaced by a fresh instance, which is the one
            // filled and returned.
            if (row == null)
                throw LYException.ArgumentNullException("row");

            if (entity == null) entity = this._CreateInstance();
            // Only fields marked AllowImport are copied. The column is looked up by Alias when one
            // is set, otherwise by the data field name, and DataRow's indexer throws
            // ArgumentException when that column is absent.
            this.AttributeField.ImportFields.ForEach(delegate(LYImportAttribute field)
            {
                if (field.AllowImport)
                {
                    string name = string.IsNullOrEmpty(field.Alias) ? field.DataField.Name : field.Alias;
                    field.DataField.InternalSetValue<T>(entity, row[name]);
                }
            });

            return entity;
        }

        /// <summary>
        /// 将DataRow行数据导入到实体中
        /// </summary>
        public T Import(DataRow row)
        {
            // Fills and returns the wrapped Entity itself, so the result and the Entity property
            // are the same object.
            return this.Import(this.Entity, row);
        }

        /// <summary>
        /// 通过指定的实体将DataRow行数据读取到实体中
        /// </summary>
        public bool Read(T entity, DataRow row)
        {
            if (row == null)
                throw LYException.ArgumentNullException("row");

            if (entity == null) entity = this._CreateInstance();
            bool succ = false;

            // Copies every field that allows select, reading the column named exactly as the
            // field. The result is true whenever Fields has at least one entry, whether or not any
            // field was copied, and false only for an entity type with no fields.
            this.AttributeField.Fields.ForEach(delegate(LYDataFieldAttribute field)
            {
                if (field.DMLField.AllowSelect)
                    field.InternalSetValue<T>(entity, row[field.Name]);
                succ = true;
            });

            return succ;
        }

        /// <summary>
        /// 将DataRow行数据读取到实体中
        /// </summary>
        public bool Read(DataRow row)
        {
            return this.Read(this.Entity, row);
        }

        /// <summary>
        /// 通过指定的实体将DataReader当前行数据读取到实体中
        /// </summary>
        public bool Read(T entity, LYDataReader reader)
        {
            // Only the reader's current row is read; the caller must already have advanced it, as
            // Read(T, command, parameters) and Collection do.
            if (reader == null)
                throw LYException.ArgumentNullException("reader");

            bool succ = false;

            this.AttributeField.Fields.ForEach(delegate(LYDataFieldAttribute field)
            {
                if (field.DMLField.AllowSelect)
                    field.InternalSetValue<T>(entity, reader[field.Name]);
                succ = true;
            });

            return succ;
        }

        /// <summary>
        /// 将DataReader当前行数据读取到实体中
        /// </summary>
        public bool Read(LYDataReader reader)
        {
            return this.Read(this.Entity, reader);
        }

        /// <summary>
        /// 通过指定的实体按条件读出数据库记录
        /// </summary>
        /// <param name="entity">指定的实体</param>
        public bool Read(T entity, string command, DbParameter[] parameters)
        {
            // Both checks run before Parse, so a missing table name surfaces as TableNameIsNull
            // rather than as a command with an empty table.
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();

            bool succ = false;

            // Placeholders are filled here. Text coming from _CreateSelectCommand is already
            // parsed, so this second pass finds nothing left to replace.
            command = this.Parse(command);
            using (LYDataReader reader = this.DB.CreateReader(command, parameters))
            {
                // Only the first row of the result is used and any further rows are ignored. An
                // empty result leaves the entity untouched and returns false.
                if (reader.Read())
                {
                    this.Read(entity, reader);
                    succ = true;
                }
            }

            return succ;
        }

        /// <summary>
        /// 通过指定命令读出数据库记录
        /// </summary>
        public bool Read(string command, DbParameter[] parameters)
        {
            return this.Read(this.Entity, command, parameters);
        }

        /// <summary>
        /// 通过指定命令读出数据库记录
        /// </summary>
        public bool Read(string command)
        {
            return this.Read(command, null);
        }

        /// <summary>
        /// 通过指定的实体按条件读出数据库记录
        /// </summary>
        /// <param name="entity">指定的实体</param>
        public bool Read(T entity)
        {
            DbParameter[] parameters;
            // The select is keyed on the entity's own primary key values, with null keys left out
            // of the where clause. With no non-null key at all, the command has no where and the
            // first row in sort order is read.
            string command = this._CreateSelectCommand(entity, out parameters);

            return this.Read(entity, command, parameters);
        }

        /// <summary>
        /// 按条件读出数据库记录
        /// </summary>
        public bool Read()
        {
            // Re-reads the wrapped Entity from the database by its current key values, overwriting
            // its selectable fields.
            return this.Read(this.Entity);
        }

        /// <summary>
        /// 通过指定命令创建器读出数据库记录
        /// </summary>
        public bool Read(CreateCommandMethod method)
        {
            // The creator receives DB and returns the command text, with its parameters through
            // the out argument; the text still goes through Parse, so it may use the placeholders.
            if (method == null)
                throw LYException.ArgumentNullException("method");

            DbParameter[] parameters;
            string command = method.Invoke(this.DB, out parameters);

            return this.Read(command, parameters);
        }
        #endregion

        #region CreateView

        /// <summary>
        /// 输入实体列表,创建DataRow可视表
        /// </summary>
        public DataView CreateView(List<T> entities)
        {
            // Columns come from DisplayFields, named by the data field name and typed by the
            // property type. Enum and bool properties are the exception: they become string
            // columns holding their ToString text, such as an enum member name or True/False.
            DataTable table = new DataTable();
            this.AttributeField.DisplayFields.ForEach(delegate(LYDisplayAttribute field)
            {
                Type type = field.Property.PropertyType;
                // The base type's name is "Enum" for enum types, whose base type is System.Enum.
                if (type.BaseType.Name == "Enum" || type.Name == "Boolean")
                    type = typeof(string);
                table.Columns.Add(field.DataField.Name, type);
            });

            entities.ForEach(delegate(T entity)
            {
                DataRow row = table.NewRow();
                this.AttributeField.DisplayFields.ForEach(delegate(LYDisplayAttribute field)
                {
                    // Values are read per row, and the same enum/bool test as the column setup
                    // converts them with ToString so they fit the string column type.
                    object value = field.GetValue<T>(entity);
                    Type type = field.Property.PropertyType;
                    string fieldName = field.DataField.Name;
                    if (type.BaseType.Name == "Enum" || type.Name == "Boolean")
                        row[fieldName] = value.ToString();
                    else
                        row[fieldName] = value;
                });
                table.Rows.Add(row);
            });

            // The DataView wraps a new in-memory table with no link back to the database or to the
            // entities.
            return new DataView(table);
        }

        /// <summary>
        /// 以指定命令建立可用于对象绑定的可视表
        /// </summary>
        /// <param name="command">命令语句</param>
        /// <param name="parameters">命令参数</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="stopIndex">终止行</param>
        public DataView CreateView(string command, DbParameter[] parameters, int startIndex, int stopIndex)
        {
            // startIndex and stopIndex pass straight to Collection, where a stopIndex of 0 means
            // no upper limit.
            List<T> entities = this.Collection(command, parameters, startIndex, stopIndex);

            return this.CreateView(entities);
        }

        /// <summary>
        /// 以指定命令建立可用于对象绑定的可视表
        /// </summary>
        /// <param name="command">命令语句</param>
        /// <param name="parameters">命令参数</param>
        public DataView CreateView(string command, DbParameter[] parameters)
        {
            List<T> entities = this.Collection(command, parameters, 0, 0);

            return this.CreateView(entities);
        }

        /// <summary>
        /// 以指定命令建立可用于对象绑定的可视表
        /// </summary>
        /// <param name="command">命令语句</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="stopIndex">终止行</param>
        public DataView CreateView(string command, int startIndex, int stopIndex)
        {
            List<T> entities = this.Collection(command, null, startIndex, stopIndex);

            return this.CreateView(entities);
        }

        /// <summary>
        /// 以指定命令建立可用于对象绑定的可视表
        /// </summary>
        public DataView CreateView(string command)
        {
            List<T> entities = this.Collection(command, null, 0, 0);

            return this.CreateView(entities);
        }

        /// <summary>
        /// 以指定命令建立可用于对象绑定的可视表
        /// </summary>
        /// <param name="method">命令创建器</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="stopIndex">终止行</param>
        public DataView CreateView(CreateCommandMethod method, int startIndex, int stopIndex)
        {
            if (method == null)
                throw LYException.ArgumentNullException("method");

            // The initial empty array does not matter, because the creator must assign its out
            // parameter.
            DbParameter[] parameters = new DbParameter[0];
            string command = method.Invoke(this.DB, out parameters);

            return this.CreateView(command, parameters, startIndex, stopIndex);
        }

        /// <summary>
        /// 建立可用于对象绑定的可视表
        /// </summary>
        /// <param name="startIndex">起始行</param>
        /// <param name="stopIndex">终止行</param>
        public DataView CreateView(int startIndex, int stopIndex)
        {
            // Uses the entity-keyed select from Collection(int, int), so the view holds only rows
            // matching the wrapped Entity's non-null primary keys.
            List<T> entities = this.Collection(startIndex, stopIndex);

            return this.CreateView(entities);
        }
        #endregion

        #region Collection

        /// <summary>
        /// 以指定命令返回实体列表
        /// </summary>
        /// <param name="command">命令语句</param>
        /// <param name="parameters">命令参数</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="stopIndex">终止行</param>
        public List<T> Collection(string command, DbParameter[] parameters, int startIndex, int stopIndex)
        {
            List<T> entities = new List<T>();

            // Parse also supplies the DB check, and the using block disposes the reader even if
            // reading throws.
            command = this.Parse(command);
            using (LYDataReader reader = this.DB.CreateReader(command, parameters))
            {
                bool eof = false;
                // Rows before startIndex are skipped by reading and discarding them; if the result
                // runs out first, eof is set and an empty list is returned.
                for (int i = 0; i < startIndex; i++)
                {
                    if (!reader.Read())
                    {
                        eof = true;
                        break;
                    }
                }
                // index counts rows from the start of the result, and a positive stopIndex stops
                // reading when index reaches it, giving the range [startIndex, stopIndex).
                // Example: startIndex 2 and stopIndex 5 skip rows 0 and 1, then read rows 2, 3 and
                // 4 while index goes 2→3→4→5, and stop at the check 5 >= 5, giving three entities.
                // A stopIndex of 0 or less reads to the end, and a positive stopIndex not above
                // startIndex yields an empty list.
                int index = startIndex;
                while (!eof)
                {
                    if (stopIndex > 0)
                    {
                        if (index++ >= stopIndex)
                            eof = true;
                    }

                    if (!eof && reader.Read())
                    {
                        // Each row gets its own new instance, so listing never modifies the
                        // wrapped Entity.
                        T entity = this._CreateInstance();
                        this.Read(entity, reader);
                        entities.Add(entity);
                    }
                    else
                        eof = true;
                }
            }

            return entities;
        }

        /// <summary>
        /// 以指定命令返回实体列表
        /// </summary>
        /// <param name="command">命令语句</param>
        /// <param name="parameters">命令参数</param>
        public List<T> Collection(string command, DbParameter[] parameters)
        {
            return this.Collection(command, parameters, 0, 0);
        }

        /// <summary>
        /// 以指定命令返回实体列表
        /// </summary>
        /// <param name="command">命令语句</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="stopIndex">终止行</param>
        public List<T> Collection(string command, int startIndex, int stopIndex)
        {
            return this.Collection(command, null, startIndex, stopIndex);
        }

        /// <summary>
        /// 以指定命令返回实体列表
        /// </summary>
        /// <param name="command">命令语句</param>
        public List<T> Collection(string command)
        {
            return this.Collection(command, null, 0, 0);
        }

        /// <summary>
        /// 以指定命令创建器返回实体列表
        /// </summary>
        /// <param name="method">命令创建器</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="stopIndex">终止行</param>
        public List<T> Collection(CreateCommandMethod method, int startIndex, int stopIndex)
        {
            if (method == null)
                throw LYException.ArgumentNullException("method");

            DbParameter[] parameters = new DbParameter[0];
            string command = method.Invoke(this.DB, out parameters);

            return this.Collection(command, parameters, startIndex, stopIndex);
        }

        /// <summary>
        /// 以指定命令创建器返回实体列表
        /// </summary>
        public List<T> Collection(CreateCommandMethod method)
        {
            return this.Collection(method, 0, 0);
        }

        /// <summary>
        /// 以指定命令返回实体列表
        /// </summary>
        /// <param name="command">命令</param>
        /// <param name="startIndex">起始行</param>
        /// <param name="stopIndex">终止行</param>
        public List<T> Collection(LYParameterCommand command, int startIndex, int stopIndex)
        {
            // The parameter command's text and parameters are used as they are, apart from the
            // Parse pass inside the called overload.
            return this.Collection(command.Command, command.Parameters, startIndex, stopIndex);
        }

        /// <summary>
        /// 以指定命令返回实体列表
        /// </summary>
        public List<T> Collection(LYParameterCommand command)
        {
            return this.Collection(command, 0, 0);
        }

        /// <summary>
        /// 根据已有实体按条件返回列表
        /// </summary>
        public List<T> Collection(int startIndex, int stopIndex)
        {
            DbParameter[] parameters;
            // The select is built from the wrapped Entity's non-null primary keys, so with all
            // keys null it lists the whole table in sort order.
            string command = this._CreateSelectCommand(this.Entity, out parameters);

            return this.Collection(command, parameters, startIndex, stopIndex);
        }

        /// <summary>
        /// 根据已有实体按条件返回列表
        /// </summary>
        public List<T> Collection()
        {
            return this.Collection(0, 0);
        }

        /// <summary>
        /// 根据指定数据表返回实体列表
        /// </summary>
        /// <param name="table">数据表</param>
        public List<T> Collection(DataTable table)
        {
            List<T> entities = new List<T>();
            // Rows go through the DataRow Read overload, so only fields allowing select are set,
            // and each of their columns must exist in the table.
            foreach (DataRow row in table.Rows)
            {
                T entity = this._CreateInstance();
                this.Read(entity, row);
                entities.Add(entity);
            }

            return entities;
        }
        #endregion

        #region CreatePage

        /// <summary>
        /// 创建数据分页
        /// </summary>
        public LYDataPage CreatePage()
        {
            DbParameter[] parameters;
            // _CreateSelectCommand already parses the text, so LYDataPage receives finished SQL.
            string command = this._CreateSelectCommand(this.Entity, out parameters);

            return new LYDataPage(this.DB, command, parameters);
        }

        /// <summary>
        /// 根据指定的命令创建器建立数据分页
        /// </summary>
        public LYDataPage CreatePage(CreateCommandMethod method)
        {
            if (method == null)
                throw LYException.ArgumentNullException("method");

            DbParameter[] parameters;
            // The creator's output is parsed here before it is handed to the page, so it may
            // contain placeholders.
            string command = this.Parse(method.Invoke(this.DB, out parameters));

            return new LYDataPage(this.DB, command, parameters);
        }

        /// <summary>
        /// 根据指定的命令创建数据分页
        /// </summary>
        /// <param name="pcmd">命令对象</param>
        public LYDataPage CreatePage(LYParameterCommand pcmd)
        {
            // Works like the creator overload, but the text and parameters come from the
            // LYParameterCommand.
            return new LYDataPage(this.DB, this.Parse(pcmd.Command), pcmd.Parameters);
        }
        #endregion

        #region 添加，更新，合并，删除

        /// <summary>
        /// 根据指定实体插入一条新记录
        /// </summary>
        public int Insert(T entity)
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();

            DbParameter[] parameters;
            // The column list and the value list are built with the same field filter, so they
            // stay aligned position by position.
            string command = this._CreateInsertCommand(entity, out parameters);

            int result = 0;
            // With a context, the insert is only queued under a key derived from the command text
            // and 0 is returned, so nothing is sent to the database here. Without a context, the
            // count from DB.Insert is returned.
            if (this._Context != null)
            {
                string key = LYCrypto.MD5.Encrypt(command, 64);
                this._Context.Commands.Add(new LYDBCommand(key, command, parameters));
            }
            else
                result = this.DB.Insert(command, parameters);

            return result;
        }

        /// <summary>
        /// 插入一条新记录
        /// </summary>
        public int Insert()
        {
            return this.Insert(this.Entity);
        }

        /// <summary>
        /// 尝试插入一条新记录
        /// </summary>
        public int TryInsert()
        {
            // Any exception from Insert is swallowed and 0 is returned, including those from the
            // DB and table-name checks. A queued insert also returns 0, so the result cannot tell
            // a failure from a queued insert.
            int result = 0;
            try {
                result = this.Insert();
            } catch { }

            return result;
        }

        /// <summary>
        /// 根据指定实体进行更新
        /// </summary>
        public int Update(T entity)
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();
            // A primary key is required because the where clause is built from the keys. Once keys
            // exist the clause is never empty, since a null key becomes an is null test.
            if (this.AttributeField.PrimaryKeys.Count == 0)
                throw new LYDBException("没有定义主键！");
            if (entity == null)
                throw new ArgumentNullException("entity");

            DbParameter[] parameters;
            string command = this._CreateUpdateCommand(entity, out parameters);

            // Runs immediately even when a context is present; only Insert and Execute are queued.
            return this.DB.Execute(command, parameters);
        }

        /// <summary>
        /// 进行数据更新
        /// </summary>
        public int Update()
        {
            return this.Update(this.Entity);
        }

        /// <summary>
        /// 根据指定实体指定模式进行更新
        /// </summary>
        /// <param name="propertyName">属性名</param>
        public int Update(T entity, string propertyName)
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();
            if (this.AttributeField.PrimaryKeys.Count == 0)
                throw new LYDBException("没有定义主键！");
            if (entity == null)
                throw new ArgumentNullException("entity");

            //构建参数
            List<DbParameter> parameters = new List<DbParameter>();
            // propertyName is matched against field names with ==, so the match is case-sensitive.
            // A name matching no field makes Find return null and the GetValue call throw
            // NullReferenceException. The same string is written into the set clause as the column
            // name.
            object value = this.AttributeField.Fields.Find(f => f.Name == propertyName).GetValue(entity);
            // The new value is bound under the parameter name value, and the key parameters are
            // appended after it.
            parameters.Add(this.DB.CreateParameter("value", value));

            //创建语句
            string primaryKeyWhere = this._GetPrimaryKeyWhere(entity, parameters, true);
            // Example with parameter char @ and one key Id: "update Users set Status=@value where
            // Id=@Id".
            string command = string.Format(@"update {0} set {1}={3}value where {2}"
                , this.TableName, propertyName, primaryKeyWhere, this.DB.ParemeterChar);

            return this.DB.Execute(command, parameters.ToArray());
        }

        /// <summary>
        /// 进行指定模式更新
        /// </summary>
        /// <param name="propertyName">属性名</param>
        public int Update(string propertyName)
        {
            return this.Update(this.Entity, propertyName);
        }

        /// <summary>
        /// 以指定实体数据合并数据库中的记录
        /// </summary>
        public int Merge(T entity)
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();
            if (entity == null)
                throw new ArgumentNullException("entity");
            if (this.AttributeField.PrimaryKeys.Count == 0)
                throw new LYDBException("没有定义主键！");

            int result = 0;

            //创建查询命令
            DbParameter[] parameters;
            // The existence probe uses the select by non-null keys. If a row exists the entity is
            // updated, otherwise it is inserted, and an insert made through a context is only
            // queued and returns 0.
            string command = this._CreateSelectCommand(entity, out parameters);
            if (this.DB.Exists(command, parameters))
                result = this.Update(entity);
            else
                result = this.Insert(entity);

            return result;
        }

        /// <summary>
        /// 将当前类实体合并到数据库中
        /// </summary>
        public int Merge()
        {
            return this.Merge(this.Entity);
        }

        /// <summary>
        /// 根据指定的实体从数据库中删除记录
        /// </summary>
        public int Delete(T entity)
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();
            if (entity == null)
                throw new ArgumentNullException("entity");
            if (this.AttributeField.PrimaryKeys.Count == 0)
                throw new LYDBException("没有定义主键！");

            DbParameter[] parameters;
            // The delete is keyed on every primary key, using is null for null keys, and runs
            // directly even when a context is present.
            string command = this._CreateDeleteCommand(entity, out parameters);

            return this.DB.Execute(command, parameters);
        }

        /// <summary>
        /// 从数据库中删除记录
        /// </summary>
        public int Delete(params object[] primaryKeys)
        {
            if (this.Entity == null)
                this.Entity = _CreateInstance();

            // Keys are assigned by position into the wrapped Entity, overwriting its values. With
            // keys Id and Code, Delete(7) sets Id to 7 and leaves Code as it was; extra arguments
            // are ignored.
            for (int i = 0; i < this.AttributeField.PrimaryKeys.Count; i++)
            {
                if (i < primaryKeys.Length)
                    this.AttributeField.PrimaryKeys[i].DataField.InternalSetValue<T>(this.Entity, primaryKeys[i]);
            }

            return this.Delete(this.Entity);
        }

        /// <summary>
        /// 从数据库删除当前操作记录
        /// </summary>
        public int Delete()
        {
            return this.Delete(this.Entity);
        }
        #endregion

        #region 执行，检测

        /// <summary>
        /// 根据指定类实体执行Sql语句
        /// </summary>
        public int Execute(string command)
        {
            return this.Execute(command, null);
        }

        /// <summary>
        /// 根据指定类实体及参数执行Sql语句
        /// </summary>
        public int Execute(string command, DbParameter[] parameters)
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            
            // Placeholders are filled before the command is queued or run, so queued text is final
            // SQL.
            command = this.Parse(command);

            int result = 0;
            // The context rule is the same as for Insert: with a context the command is queued and
            // 0 is returned.
            if (this._Context != null)
            {
                string key = LYCrypto.MD5.Encrypt(command, 64);
                this._Context.Commands.Add(new LYDBCommand(key, command, parameters));
            }
            else
                result = this.DB.Execute(command, parameters);

            return result;
        }

        /// <summary>
        /// 根据指定命令创建器创作带参数的数据库命令
        /// </summary>
        public int Execute(CreateCommandMethod method)
        {
            DbParameter[] parameters;
            // The creator's text and parameters go through the two-argument Execute, so they are
            // parsed and may be queued.
            string command = method.Invoke(this.DB, out parameters);

            return this.Execute(command, parameters);
        }

        /// <summary>
        /// 检测表是否存在
        /// </summary>
        public bool Exists()
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();

            // Checks table existence by name only; the columns are not compared with the entity's
            // fields.
            return this.DB.TableExists(this.TableName);
        }
        #endregion

        #region 创建，更改，删除

        /// <summary>
        /// 根据特性创建数据库表
        /// </summary>
        public bool CreateTable()
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();

            // Column definitions come from T's create attributes, built as database-specific field
            // objects by _CreateFields.
            List<LYDBFieldBase> fields = this._CreateFields();
            return this.DB.CreateTable(this.TableName, fields);
        }

        /// <summary>
        /// 创建序列
        /// </summary>
        public bool CreateSequence()
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();

            bool succ = true;
            // Only DML fields with non-empty Sequence text need a sequence; an entity without any
            // returns true.
            var seq = this.AttributeField.DMLFields.FindAll(field => !string.IsNullOrEmpty(field.Sequence));
            if (seq.Count > 0)
                seq.ForEach(delegate(LYDMLAttribute s)
                {
                    // The sequence name is the text before the first dot, so S1.X gives S1; text
                    // without a dot is used whole.
                    string name = s.Sequence.Split('.')[0];
                    // && short-circuits, so after the first failure the remaining sequences are
                    // not created and the result stays false.
                    succ = succ && this.DB.CreateSequence(name);
                });

            return succ;
        }

        /// <summary>
        /// 快速清空表数据
        /// </summary>
        public bool Truncate()
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();

            return this.DB.Truncate(this.TableName);
        }

        /// <summary>
        /// 删除数据库表
        /// </summary>
        public bool DropTable()
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();
            if (string.IsNullOrEmpty(this.TableName))
                throw LYDBException.TableNameIsNull();

            // The object kind is passed to the general Drop call as the string Table.
            return this.DB.Drop("Table", this.TableName);
        }

        /// <summary>
        /// 创建索引
        /// </summary>
        /// <param name="fields">字段，以逗号分隔</param>
        public void CreateIndex(string fields)
        {
            if (this.DB == null)
                throw LYDBException.DBIsNull();

            // Unlike the other table methods there is no TableName check here, and fields is
            // passed through unchanged as a comma-separated list.
            this.DB.CreateIndex(this.TableName, fields);
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 创建实体类型实例
        /// </summary>
        private T _CreateInstance()
        {
            // Non-public constructors are included, so entity types may hide their parameterless
            // constructor. A type with no parameterless instance constructor makes Activator throw
            // MissingMethodException.
            BindingFlags binding = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

            return Activator.CreateInstance(typeof(T), binding, null, new object[0], null) as T;
        }

        /// <summary>
        /// 获得 Select 查询字段
        /// </summary>
        private string _GetSelectFields()
        {
            // Takes the SelectName of each selectable DML field in DMLFields order; this is the
            // text substituted for {field}.
            return this.AttributeField.DMLFields.FindAll(f => f.AllowSelect).ConvertAll(field =>
            {
                return field.SelectName;
            }).Join(",");
        }

        /// <summary>
        /// 获得排序字段
        /// </summary>
        private string _GetSortFields()
        {
            List<string> sort = new List<string>();
            // Each sort field contributes its internal name and OrderBy text, for example
            // CreatedAt desc, joined with commas in DMLFields order. An empty result makes Parse
            // fall back to the first DML field.
            this.AttributeField.DMLFields.ForEach(delegate(LYDMLAttribute field)
            {
                if (field.IsSort)
                    sort.Add(string.Format("{0} {1}", field.InternalFieldName, field.OrderBy));
            });

            return sort.Join(",");
        }

        /// <summary>
        /// 获得 Insert 插入字段
        /// </summary>
        private string _GetInsertFields()
        {
            // Skips automatic fields and fields not allowed in inserts. _GetInsertValues applies
            // the same test, so both lists keep the same order and length.
            return this.AttributeField.DMLFields.Map<LYDMLAttribute, string>(field =>
            {
                if (field.DataField.IsAutomatic || !field.AllowInsert)
                    return null;
                else
                    return field.InternalFieldName;
            }).Join(",");
        }

        /// <summary>
        /// 获得主键条件 where 语句
        /// </summary>
        private string _GetPrimaryKeyWhere(T entity, List<DbParameter> parameters, bool allowNullValue)
        {
            List<string> primaryKeyWhere = new List<string>();

            // Example with parameters supported and char @: keys Id=5 and a null Code give
            // "Id=@Id" and one parameter when allowNullValue is false, and "Id=@Id and Code is
            // null" when it is true.
            this.AttributeField.PrimaryKeys.ForEach(delegate(LYDMLAttribute primary)
            {
                object value = primary.InternalGetValue<T>(entity);
                // The comparison is against DBNull.Value, so a key counts as null only when
                // InternalGetValue returns DBNull.Value.
                if (value != DBNull.Value)
                {
                    // The column is written as InternalFieldName and the placeholder as the data
                    // field name. Parameters are appended to the caller's list, so they follow any
                    // set-clause parameters already there.
                    if (this.DB.SupportParameter)
                    {
                        primaryKeyWhere.Add(string.Format(@"{0}={1}{2}"
                            , primary.InternalFieldName, this.DB.ParemeterChar, primary.DataField.Name));
                        DbParameter parameter = this.DB.CreateParameter(primary, value);
                        parameters.Add(parameter);
                    }
                    else
                    {
                        // Without parameter support, the value is written inline as literal text,
                        // formatted by the database for the field type.
                        string valueString = this.DB.GetValueString(value, primary.DataField.Type);
                        primaryKeyWhere.Add(string.Format(@"{0}={1}"
                            , primary.InternalFieldName, valueString));
                    }
                }
                else
                {
                    if (allowNullValue)
                        primaryKeyWhere.Add(string.Format(@"{0} is null"
                            , primary.InternalFieldName));
                }
            });

            return primaryKeyWhere.Join(" and ");
        }

        /// <summary>
        /// 生成按主键查询的命令
        /// </summary>
        private string _CreateSelectCommand(T entity, out DbParameter[] parameters)
        {
            // The placeholders are resolved by the Parse call at the end, so the returned text is
            // final SQL.
            string command = "select {field} from {table}";
            List<DbParameter> lParameters = new List<DbParameter>();

            //创建主键条件
            string primaryKeyWhere = this._GetPrimaryKeyWhere(entity, lParameters, false);
            // An empty key condition leaves out the where keyword, so the select stays valid.
            if (primaryKeyWhere != string.Empty)
                primaryKeyWhere = string.Format("where {0}", primaryKeyWhere);

            parameters = lParameters.ToArray();

            return this.Parse(string.Format("{0} {1} order by {{sort}}", command, primaryKeyWhere));
        }

        /// <summary>
        /// 插入值
        /// </summary>
        private string _CreateInsertCommand(T entity, out DbParameter[] parameters)
        {
            List<DbParameter> lParameters = new List<DbParameter>();

            string fields = this._GetInsertFields();
            string values = this._GetInsertValues(entity, lParameters);

            // Example with parameter char @ and insertable fields Name and Age: "insert into Users
            // (Name,Age) values (@Name,@Age)".
            string command = string.Format("insert into {0} ({1}) values ({2})", this.TableName, fields, values);
            parameters = lParameters.ToArray();

            return command;
        }

        /// <summary>
        /// 生成插入值
        /// </summary>
        private string _GetInsertValues(T entity, List<DbParameter> parameters)
        {
            List<string> values = new List<string>();
            this.AttributeField.DMLFields.ForEach(delegate(LYDMLAttribute field)
            {
                if (!field.DataField.IsAutomatic && field.AllowInsert)
                {
                    // Sequence text takes priority and is written as the value expression itself,
                    // with no parameter. Otherwise the value is bound as a parameter when both the
                    // database and the field allow it, or inlined as a literal.
                    if (!string.IsNullOrEmpty(field.Sequence))
                        values.Add(field.Sequence);
                    else if (this.DB.SupportParameter && field.DataField.IsParameter)
                    {
                        values.Add(string.Format("{0}{1}"
                            , this.DB.ParemeterChar, field.DataField.Name));
                        parameters.Add(this.DB.CreateParameter(field, field.InternalGetValue<T>(entity)));
                    }
                    else
                        values.Add(this.DB.GetValueString(field.InternalGetValue<T>(entity), field.DataField.Type));
                }
            });

            return values.Join(",");
        }

        /// <summary>
        /// 更新值生成
        /// </summary>
        private string _CreateUpdateCommand(T entity, out DbParameter[] parameters)
        {
            List<DbParameter> lParameters = new List<DbParameter>();

            string tableName = this.TableName;
            // Set values are built first, so their parameters come before the key parameters,
            // matching their order in the command text.
            string updateValues = this._GetUpdateValues(entity, lParameters);
            string primaryKeyWhere = this._GetPrimaryKeyWhere(entity, lParameters, true);

            string command = string.Format("update {0} set {1} where {2}"
                , tableName, updateValues, primaryKeyWhere);
            parameters = lParameters.ToArray();

            return command;
        }

        /// <summary>
        /// 生成更新键值
        /// </summary>
        private string _GetUpdateValues(T entity, List<DbParameter> parameters)
        {
            List<string> values = new List<string>();
            this.AttributeField.DMLFields.ForEach(delegate(LYDMLAttribute field)
            {
                // Primary keys, automatic fields and fields not allowed in updates are left out of
                // the set clause.
                if (!field.DataField.IsAutomatic && field.AllowUpdate && !field.DataField.IsPrimaryKey)
                {
                    if (this.DB.SupportParameter && field.DataField.IsParameter)
                    {
                        values.Add(string.Format("{0}={1}{2}"
                            , field.InternalFieldName, this.DB.ParemeterChar, field.DataField.Name));
                        parameters.Add(this.DB.CreateParameter(field, field.InternalGetValue<T>(entity)));
                    }
                    else
                    {
                        // Sequence text is only considered in this literal branch; a field bound
                        // as a parameter sends its current value instead.
                        string valueString = string.IsNullOrEmpty(field.Sequence) ? this.DB.GetValueString(field.InternalGetValue<T>(entity), field.DataField.Type)
                            : field.Sequence;
                        values.Add(string.Format("{0}={1}", field.DataField.Name, valueString));
                    }
                }
            });

            return values.Join(",");
        }

        /// <summary>
        /// 删除命令生成
        /// </summary>
        private string _CreateDeleteCommand(T entity, out DbParameter[] parameters)
        {
            List<DbParameter> lParameters = new List<DbParameter>();

            string tableName = this.TableName;
            string primaryKeyWhere = this._GetPrimaryKeyWhere(entity, lParameters, true);

            string command = string.Format("delete from {0} where {1}", tableName, primaryKeyWhere);
            parameters = lParameters.ToArray();

            return command;
        }

        /// <summary>
        /// 创建字段
        /// </summary>
        private List<LYDBFieldBase> _CreateFields()
        {
            // The field class is found by name, the database's base type plus Field. For a name
            // that is not assembly-qualified, Type.GetType searches only the calling assembly and
            // the core library.
            string typeName = string.Format("{0}Field", this.DB.GetBaseType());
            Type type = Type.GetType(typeName);

            return this.AttributeField.CreateFields.ConvertAll<LYDBFieldBase>(delegate(LYCreateAttribute c)
            {
                // Fields not allowed in creation map to null and are filtered out afterwards; each
                // created object receives its create attribute through a non-public constructor.
                if (!c.AllowCreate) return null;
                return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] {
                        c }, null) as LYDBFieldBase;
            }).FindAll(f => f != null);
        }
        #endregion
    }
}
