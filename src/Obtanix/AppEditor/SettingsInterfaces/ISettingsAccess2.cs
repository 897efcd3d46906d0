/*
 * Pairs reads of source settings, enumerable through SourceSettingNames and fetched by name in
 * three shapes, with methods that add target settings in those same shapes.
 */
using System;
using System.Collections.Generic;

namespace Obtanix.SettingsConversion
{
    public interface ISettingsAccess2
    {
        IEnumerable<string> SourceSettingNames { get; }

        IBasicSetting1 SourceBasicSetting(string name);

        IArraySetting1 SourceArraySetting(string name);

        ILookupTableSetting1 SourceLookupTableSetting(string name);

        void AddTargetBasicSetting(string name, IConvertible value);

        void AddTargetArraySetting(string name, IEnumerable<IConvertible> values);

        /// <summary>
        /// Each key in indexArrays names one index array, given alongside the table's output
        /// values.
        /// </summary>
        void AddTargetLookupTableSetting(string name, IEnumerable<IConvertible> outputValues, IDictionary<string, IEnumerable<IConvertible>> indexArrays);
    }
}
