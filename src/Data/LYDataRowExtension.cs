using System.Data;

namespace OpenApi.Data
{
    /// <summary>
    /// 数据行扩展方法集
    /// </summary>
    public static class LYDataRowExtension
    {
        /// <summary>
        /// 获取数据行的值
        /// </summary>
        /// <typeparam name="T">转换的值</typeparam>
        /// <param name="row">当前数据行</param>
        /// <param name="name">字段名称</param>
        /// <returns></returns>
        public static T GetValue<T>(this DataRow row, string name)
        {
            object value = row[name];

            try
            {
                // Any conversion failure, including DBNull or a bad format, yields default(T)
                // instead of throwing; a missing column name still throws from row[name].
                value = LYConvert.ChangeType(value, typeof(T));
            }
            catch
            {
                value = default(T);
            }

            return (T)value;
        }

        /// <summary>
        /// 获取数据行的值,string返回
        /// </summary>
        /// <param name="row"></param>
        /// <param name="name">字段名称</param>
        /// <returns></returns>
        public static string GetValue(this DataRow row, string name)
        {
            return LYDataRowExtension.GetValue<string>(row, name);
        }
    }
}
