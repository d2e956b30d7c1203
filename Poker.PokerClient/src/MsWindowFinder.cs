using System.Runtime.InteropServices;

namespace Poker.PokerClient;

/// <summary>
/// Finds a top-level window by its title through user32; only called on Windows.
/// </summary>
internal static partial class MsWindowFinder
{
    [LibraryImport("user32.dll", EntryPoint = "FindWindowW", StringMarshalling = StringMarshalling.Utf16)]
    private static partial nint FindWindowNative(string? className, string windowTitle);

    /// <summary>Returns the window's handle, or nint.Zero when no window has that title.</summary>
    public static nint FindWindow(string title) => FindWindowNative(null, title);
}
