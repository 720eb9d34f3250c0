/*
 * Turns an object into one of three text forms: an HTML form body for POST, a JSON fragment, or an
 * XML fragment. Each public serializer sorts the value into a kind (simple value, collection,
 * ILYDataEntity, other object) and hands it to a private builder. The collection builders call the
 * public serializer again for each element, so nested data recurses through the same dispatch.
 * Entities are read through the LYDataFieldAttribute list that LYAttributeDictionary supplies for
 * their type, and other objects through all their public properties by reflection. Single values
 * are quoted and formatted largely by ToValueString.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;

namespace OpenApi
{
    /// <summary>
    /// 提供值序列化的公共帮助。
    /// </summary>
    public static class LYHelper
    {
        /// <summary>
        /// 获取 HTML POST 数据格式化值。
        /// </summary>
        /// <param name="data">类型实例。</param>
        /// <param name="parameterName">参数名称。</param>
        /// <param name="index">队列序号。</param>
        /// <returns>返回序列化值。</returns>
        public static string ParameterSerializer(object data, string parameterName, int index)
        {
            // A null name is treated as empty, but null data throws NullReferenceException at the
            // GetType call below.
            if (parameterName == null) parameterName = string.Empty;
            string postMessage = string.Empty;
            Type parameterType = data.GetType();
            // The order of these checks decides the format: a value counted as a base type is
            // never treated as a collection or entity, and an ILYDataEntity is read by its fields
            // rather than by plain reflection.
            if (parameterType.IsBaseType())
            {
                postMessage = _CreateBaseData(data, parameterName, index);
            }
            else if (data.IsCollection())
            {
                // Collections ignore the caller's index; each element is numbered from 0 by its
                // position. A generic type that is not enumerable, as a dictionary's key/value
                // pair, is posted as an object.
                postMessage = _CreateGenericData(data, parameterName);
            }
            else if (data is Data.ILYDataEntity)
            {
                postMessage = _CreateEntityData(data, parameterName, index);
            }
            else
            {
                postMessage = _CreateObjectData(data, parameterName, index);
            }
            return postMessage;
        }

        /// <summary>
        /// 获取 HTML POST 数据格式化值。
        /// </summary>
        /// <param name="data">类型实例。</param>
        /// <param name="index">数据序号。</param>
        /// <returns>返回序列化值。</returns>
        public static string ParameterSerializer(object data, int index)
        {
            // With an empty name, a base value posts as "=value", and collection elements of base
            // type post as "[]=value".
            return ParameterSerializer(data, string.Empty, index);
        }

        /// <summary>
        /// 获取 HTML POST 数据格式化值。
        /// </summary>
        /// <param name="data">类型实例。</param>
        /// <returns>返回序列化值。</returns>
        public static string ParameterSerializer(object data)
        {
            // Index -1 marks a top-level value, so objects and entities post plain Prop=value
            // pairs with no name prefix.
            return ParameterSerializer(data, string.Empty, -1);
        }        

        /// <summary>
        /// Example: name "ids" and value "a b" give "ids[]=a+b" for index 0 or above, and "ids=a+b"
        /// for a negative index. The index number itself is never written; only the [] suffix is.
        /// </summary>
        private static string _CreateBaseData(object data, string parameterName, int index)
        {
            if (index >= 0)
                return string.Format("{0}[]={1}", parameterName, WebUtility.UrlEncode(data.ToString()));
            else
                return string.Format("{0}={1}", parameterName, WebUtility.UrlEncode(data.ToString()));
        }

        /// <summary>
        /// Reads every public property and skips null values. Example: parameterName "p", index 2
        /// and property A = 1 give "p[2][A]=1". With index -1 the same property gives "A=1", and
        /// parameterName is not used.
        /// </summary>
        private static string _CreateObjectData(object data, string parameterName, int index)
        {
            List<string> content = new List<string>();
            PropertyInfo[] properties = data.GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                object value = property.GetValue(data, null);
                if (value != null)
                {
                    string strValue = WebUtility.UrlEncode(value.ToString());
                    if (index >= 0)
                        content.Add(string.Format("{0}[{1}][{2}]={3}", parameterName, index, property.Name, strValue));
                    else
                        content.Add(string.Format("{0}={1}", property.Name, strValue));
                }
            }
            return content.Join("&");
        }

        /// <summary>
        /// Fields come from the type's LYDataFieldAttribute list, and each GetStringValue result is
        /// URL-encoded with no null check, unlike _CreateObjectData.
        /// </summary>
        private static string _CreateEntityData(object data, string parameterName, int index)
        {
            Type dataType = data.GetType();
            List<Data.LYDataFieldAttribute> attributes = new List<Data.LYDataFieldAttribute>();
            LYAttributeDictionary.Get<Data.LYDataFieldAttribute>(dataType, attributes);
            List<string> content = new List<string>();
            attributes.ForEach((field) => {
                string propertyName = field.Property.Name;
                string strValue = WebUtility.UrlEncode(field.GetStringValue(data));
                if (index >= 0)
                    content.Add(string.Format("{0}[{1}][{2}]={3}", parameterName, index, propertyName, strValue));
                else
                    content.Add(string.Format("{0}={1}", propertyName, strValue));
            });            
            return content.Join("&");
        }

        /// <summary>
        /// dynamic lets the enumeration work for any enumerable array or generic type.
        /// </summary>
        private static string _CreateGenericData(dynamic data, string parameterName)
        {
            List<string> content = new List<string>();
            // Each element gets its position as index, starting at 0. This switches base elements
            // to the "name[]=" form and objects to "name[i][Prop]=". Example: two objects with A =
            // 1 and A = 2 under "rows" give "rows[0][A]=1&rows[1][A]=2".
            int index = 0;
            foreach (var row in data)
            {
                content.Add(LYHelper.ParameterSerializer(row, parameterName, index));
                index++;
            }            
            return content.Join("&");
        }        

        /// <summary>
        /// 获取 JavaScript 对象节点数据。
        /// </summary>
        /// <param name="instance">类型实例。</param>
        /// <param name="includeTypeName">是否包含类型名称。</param>
        /// <returns>返回对象 JSON 格式字符串。</returns>
        public static string JsonSerializer(object instance, bool includeTypeName)
        {
            // Null gives an empty string rather than any JSON literal.
            if (instance == null) return string.Empty;
            string json = string.Empty;
            Type instanceType = instance.GetType();
            if (instanceType.IsBaseType() || instanceType.IsEnum)
            {
                json = _CreateBaseJsonMessage(instance);
            }
            else if (instanceType.Name.StartsWith("<>f__AnonymousType")) // 匿名实体
            {
                json = _CreateObjectJsonMessage(instance);
            }
            else if (instance.IsCollection())
            {
                json = _CreateGenericJsonMessage(instance);
            }
            else if (instance is Data.ILYDataEntity)
            {
                json = _CreateEntityJsonMessage(instance);
            }
            else
            {
                json = _CreateObjectJsonMessage(instance);
            }
            // A result json becomes "message":json, which is a member and not a complete object,
            // so the caller supplies the surrounding braces. Collection elements are serialized
            // with false.
            if (!includeTypeName) return json;
            return string.Format("\"message\":{0}", json);
        }

        /// <summary>
        /// 获取 JavaScript 对象节点数据。
        /// </summary>
        /// <param name="instance">类型实例。</param>
        /// <returns>返回对象 JSON 格式字符串。</returns>
        public static string JsonSerializer(object instance)
        {
            return JsonSerializer(instance, true);
        }

        private static string _CreateBaseJsonMessage(object instance)
        {
            string value = string.Empty;
            if (instance.GetType().Name == "String")
            {
                // A string that starts with a quoted key and a colon, such as "a":"1" with its
                // quotes, is taken as a member list and wrapped into {"a":"1"}. A string starting
                // with { or [ is taken as ready JSON and inserted unchanged. Any other string is
                // quoted by ToValueString.
                Regex collectionReg = new Regex("^\".+?\":\"*.*?\"*");
                if (!string.IsNullOrEmpty(collectionReg.Match((instance as string)).Value))
                {
                    value = string.Format("{{{0}}}", instance);
                }
                else if ((instance as string).StartsWith("{") || (instance as string).StartsWith("["))
                {
                    value = instance.ToString();
                }
                else
                {
                    value = instance.ToValueString();
                }
            }
            else
            {
                Type instanceType = instance.GetType();
                // Enums and dates are quoted using ToString(); a bool gives the JSON literal true
                // or false, and other base types (numbers, char) are inserted as ToString() output.
                if (instanceType.IsEnum || instanceType.Name == "DateTime")
                    value = string.Format("\"{0}\"", instance.ToString());
                else if (instance is bool)
                    value = instance.ToValueString();
                else
                    value = instance.ToString();
            }
            return value;
        }

        /// <summary>
        /// Each field value is inserted without quotes, so GetStringValue must already return JSON
        /// text, such as a quoted string or a number. Members follow the order of the attribute
        /// list.
        /// </summary>
        private static string _CreateEntityJsonMessage(object instance)
        {
            Type instanceType = instance.GetType();
            List<Data.LYDataFieldAttribute> attributes = new List<Data.LYDataFieldAttribute>();
            LYAttributeDictionary.Get<Data.LYDataFieldAttribute>(instanceType, attributes);
            List<string> json = new List<string>();
            attributes.ForEach((field) => { 
                string propertyName = field.Property.Name;
                string value = field.GetStringValue(instance);
                json.Add(string.Format("\"{0}\":{1}", propertyName, value));
            });   
            return string.Format("{{{0}}}", json.Join(","));
        }

        private static string _CreateObjectJsonMessage(object instance)
        {

            // Every public property is written, including null ones, which ToValueString turns
            // into the empty JSON string "". Nested values go through ToValueString, not
            // JsonSerializer.
            List<string> content = new List<string>();
            PropertyInfo[] properties = instance.GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                string value = property.GetValue(instance, null).ToValueString();
                content.Add(string.Format("\"{0}\":{1}", property.Name, value));
            }
            return string.Format("{{{0}}}", content.Join(","));
        }

        private static string _CreateGenericJsonMessage(dynamic instance)
        {
            List<string> json = new List<string>();
            // Each element is serialized without the "message" prefix, and the elements are joined
            // into a JSON array in enumeration order.
            foreach (var row in instance)
            {
                json.Add(LYHelper.JsonSerializer(row, false));
            }
            return string.Format("[{0}]", json.Join(","));
        }

        /// <summary>
        /// 获取 XML 节点数据。
        /// </summary>
        /// <param name="instance">类型实例。</param>
        /// <returns>返回对象 XML 格式字符串。</returns>
        public static string XmlSerializer(object instance)
        {
            string xml = string.Empty;
            // A null instance throws NullReferenceException here.
            Type instanceType = instance.GetType();
            if (instanceType.IsBaseType())
            {
                xml = _CreateBaseXmlMessage(instance);
            }
            else if (instance.IsCollection())
            {
                xml = _CreateGenericXmlMessage(instance);
            }
            else if (instance is Data.ILYDataEntity)
            {
                xml = _CreateEntityXmlMessage(instance);
            }     
            else
            {
                xml = _CreateObjectXmlMessage(instance);
            }
            // Each builder wraps its own output in <message>, so a single object has exactly one
            // and is returned as is. A collection yields one <message> per element and gets one
            // more root around them; for example, two entities give
            // <message><message>…</message><message>…</message></message>.
            Regex root = new Regex(@"<message>");
            MatchCollection collection = root.Matches(xml);
            if (collection.Count == 0 || collection.Count > 1)
                xml = string.Format("<message>{0}</message>", xml);
            return xml;
        }

        private static string _CreateBaseXmlMessage(object instance)
        {
            List<string> xml = new List<string>();
            // Only strings produce nodes; other base values leave the list empty.
            if (instance is string)
            {
                // Each pair separated by "," is moved onto its own line, and a trailing newline is
                // added, so the pattern below can end every pair at a newline. Example:
                // "a":"1","b":"2" with its quotes gives <a>1</a><b>2</b>.
                string strInstance = (instance as string).Replace("\",\"", "\"\n\"") + "\n";
                Regex nodeReg = new Regex("\"(.+?)\":\"*(.*?)\"*\n");
                MatchCollection matches = nodeReg.Matches(strInstance);
                foreach (Match match in matches)
                {
                    xml.Add(string.Format("<{0}>{1}</{2}>", match.Groups[1].Value, match.Groups[2].Value, match.Groups[1].Value));
                }
                // A string with no key/value pairs, such as hello, becomes the whole content:
                // <message>hello</message>.
                if (xml.Count == 0)
                {
                    xml.Add((instance as string));
                }
            }
            return string.Format("<message>{0}</message>", xml.Join());
        }

        private static string _CreateEntityXmlMessage(object instance)
        {
            List<string> xml = new List<string>();
            Type instanceType = instance.GetType();
            List<Data.LYDataFieldAttribute> attributes = new List<Data.LYDataFieldAttribute>();
            LYAttributeDictionary.Get<Data.LYDataFieldAttribute>(instanceType, attributes);
            attributes.ForEach((field) =>
            {
                string propertyName = field.Property.Name;
                string value = field.GetStringValue(instance);
                // The JSON quotes are removed and the rest escaped for the double-quoted XML
                // attribute.
                value = System.Security.SecurityElement.Escape(value.Replace("\"", ""));
                xml.Add(string.Format("<data name=\"{0}\" value=\"{1}\" />", propertyName, value));
            });            
            return string.Format("<message>{0}</message>", xml.Join());
        }
        private static string _CreateObjectXmlMessage(object instance)
        {
            // Each public property becomes an element named after it, with the ToValueString text
            // inside CDATA. A string property therefore keeps the JSON quotes ToValueString adds,
            // and null gives "".
            List<string> content = new List<string>();
            PropertyInfo[] properties = instance.GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                string value = property.GetValue(instance, null).ToValueString();
                content.Add(string.Format("<{0}><![CDATA[{1}]]></{2}>", property.Name, value, property.Name));
            }
            return string.Format("<message>{0}</message>", content.Join());
        }

        private static string _CreateGenericXmlMessage(dynamic instance)
        {
            List<string> xml = new List<string>();
            Type instanceType = null;
            foreach (var row in instance)
            {
                if (instanceType == null)
                {
                    instanceType = row.GetType();
                }
                // Each element goes through the full XmlSerializer and so carries its own
                // <message> root, which XmlSerializer later wraps once more. A null element throws
                // at GetType.
                xml.Add(LYHelper.XmlSerializer(row));
            }

            return xml.Join();
        }
    }
}
