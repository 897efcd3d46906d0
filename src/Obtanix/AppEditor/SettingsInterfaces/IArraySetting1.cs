using System.Collections;

namespace Obtanix.SettingsConversion
{
    /// <summary>
    /// array setting; its items are IBasicSetting1
    /// </summary>
    public interface IArraySetting1 : IEnumerable
    {
    }
}
