/*
 * Wraps Windows registry access behind slash-or-backslash paths whose first segment names a hive,
 * such as "CurrentUser/Software/App". Static helpers resolve the hive by reflecting over
 * Registry's static fields, open the rest as a subkey, and then read, list or delete in one call.
 * OpenPath and CreateFullPath instead return an instance bound to one RegistryKey for repeated
 * work. Creation walks the path segment by segment and creates only the segments that are absent.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Reflection;

namespace OpenApi.IO
{
    public class LYRegistry
    {
        /// <summary>
        /// Key that every instance method acts on; whether writes succeed depends on how it was
        /// opened.
        /// </summary>
        private RegistryKey _Key;

        private LYRegistry(RegistryKey key)
        {
            _Key = key;
        }
        /// <summary>
        /// Resolves a hive-first path to a key. It returns null when the head is not a Registry
        /// field name, or when the subkey is absent. GetField is case-sensitive, so
        /// "HKEY_CURRENT_USER" gives null here, unlike in CreateFullPath. Example:
        /// "LocalMachine\\Software\\X" reads Registry.LocalMachine and opens "Software\\X".
        /// </summary>
        private static RegistryKey _OpenPath(string path, bool writable)
        {
            string[] list = path.Replace("\\", "/").Split('/');
            RegistryKey result = null;
            string head = string.Empty;
            list = list.Shift(out head);
            FieldInfo fi = typeof(Registry).GetField(head);
            if (fi != null)
            {
                result = fi.GetValue(null) as RegistryKey;
                result = result.OpenSubKey(list.Join("\\"), writable);
            }
            return result;
        }

        /// <summary>
        /// Follows the extension key's default value to a ProgID key under ClassesRoot, copying its
        /// default value into fileInfo and its DefaultIcon default into iconInfo. Returns true
        /// whenever the extension key exists, even if the ProgID or icon key is missing; in that
        /// case the matching ref argument keeps its prior value.
        /// </summary>
        public static bool ReadExtensionInfo(string extension, ref string fileInfo, ref string iconInfo)
        {
            bool isSuccess = false;
            RegistryKey extentionPath = Registry.ClassesRoot.OpenSubKey(extension);
            if (extentionPath != null)
            {
                string extentionInfo = extentionPath.GetValue(null) as string;
                RegistryKey extentionInfoPath = extentionInfo == null ? null : Registry.ClassesRoot.OpenSubKey(extentionInfo);
                if (extentionInfoPath != null)
                {
                    fileInfo = extentionInfoPath.GetValue(null) as string;
                    RegistryKey extentionIconPath = extentionInfoPath.OpenSubKey("DefaultIcon");
                    if (extentionIconPath != null)
                    {
                        iconInfo = extentionIconPath.GetValue(null) as string;
                    }
                }
                isSuccess = true;
            }
            return isSuccess;
        }

        public static string[] GetSubKeys(string path)
        {
            RegistryKey key = _OpenPath(path, false);
            if (key != null) return key.GetSubKeyNames();
            return new string[] { };
        }

        public static string[] GetKeyNames(string path)
        {
            RegistryKey key = _OpenPath(path, false);
            if (key != null) return key.GetValueNames();
            return new string[] { };
        }

        /// <summary>
        /// A path that cannot be opened gives an empty string, but a missing or non-string value
        /// gives null.
        /// </summary>
        public static string GetValue(string path, string keyName)
        {
            RegistryKey key = _OpenPath(path, false);
            if (key != null) return key.GetValue(keyName) as string;
            return string.Empty;
        }

        public static LYRegistry OpenPath(string path, bool writable)
        {
            RegistryKey key = _OpenPath(path, writable);
            if (key != null)
                return new LYRegistry(key);

            return null;
        }

        public static LYRegistry OpenPath(string path)
        {
            return OpenPath(path, false);
        }

        /// <summary>
        /// Unlike _OpenPath, accepts hive names such as "HKEY_LOCAL_MACHINE" by using
        /// case-insensitive substring tests that map them to Registry field names; an unmatched
        /// head gives null.
        /// </summary>
        public static LYRegistry CreateFullPath(string path)
        {
            string[] list = path.Replace("\\", "/").Split('/');
            string head = string.Empty;
            list = list.Shift(out head);

            if (head.ToLower().Contains("classes_root")) head = "ClassesRoot";
            if (head.ToLower().Contains("current_user")) head = "CurrentUser";
            if (head.ToLower().Contains("current_config")) head = "CurrentConfig";
            if (head.ToLower().Contains("local_machine")) head = "LocalMachine";
            if (head.ToLower().Contains("users")) head = "Users";

            LYRegistry result = null;

            FieldInfo fi = typeof(Registry).GetField(head);
            if (fi != null)
            {
                RegistryKey key = fi.GetValue(null) as RegistryKey;
                if (key != null)
                {
                    result = new LYRegistry(key)._CreatePath(list);
                }
            }
            
            return result;

        }
        /// <summary>
        /// The path must start with a recognised hive, because CreateFullPath's result is used
        /// without a null check.
        /// </summary>
        public static void SetValue(string path, string keyName, string keyValue)
        {
            LYRegistry.CreateFullPath(path).SetValue(keyName, keyValue);
        }

        public static void DeleteKey(string path, string keyName)
        {
            RegistryKey key = _OpenPath(path, true);
            if (key != null) key.DeleteValue(keyName, false);
        }
        
        public static void DeleteSubKey(string path, string subkey)
        {
            RegistryKey key = _OpenPath(path, true);
            if (key != null) key.DeleteSubKey(subkey, false);
        }

        /// <summary>
        /// Walks the segments from _Key, opening each one writable or creating it when absent, so
        /// existing keys are kept; an empty array yields a new instance around _Key.
        /// </summary>
        private LYRegistry _CreatePath(string[] paths)
        {
            RegistryKey key;
            RegistryKey currentKey = _Key;
            for (int i = 0; i < paths.Length; i++)
            {
                key = currentKey.OpenSubKey(paths[i], true);
                if (key == null)
                {
                    currentKey = currentKey.CreateSubKey(paths[i]);
                }
                else
                {
                    currentKey = key;
                }
            }
            return new LYRegistry(currentKey);
        }

        public string[] GetSubKeys()
        {
            return this._Key.GetSubKeyNames();
        }

        public string[] GetKeyNames()
        {
            return this._Key.GetValueNames();
        }

        public string GetValue(string name)
        {
            return this._Key.GetValue(name) as string;
        }

        public LYRegistry CreatePath(string path)
        {
            string[] list = path.Replace("\\", "/").Split('/');
            return this._CreatePath(list);
        }

        /// <summary>
        /// Stores a string value; throws UnauthorizedAccessException if _Key was opened read-only,
        /// as OpenPath(path) does.
        /// </summary>
        public void SetValue(string keyName, string keyValue)
        {
            this._Key.SetValue(keyName, keyValue);
        }

        public void DeleteKey(string keyName)
        {
            _Key.DeleteValue(keyName, false);
        }

        /// <summary>
        /// Unlike the static overload, throws when the subkey is missing; both forms throw if the
        /// subkey has child subkeys.
        /// </summary>
        public void DeleteSubKey(string subkey)
        {
            this._Key.DeleteSubKey(subkey);
        }
    }
}
