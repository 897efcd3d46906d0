/*
 * Collects messages for the user at three levels: error, warning and information.
 */
namespace Obtanix.SettingsConversion
{
    public interface IUserMessages
    {
        void AddError(string message);

        void AddWarning(string message);

        void AddInformation(string message);
    }
}
