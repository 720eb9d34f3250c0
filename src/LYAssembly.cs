using System;
using System.Reflection;


namespace OpenApi
{
    public static class LYAssembly
    {
        /// <summary>
        /// The entry assembly is captured once. GetEntryAssembly returns null when the process
        /// entry point is unmanaged, and then every member here throws.
        /// </summary>
        static Assembly _Assembly = Assembly.GetEntryAssembly();

        #region 公共属性
        /// <summary>
        /// 获取应用程序标题。
        ///     Gets the application's title.
        /// </summary>
        public static String Title
        {
            get
            {
                // Each text property returns an empty string when its attribute is not declared.
                Object[] attributes = _Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length == 0) return "";
                return ((AssemblyTitleAttribute)attributes[0]).Title;
            }
        }
        /// <summary>
        /// 获取应用程序产品名称。
        ///     Gets the application's product name.
        /// </summary>
        public static String Product
        {
            get
            {
                Object[] attributes = _Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0) return "";
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }
        /// <summary>
        /// 获取应用程序版本号。
        ///    Gets the application's version number.
        /// </summary>
        public static String Version { get { return _Assembly.GetName().Version.ToString(); } }
        /// <summary>
        /// 获取应用程序版权信息。
        ///     Gets the application's copyright.
        /// </summary>
        public static String Copyright
        {
            get
            {
                Object[] attributes = _Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0) return "";
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }
        /// <summary>
        /// 获取应用程序说明。
        ///     Gets the application's description.
        /// </summary>
        public static String Description
        {
            get
            {
                Object[] attributes = _Assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0) return "";
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }
        /// <summary>
        /// 获取程序集版本
        /// </summary>
        /// <param name="assemblyFile"></param>
        /// <returns></returns>
        public static Version GetAssemblyVersion(string assemblyFile)
        {
            var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(assemblyFile);
            // The product version text may carry a suffix, as "1.0.0+commit" or "1.0.0-beta", so
            // its leading numbers are read; without them the numeric product version is used.
            var match = System.Text.RegularExpressions.Regex.Match(info.ProductVersion ?? "", @"^\d+(\.\d+){1,3}");
            if (match.Success) return new Version(match.Value);
            return new Version(info.ProductMajorPart, info.ProductMinorPart, info.ProductBuildPart, info.ProductPrivatePart);
        }
        /// <summary>
        /// 获取程序集名
        /// </summary>
        public static string Name
        {
            get
            {
                return _Assembly.GetName().Name;
            }
        }
        /// <summary>
        /// 获取程序集路径
        /// </summary>
        public static string Path
        {
            get
            {
                // Returns the directory of the first module's file.
                return System.IO.Path.GetDirectoryName(_Assembly.GetModules()[0].FullyQualifiedName);
            }
        }
        /// <summary>
        /// 获取公共语言运行时版本。
        /// </summary>
        public static string CLRVersion { get { return _Assembly.ImageRuntimeVersion; } }

        #endregion
    }
}
