/*
 * Extension helpers for settings that reduce a dotted path to its last segment and count or
 * convert the items of an array setting by enumerating it. The conversion parses each item's text
 * and reports any failure as false, not as an exception.
 */
using System;
using System.Collections.Generic;
using Obtanix.SettingsConversion;

namespace EIDSettingsConversion.Extensions
{
    public static class ToolKitHelpers
    {
        #region Stacks
        #region Path Helpers
        public static void GetSettingNameWithoutPath(this string fullpath, out string name)
        {
            if (!string.IsNullOrEmpty(fullpath))
            {
                // For "a.b.c" the last dot is at 3, so the substring starts at 4 with length
                // 5-3-1=1, giving "c"; a trailing dot gives an empty name.
                int li_lastIndex = fullpath.LastIndexOf('.');
                if (li_lastIndex >= 0)
                {
                    name = fullpath.Substring(li_lastIndex + 1, fullpath.Length - li_lastIndex - 1);
                    return;
                }
                name = fullpath;
            }
            else
            {
                // A null or empty path yields an empty name.
                name = string.Empty;
            }
        }
        #endregion

        #region Array Type helpers
        /// <summary>
        /// get number of items in array setting
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public static int GetArraySettingLength(IArraySetting1 setting)
        {
            int result = 0;
            // The count needs a full enumeration of the items.
            foreach (IBasicSetting1 itemSetting in setting)
            {
                result++;
            }
            return result;
        }

        /// <summary>
        /// get array type as double[]
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static bool GetArraySettingAsDoubleArray(this IArraySetting1 setting, out double[] values)
        {
            try
            {
                var list = new List<double>();
                foreach (IBasicSetting1 itemSetting in setting)
                {
                    // Parsing uses the current culture on the item's string form.
                    list.Add(double.Parse(itemSetting.Value.ToString()));
                }
                values = list.ToArray();
                return true;
            }
            catch
            {
                // On any failure, values is null rather than a partial array.
                values = null;
                return false;
            }
        }
        #endregion

        #endregion

    }
}
