/*
 * Decides whether PokerStars is running: on Windows by looking for a window titled "PokerStars
 * Lobby", elsewhere by checking the main module of processes whose names start with "PokerStars".
 */
using System.Diagnostics;

namespace Poker.PokerClient;

public class PokerStarsDetector
{
    public static bool IsOpen(IEnumerable<Process> processes)
    {
        // On Windows the passed processes are ignored, and only the window lookup decides.
        if (OperatingSystem.IsWindows())
        {
            return IsOpenWindows();
        }

        return IsOpenMacLinux(processes.Where(p => p.ProcessName.StartsWith("PokerStars", StringComparison.OrdinalIgnoreCase)));
    }

    private static bool IsOpenWindows()
    {
        // A zero handle is taken to mean no lobby window is open.
        return MsWindowFinder.FindWindow("PokerStars Lobby") != nint.Zero;
    }

    private static bool IsOpenMacLinux(IEnumerable<Process> processes)
    {
        var isPokerStarsOpen = false;
        foreach (var p in processes)
        {
            ProcessModule? mainModule;
            try
            {
                mainModule = p.MainModule;
            }
            catch (Exception ex) when (ex is InvalidOperationException or System.ComponentModel.Win32Exception)
            {
                // The process exited or its modules can't be read: it is skipped.
                continue;
            }

            // Unlike the process-name filter in IsOpen, this module-name check is case-sensitive.
            if (mainModule is not null && mainModule.ModuleName.StartsWith("PokerStars"))
            {
                isPokerStarsOpen = true;
                break;
            }
        }

        return isPokerStarsOpen;
    }
}
