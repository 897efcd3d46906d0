/*
 * Declares access to a lookup table's index arrays, each fetched by name, and its single output
 * array.
 */
namespace Obtanix.SettingsConversion
{
    public interface ILookupTableSetting1
    {
        IArraySetting1 IndexArray(string name);

        IArraySetting1 OutputArray();
    }
}
