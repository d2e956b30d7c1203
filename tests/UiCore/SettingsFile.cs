using System.Runtime.CompilerServices;
using Belrirel.Ui.Core;

namespace Tests.UiCore;

/// <summary>Points the program's settings file at a temporary folder before any test runs.</summary>
public static class SettingsFile
{
    [ModuleInitializer]
    public static void UseTemporaryFolder() =>
        Globals.SETTINGS_FILE_PATH = Path.Combine(Path.GetTempPath(), $"belrirel-tests-{Environment.ProcessId}", "settings.json");
}

/// <summary>Tests that read or write the shared user settings run one at a time.</summary>
[CollectionDefinition(nameof(UserSettings), DisableParallelization = true)]
public class UserSettings;
