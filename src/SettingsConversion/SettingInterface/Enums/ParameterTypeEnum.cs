/*
 * Declares three parameter type values, numbered zero to two in order.
 */
using System;
namespace EIDSettingsConversion.Enums
{
    public enum ParameterTypeEnum
    {
        /// <summary>
        /// Being zero, Basic is the default value of this enum.
        /// </summary>
        Basic,
        Array,
        LookupTable
    }
}
