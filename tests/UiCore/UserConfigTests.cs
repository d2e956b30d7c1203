/*
 * Tests UserConfig's start-up, save, read and version migration against the settings file that the
 * SettingsFile module initializer moves into a per-process temporary folder. The tests share that
 * file and the static UserConfig.Settings, so they run in the UserSettings collection. Several of
 * them delete the file or restart UserConfig at the end, so that later tests start from the
 * defaults.
 */
using System.Reflection;
using Belrirel.Ui.Core;
using Belrirel.Ui.Core.User;

namespace Tests.UiCore;

[Collection(nameof(UserSettings))]
public class UserConfigTests
{
    /// <summary>
    /// Read after the module initializer has already pointed the path at the temporary file.
    /// </summary>
    private static readonly string FilePath = Globals.SETTINGS_FILE_PATH;

    [Fact]
    public void Startup_WithNoFile_WritesTheDefaults()
    {
        File.Delete(FilePath);

        UserConfig.Startup();

        Assert.True(File.Exists(FilePath));
        // PercentPot is written as its number, 1.
        Assert.Contains("\"BetSizeDisplayType\": 1", File.ReadAllText(FilePath));
        Assert.Equal(BetSizeDisplayType.PercentPot, UserConfig.Settings.BetSizeDisplayType);
    }

    [Fact]
    public void SettingsPath_OnANewAccount_IsInTheApplicationDataFolder()
    {
        // Reflection clears the property's backing field, so the next read builds the path again
        // from XDG_CONFIG_HOME.
        var path = typeof(Globals).GetField("<SETTINGS_FILE_PATH>k__BackingField", BindingFlags.NonPublic | BindingFlags.Static)!;
        var configHome = Path.Combine(Path.GetTempPath(), $"belrirel-new-account-{Environment.ProcessId}");
        var previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
        path.SetValue(null, null);
        try
        {
            Assert.Equal(Path.Combine(configHome, "Belrirel", "settings.json"), Globals.SETTINGS_FILE_PATH);
        }
        finally
        {
            // Both the variable and the field are restored even if the assertion fails, because
            // later tests rely on the temporary path.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previousConfigHome);
            path.SetValue(null, FilePath);
        }

        // Directory.Delete throws on a missing folder, so this also expects that reading the path
        // created the folder.
        Directory.Delete(configHome, true);
    }

    [Fact]
    public void SavedChanges_AreReadBackOnTheNextStart()
    {
        UserConfig.Startup();
        UserConfig.Settings.BetSizeDisplayType = BetSizeDisplayType.Size;
        UserConfig.Settings.PioSolverExePath = "/opt/solver";
        UserConfig.Settings.DrillWindowPositions.Add(new TablePositionInfo { Top = 5, Left = 6, IsMaximized = true });
        UserConfig.Save();

        // The restart reads back the file that Save wrote.
        UserConfig.Startup();

        Assert.Equal(BetSizeDisplayType.Size, UserConfig.Settings.BetSizeDisplayType);
        Assert.Equal("/opt/solver", UserConfig.Settings.PioSolverExePath);
        Assert.Equal(5, Assert.Single(UserConfig.Settings.DrillWindowPositions).Top);
        Assert.Equal(1, UserConfig.Settings.SettingsVersion);
        // The file is removed and UserConfig restarted so that later tests see the defaults.
        File.Delete(FilePath);
        UserConfig.Startup();
    }

    [Fact]
    public void VersionZeroFile_FallsBackToPercentPot()
    {
        // A version-0 file with display type 4 is migrated: the type resets to PercentPot and the
        // file is rewritten at version 1.
        File.WriteAllText(FilePath, "{ \"SettingsVersion\": 0, \"BetSizeDisplayType\": 4 }");

        UserConfig.Read();

        Assert.Equal(BetSizeDisplayType.PercentPot, UserConfig.Settings.BetSizeDisplayType);
        Assert.Contains("\"SettingsVersion\": 1", File.ReadAllText(FilePath));
        File.Delete(FilePath);
    }

    [Fact]
    public void CorruptFile_GivesTheDefaults()
    {
        // Set to Size first, so that the assertion shows Read replaced it with the default.
        UserConfig.Settings.BetSizeDisplayType = BetSizeDisplayType.Size;
        File.WriteAllText(FilePath, "{ not json");

        UserConfig.Read();

        Assert.Equal(BetSizeDisplayType.PercentPot, UserConfig.Settings.BetSizeDisplayType);
        File.Delete(FilePath);
    }

    [Fact]
    public void ForcedRecalculation_IsForTurnsOrRiversNotBoth()
    {
        var settings = new UserSettingsObject { IsForcingRecalcTurns = true };

        // Turning one option on turns the other off, in either order.
        settings.IsForcingRecalcRivers = true;

        Assert.False(settings.IsForcingRecalcTurns);
        settings.IsForcingRecalcTurns = true;
        Assert.False(settings.IsForcingRecalcRivers);
    }
}
