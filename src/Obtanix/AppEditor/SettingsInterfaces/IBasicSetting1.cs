/*
 * Declares read-only access to one setting's scalar value, typed as IConvertible.
 */
using System;

namespace Obtanix.SettingsConversion
{
    public interface IBasicSetting1
    {
        IConvertible Value { get; }
    }
}
