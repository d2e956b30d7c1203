/*
 * Keeps one process-wide UserSettingsObject in Settings and persists it as indented JSON at a
 * fixed path. Startup does nothing in a browser. Otherwise it writes the current defaults when no
 * file exists, or reads the file. Read upgrades settings older than version 1 and saves them back.
 * Save retries a failed write before throwing.
 */
using System.Text.Json;

namespace Belrirel.Ui.Core.User;

public static class UserConfig
{
	private static readonly JsonSerializerOptions _serializerOptions = new() { WriteIndented = true };
	private static readonly string _filePath = Globals.SETTINGS_FILE_PATH;

	public static UserSettingsObject Settings { get; private set; } = new UserSettingsObject();

	public static void Startup()
	{
		if (OperatingSystem.IsBrowser())
		{
			return;
		}
		if (!File.Exists(_filePath))
		{
			Save();
		}
		else
		{
			Read();
		}
	}

	public static void Save()
	{
		var json = JsonSerializer.Serialize(Settings, _serializerOptions);

		// Makes up to five attempts, pausing 100 ms after each failure and logging it. After the
		// fifth failure the method throws.
		for (var i = 0; i < 5; i++)
		{
			try
			{
				File.WriteAllText(_filePath, json);
			}
			catch (Exception ex)
			{
				Serilog.Log.Error(ex, "Error saving user settings");
				Thread.Sleep(100);
				continue;
			}
			return;
		}
		Serilog.Log.Error("Failed to save user settings");
		throw new ApplicationException("Failed to save user settings");
	}

	public static void Read()
	{
		UserSettingsObject? settings = null;

		try
		{
			settings = JsonSerializer.Deserialize<UserSettingsObject>(File.ReadAllText(_filePath)) ?? new UserSettingsObject();

			// For settings older than version 1, any display type above PercentPot is clamped to
			// PercentPot.
			if (settings.SettingsVersion < 1 && settings.BetSizeDisplayType > BetSizeDisplayType.PercentPot)
			{
				settings.BetSizeDisplayType = BetSizeDisplayType.PercentPot;
			}
			settings.SettingsVersion = 1;
			Settings = settings;
			// Saving stamps version 1 on disk. If the save throws, the settings read are kept;
			// a file that can't be read gives the defaults.
			Save();
		}
		catch (Exception ex)
		{
			Serilog.Log.Error(ex, "Error reading user settings");
			settings ??= new UserSettingsObject();
		}
		Settings = settings;
	}
}
