/*
 * Builds Oracle DDL text from in-memory descriptions. LYOracleTable holds a table name,
 * tablespace, fields, and a partition and sub-partition description. Its CreateDDL joins the
 * CREATE TABLE clause, each field's column clause, an optional TABLESPACE and the partition
 * clause. LYOraclePartition turns its LYOraclePartitionValue list into one PARTITION entry per
 * value; when a sub-partition is given, it nests the full set of sub-partition values under each
 * entry. Column comments are built as separate statements, so Create runs the CREATE TABLE first
 * and then each comment, and only when the table doesn't exist yet.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;

namespace OpenApi.Data
{
    /// <summary>
    /// Oracle 分区信息
    /// </summary>
    public class LYOraclePartition
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 分区类型
        /// </summary>
        public LYOraclePartitionType PartitionType { get; set; }

        /// <summary>
        /// 分区值
        /// </summary>
        public List<LYOraclePartitionValue> PartitionValues { get; set; }

        /// <summary>
        /// Internal default with an empty FieldName. LYOracleTable starts with these, so no
        /// partition clause is emitted until a field name is set.
        /// </summary>
        internal LYOraclePartition()
        {
            FieldName = string.Empty;
            PartitionType = LYOraclePartitionType.Range;
            PartitionValues = new List<LYOraclePartitionValue>();
        }

        /// <summary>
        /// 构造一个新的分区描述
        /// </summary>
        public LYOraclePartition(string fieldName, LYOraclePartitionType partitionType)
            : this()
        {
            this.FieldName = fieldName;
            this.PartitionType = partitionType;
        }

        /// <summary>
        /// 构造一个新的分区描述
        /// </summary>
        public LYOraclePartition(string fieldName)
            : this(fieldName, LYOraclePartitionType.Range)
        { 
        }

        private string _CreatePartitionDDL(LYOraclePartition subpartition)
        { 
            List<string> pps = new List<string>();

            List<string> ps = new List<string>();

            // Builds one PARTITION entry per value. The shared ps list is cleared at the start of
            // each value and joined into pps at the end, so the parts of one value never mix with
            // the next.
            this.PartitionValues.ForEach(v => 
            {
                ps.Clear();

                // Partition names use FieldName as given plus the value; for example, field AREA
                // and value 100 give "AREA_100". The PARTITION BY column, by contrast, is
                // upper-cased in CreateDDL.
                var name = string.Format("{0}_{1}", this.FieldName, v.Value);

                ps.Add(string.Format(" PARTITION \"{0}\"", name));

                // Range emits VALUES LESS THAN and List emits VALUES. Any other type gets no bound
                // clause.
                switch (this.PartitionType)
                { 
                    case LYOraclePartitionType.Range:
                        ps.Add(string.Format(" VALUES LESS THAN ({0})",v.Value));
                        break;
                    case LYOraclePartitionType.List:
                        ps.Add(string.Format(" VALUES ({0})",v.Value));
                        break;
                }

                if (!string.IsNullOrEmpty(v.SpaceName))
                    ps.Add(string.Format(" TABLESPACE {0}", v.SpaceName));

                // Every partition repeats the full sub-partition list, with names built from this
                // partition's name.
                if (subpartition != null
                    && !string.IsNullOrEmpty(subpartition.FieldName))
                    ps.Add(_CreateSubpartitionDDL(name, subpartition));

                pps.Add(ps.Join());
            });

            return string.Format("({0})", pps.Join(","));
        }

        private string _CreateSubpartitionDDL(string name, LYOraclePartition partition)
        { 
            List<string> spps = new List<string>();

            List<string> sps = new List<string>();

            partition.PartitionValues.ForEach(v => 
            {
                sps.Clear();

                // Sub-partition names chain the parent partition name, the sub-partition field and
                // the value, so AREA_100 with field TYPE and value 1 gives "AREA_100_TYPE_1". Only
                // List sub-partitions get a VALUES clause.
                sps.Add(string.Format(" SUBPARTITION \"{0}_{1}_{2}\"", name, partition.FieldName, v.Value));
              
                if (partition.PartitionType == LYOraclePartitionType.List )
                    sps.Add(string.Format(" VALUES ({0})",v.Value));

                if (!string.IsNullOrEmpty(v.SpaceName))
                    sps.Add(string.Format(" TABLESPACE {0}", v.SpaceName));

                spps.Add(sps.Join());
            });

            return string.Format("({0})", spps.Join(","));        
        }

        public string CreateDDL(LYOraclePartition subpartition)
        {
            // A sub-partition counts only when it exists and has a field name, which is the same
            // test _CreatePartitionDDL uses.
            var existsSubpartition = subpartition != null && !string.IsNullOrEmpty(subpartition.FieldName);

            // Rules enforced here: sub-partitions are allowed only under a Range partition, and
            // the sub-partition itself may not be Range.
            if (this.PartitionType != LYOraclePartitionType.Range && existsSubpartition)
                throw new LYDBException("分区创建错误，只有Range分区才能创建子分区！");

            if (existsSubpartition && subpartition.PartitionType == LYOraclePartitionType.Range)
                throw new LYDBException("分区创建错误，子分区不能是Range分区！");

            List<string> ps = new List<string>();
            // The type is the enum name upper-cased, so Range with field Area gives PARTITION BY
            // RANGE ("AREA").
            ps.Add(string.Format(" PARTITION BY {0} (\"{1}\")",this.PartitionType.ToString().ToUpper(),this.FieldName.ToUpper()));

            if (existsSubpartition)
                ps.Add(string.Format(" SUBPARTITION BY {0} (\"{1}\")",subpartition.PartitionType.ToString().ToUpper(),subpartition.FieldName.ToUpper()));

            ps.Add(_CreatePartitionDDL(subpartition));

            return ps.Join();                  
        }

        public string CreateDDL()
        {
            return this.CreateDDL(null);        
        }
    }

    /// <summary>
    /// Oracle 分区值
    /// </summary>
    public class LYOraclePartitionValue
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 表空间名称
        /// </summary>
        public string SpaceName { get; set; }

        /// <summary>
        /// 构造一个分区值的新实例
        /// </summary>
        public LYOraclePartitionValue(string name, string value, string spaceName)
        {
            this.Name= name;
            this.Value= value;
            this.SpaceName = spaceName;
        }

        /// <summary>
        /// 构造一个分区值的新实例
        /// </summary>
        public LYOraclePartitionValue(string name, string value)
            : this(name, value, string.Empty)
        { }
    }

    /// <summary>
    /// Oracle 表信息,用于创建表、表空间等
    /// </summary>
    public class LYOracleTable
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 空间名称
        /// </summary>
        public string SpaceName { get; set; }

        /// <summary>
        /// 字段集合
        /// </summary>
        public List<LYOracleField> Fields { get; set; }

        /// <summary>
        /// 分区信息
        /// </summary>
        public LYOraclePartition Partition { get; set; }

        /// <summary>
        /// 子分区信息
        /// </summary>
        public LYOraclePartition Subpartition { get; set; }

        /// <summary>
        /// 构造一个 oracle 表信息实例,用于创建表、表空间等
        /// </summary>
        public LYOracleTable(string name, string spaceName)
        {
            this.Name= name;
            this.SpaceName = spaceName;
            this.Fields = new List<LYOracleField>();
            // Partition and Subpartition start as empty descriptions rather than null, so callers
            // can fill them in directly. CreateDDL skips the partition clause while
            // Partition.FieldName is empty.
            this.Partition = new LYOraclePartition();
            this.Subpartition = new LYOraclePartition();                
        }

        /// <summary>
        /// 构造一个 oracle 表信息实例,用于创建表、表空间等
        /// </summary>
        public LYOracleTable(string name)
            : this(name, string.Empty)
        { 
        }

        public string CreateCommentDDL()
        {
            // Each statement is prefixed with a space and ended with a semicolon so they form one
            // script text.
            return _CreateCommentDDL().ConvertAll(c => string.Format(" {0};", c)).Join();
        }

        /// <summary>
        /// One Comment on Column statement for each field with a comment, each run on its own.
        /// </summary>
        internal List<string> _CreateCommentDDL()
        {
            List<string> cs = new List<string>();

            this.Fields.ForEach(f => 
            {
                // Only fields with a comment get a statement. Single quotes are doubled, so it's
                // becomes 'it''s'. Table and column names are upper-cased and quoted.
                if (!string.IsNullOrEmpty(f.Comment))
                    cs.Add(string.Format("Comment on Column \"{0}\".\"{1}\" is '{2}'",this.Name.ToUpper(),f.Name.ToUpper(),f.Comment.Replace("'", "''")));
            });

            return cs;
        }

        public string CreateDDL()
        {
            List<string> fs = new List<string>();

            // Each field supplies its own column clause. The table name goes in unquoted and as
            // given.
            this.Fields.ForEach(f => fs.Add(f.CreateFieldTypeName()));

            List<string> ps = new List<string>();

            ps.Add(string.Format("CREATE TABLE {0} ({1})",this.Name, fs.Join(",")));

            if (!string.IsNullOrEmpty(this.SpaceName))
                ps.Add(string.Format(" TABLESPACE {0}", this.SpaceName));

            // Subpartition is passed along; an empty one adds no sub-partition clause.
            if (this.Partition != null && !string.IsNullOrEmpty(this.Partition.FieldName))
                ps.Add(this.Partition.CreateDDL(this.Subpartition));

            return ps.Join();        
        }

        public void Create(ILYDB db)
        {
            // Nothing runs when the table already exists, so an existing table's columns and
            // comments are left unchanged.
            if (!db.TableExists(this.Name))
            { 
                string ddl = CreateDDL();
                db.Execute(ddl);            
                // Comments are statements of their own, run after the CREATE TABLE.
                _CreateCommentDDL().ForEach(c => db.Execute(c));
            }
        }

        public LYOracleCTL CreateCTL(string ctlName)
        {
            // Returns the control object after BeginCreate has been called on it.
            var ctl = new LYOracleCTL(ctlName, this);
            ctl.BeginCreate();
            return ctl;
        }
    }
}
