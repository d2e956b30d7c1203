namespace Belrirel.Ui.Core;

public static class Globals
{
    /// <summary>
    /// The user's settings file, in the user's application data folder unless set before the
    /// settings are first used. Its folder is created here, since saving does not create it.
    /// </summary>
    public static string SETTINGS_FILE_PATH
    {
        get => field ??= WithFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Belrirel", "settings.json"));
        set => field = WithFolder(value);
    }

    private static string WithFolder(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        return path;
    }
}
