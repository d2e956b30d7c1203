/*
 * Reports whether any given process's name starts with "GGnet", ignoring case.
 */
using System.Diagnostics;

namespace Poker.PokerClient;

public static class GgDetector
{
    public static bool IsOpen(IEnumerable<Process> processes)
    {
        return processes.Any(p => p.ProcessName.StartsWith("GGnet", StringComparison.OrdinalIgnoreCase));
    }
}
