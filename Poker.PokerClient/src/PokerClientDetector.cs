using System.Diagnostics;

namespace Poker.PokerClient;
public static class PokerClientDetector
{
    private static readonly List<string> _pokerClientNames =
    [
        "PARTY GAMING",
        "POKER CLIENT",
        "PARTY POKER",
        "WPT GLOBAL",
        "WPT POKER",
        "IPOKER",
        "WINNING POKER",
        "AMERICAS CARDROOM",
        "ACR POKER",
        "BLACK CHIP POKER",
        "CHICO NETWORK",
        "BET ONLINE",
        "GAME CLIENT",
        "UNIBET",
        "COIN POKER"
    ];

    /// <summary>
    /// Returns one client name, or null; list matches take priority over the PokerStars and GG
    /// checks.
    /// </summary>
    public static string? GetOpenPokerClients()
    {
        // One snapshot is shared by every check below, so all see the same processes; it is
        // disposed when they are done.
        var processes = Process.GetProcesses();

        try
        {
            // Check for basic poker app names (with and without spaces)
            foreach (var process in processes)
            {
                foreach (var pokerClientName in _pokerClientNames)
                {
                    // Also tries the joined form, so a process named WPTGlobal matches "WPT GLOBAL".
                    var pokerClientNameWithoutSpaces = pokerClientName.Replace(" ", string.Empty);
                    if (process.ProcessName.Contains(pokerClientName, StringComparison.OrdinalIgnoreCase) ||
                        process.ProcessName.Contains(pokerClientNameWithoutSpaces, StringComparison.OrdinalIgnoreCase))
                    {
                        // The first match in process order wins and is reported by its own process
                        // name.
                        return process.ProcessName;
                    }
                }
            }

            // Check for PokerStars process
            if (PokerStarsDetector.IsOpen(processes))
            {
                return "PokerStars";
            }

            // Check for GG process                    
            if (GgDetector.IsOpen(processes))
            {
                return "GGPoker";
            }

            return null; // No open poker clients
        }
        finally
        {
            foreach (var process in processes)
            {
                process.Dispose();
            }
        }
    }
}
