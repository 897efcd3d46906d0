/*
 * Declares a settings converter that states its own specification, tests a source specification,
 * then converts through settings access while reporting messages.
 */
namespace Obtanix.SettingsConversion
{
    public interface ISettingsConversionLibrary2
    {
        string Specification { get; }

        bool CanConvertFrom(string sidSpecification);

        void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages);
    }
}
