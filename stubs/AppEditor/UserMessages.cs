// Stand-in for the Obtanix AppEditor host: keeps the messages of a conversion in order.
using System.Collections.Generic;
using System.Linq;
using Obtanix.SettingsConversion;

namespace AppEditor
{
    public class UserMessages : IUserMessages
    {
        public List<string> Messages { get; } = new List<string>();

        public bool HasErrors => Messages.Any(m => m.StartsWith("Error: "));

        public void AddError(string message) => Messages.Add("Error: " + message);

        public void AddWarning(string message) => Messages.Add("Warning: " + message);

        public void AddInformation(string message) => Messages.Add("Information: " + message);
    }
}
