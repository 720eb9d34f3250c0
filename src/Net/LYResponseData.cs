/*
 * Holds a REST response: a success flag and the body parsed by JavaScriptSerializer into plain
 * objects. GetValue converts either the whole result or one named member of it with Convert.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace OpenApi.Net
{
    /// <summary>
    /// REST 应答数据类
    /// </summary>
    public class LYResponseData
    {
        private object _Result;

        public bool Success
        {
            get;
            private set;
        }

        /// <summary>
        /// An instance built here has no parsed result, and Success stays false.
        /// </summary>
        public LYResponseData()
        {
        }

        internal LYResponseData(bool success, string json)
        {
            this.Success = success;
            this._Result = new JavaScriptSerializer().DeserializeObject(json);
        }

        /// <summary>
        /// 获取整个应答值。
        /// </summary>
        public T GetValue<T>()
        {
            return this._Result.Convert<T>();
        }

        /// <summary>
        /// 获取应答对象中指定名称的值。
        /// </summary>
        public T GetValue<T>(string name)
        {
            IDictionary<string, object> values = this._Result as IDictionary<string, object>;
            object value = null;
            // A missing name or a result that is not an object leaves value null before
            // conversion.
            if (values != null) values.TryGetValue(name, out value);
            return value.Convert<T>();
        }
    }
}
