// Stand-in for the Obtanix AppEditor host: picks the MixedMode conversion library for a settings file,
// converts it and prints the target settings, then the messages.
using System;
using System.IO;
using AppEditor;
using EIDSettingsConversion;

if (args.Length != 1)
{
    Console.Error.WriteLine("Usage: dotnet run --project stubs/AppEditor -- FILE");
    return 2;
}

var settingsAccess = new SettingsAccess(File.ReadAllLines(args[0]));
var library = new MixedMode();
if (!library.CanConvertFrom(settingsAccess.Specification))
{
    Console.WriteLine($"{settingsAccess.Specification} can't be converted to {library.Specification}.");
    return 1;
}

var userMessages = new UserMessages();
library.Convert(settingsAccess.Specification, settingsAccess, userMessages);
Console.WriteLine($"Converted {settingsAccess.Specification} to {library.Specification}");
foreach (var setting in settingsAccess.TargetSettings)
    Console.WriteLine($"{setting.Key} = {setting.Value}");
foreach (var message in userMessages.Messages)
    Console.WriteLine(message);
return userMessages.HasErrors ? 1 : 0;
