/*
 * Builds attribute instances that describe a type's members or the type itself, and keeps them in
 * a process-wide concurrent cache. CreateAttributes gives one attribute for each public property
 * of a class, or for each public field of any other type, and uses a default instance where a
 * member has none. Get and GetClass look in the cache first. On a miss they build the value,
 * through a static factory method when one is found and otherwise through CreateAttributes or
 * CreateClassAttribute, and then store it. Their return value tells whether the value came from
 * the cache, and Clear drops both cached entries for a type and attribute so the next call
 * rebuilds them.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace OpenApi
{
    /// <summary>
    /// 属性字典。
    /// </summary>
    public static class LYAttributeDictionary
    {
        #region 公共函数
        /// <summary>
        /// Keyed by "type full name,attribute full name" for lists, with ",class" after it for
        /// single class attributes, so both can be stored for the same pair.
        /// </summary>
        static ConcurrentDictionary<string, object> _Cache = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// 创建属性实例。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<TAttribute> CreateAttributes<TAttribute>(Type type) where TAttribute : Attribute
        {
            var attributes = new List<TAttribute>();
            // dynamic lets one loop serve both PropertyInfo and FieldInfo members.
            dynamic members = type.IsClass ? type.GetProperties() : (MemberInfo[])type.GetFields();

            foreach (var pi in members)
            {
                // Every member yields one entry. It starts as a fresh instance from TAttribute's
                // public parameterless constructor and is replaced by the first matching attribute
                // declared on the member, inherited ones included.
                var attribute = Activator.CreateInstance<TAttribute>();
                TAttribute[] attrs = (TAttribute[])pi.GetCustomAttributes(typeof(TAttribute), true);
                if (attrs.Length > 0)
                    attribute = attrs[0];

                // When the attribute type has a property named Property (for classes) or Field
                // (otherwise), that property receives the member's PropertyInfo or FieldInfo, so
                // each entry knows which member it describes.
                var name = type.IsClass ? "Property" : "Field";
                var member = typeof(TAttribute).GetProperty(name);
                if (member != null)
                    member.SetValue(attribute, pi, null);

                attributes.Add(attribute);
            }
            return attributes;
        }

        /// <summary>
        /// 创建属性实例。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <typeparam name="TClass"></typeparam>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<TAttribute> CreateAttributes<TAttribute, TClass>() where TAttribute : Attribute where TClass : class { return CreateAttributes<TAttribute>(typeof(TClass)); }

        /// <summary>
        /// 创建类属性。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="type"></param>
        /// <returns></returns>
        public static TAttribute CreateClassAttribute<TAttribute>(Type type) where TAttribute : Attribute
        {
            var attribute = Activator.CreateInstance<TAttribute>();

            TAttribute[] attrs = (TAttribute[])type.GetCustomAttributes(typeof(TAttribute), true);
            // The declared attribute is used only when there is exactly one. With none or several,
            // the default instance comes back.
            if (attrs.Length == 1)
                attribute = attrs[0];
            return attribute;
        }
        /// <summary>
        /// 创建类属性。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <typeparam name="TClass"></typeparam>
        /// <returns></returns>
        public static TAttribute CreateClassAttribute<TAttribute, TClass>() where TAttribute : Attribute where TClass : class { return CreateClassAttribute<TAttribute>(typeof(TClass)); }

        #endregion
        #region 缓存

        /// <summary>
        /// 添加属性缓存。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="type"></param>
        /// <param name="attributes"></param>
        public static void Add<TAttribute>(Type type, List<TAttribute> attributes) where TAttribute : Attribute
        {
            var key = string.Format("{0},{1}", type.FullName, typeof(TAttribute).FullName);
            // TryAdd keeps the first value stored for a key, so later adds for the same type and
            // attribute are ignored until Clear.
            _Cache.TryAdd(key, attributes);
        }
        /// <summary>
        /// 添加类属性。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="type"></param>
        /// <param name="attributes"></param>
        public static void Add<TAttribute>(Type type, TAttribute attribute) where TAttribute : Attribute
        {
            var key = string.Format("{0},{1},class", type.FullName, typeof(TAttribute).FullName);
            _Cache.TryAdd(key, attribute);
        }

        /// <summary>
        /// 获取阴影。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="type"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public static bool Get<TAttribute>(Type type, List<TAttribute> attributes) where TAttribute : Attribute
        {
            var key = string.Format("{0},{1}", type.FullName, typeof(TAttribute).FullName);

            object obj;
            // On a hit the cached attributes are appended to the caller's list, which may already
            // hold items.
            var flag = _Cache.TryGetValue(key, out obj);
            if (flag)
                attributes.AddRange(obj as List<TAttribute>);
            else
            {
                // On a miss, a public method named CreateAttributes on the attribute type is
                // called statically with the type, and it takes precedence over the reflective
                // builder.
                var method = typeof(TAttribute).GetMethod("CreateAttributes");
                if (method != null)
                    attributes.AddRange((List<TAttribute>)method.Invoke(null, new object[] { type }));
                else
                    attributes.AddRange(CreateAttributes<TAttribute>(type));
                // The caller's list object itself is what gets cached. Items it held before the
                // call, and any later changes to it, show up in later hits.
                Add<TAttribute>(type, attributes);
            }
            // True means the list came from the cache, and false means it was just built.
            return flag;
        }
        /// <summary>
        /// 获取阴影。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <typeparam name="TClass"></typeparam>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public static bool Get<TAttribute, TClass>(List<TAttribute> attributes) where TAttribute : Attribute where TClass : class { return Get<TAttribute>(typeof(TClass), attributes); }

        /// <summary>
        /// 获取属性阴影。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="type"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static bool GetClass<TAttribute>(Type type, ref TAttribute attribute) where TAttribute : Attribute
        {
            var key = string.Format("{0},{1},class", type.FullName, typeof(TAttribute).FullName);

            object obj;
            var flag = _Cache.TryGetValue(key, out obj);
            if (flag)
            {
                attribute = obj as TAttribute;
                return flag;
            }

            // Unlike in Get, the factory method here is looked up on the described type, not on
            // the attribute type, and it is called with no arguments.
            var method = type.GetMethod("CreateClassAttribute");
            if (method != null)
                attribute = (TAttribute)method.Invoke(null, null);
            else
                attribute = CreateClassAttribute<TAttribute>(type);
            // The built attribute is cached and false is returned, so the first call for a pair
            // reports a miss.
            Add<TAttribute>(type, attribute);
            return flag;
        }
        /// <summary>
        /// 获取阴影。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <typeparam name="TClass"></typeparam>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public static bool GetClass<TAttribute, TClass>(ref TAttribute attribute) where TAttribute : Attribute where TClass : class { return GetClass<TAttribute>(typeof(TClass), ref attribute); }

        /// <summary>
        /// 清除缓存数据。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="type"></param>
        public static void Clear<TAttribute>(Type type)
        {
            var key = string.Format("{0},{1}", type.FullName, typeof(TAttribute).FullName);
            // The list entry and the class entry for the pair are both removed, and removing an
            // absent key has no effect.
            if (_Cache.ContainsKey(key))
            {
                object c;
                _Cache.TryRemove(key, out c);
            }
            object cls;
            _Cache.TryRemove(key + ",class", out cls);
        }

        /// <summary>
        /// 清除阴影缓存数据。
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <typeparam name="TClass"></typeparam>
        public static void Clear<TAttribute, TClass>() where TClass : Attribute
        {
            Clear<TAttribute>(typeof(TClass));
        }
        #endregion
    }
}
