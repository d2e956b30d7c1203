/*
 * Checks that the poker-client detector names a client from a running process's name, and reports
 * nothing once that process has exited.
 */
using System.Diagnostics;
using Poker.PokerClient;

namespace Tests.PokerClient;

public class PokerClientDetectorTests
{
    [Theory]
    [InlineData("CoinPoker", "CoinPoker")]
    [InlineData("PokerStarsUpdate", "PokerStars")]
    [InlineData("GGnetClient", "GGPoker")]
    public void GetOpenPokerClients_ReportsARunningClient(string processName, string expected)
    {
        // The process is made from /bin/sleep and needs Unix file modes, so on Windows the test
        // returns without asserting anything.
        if (OperatingSystem.IsWindows())
        {
            return;
        }

        // A renamed copy of a harmless binary stands in for the client's process.
        var dir = Directory.CreateTempSubdirectory();
        var client = Path.Combine(dir.FullName, processName);
        File.Copy("/bin/sleep", client);
        File.SetUnixFileMode(client, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        using var process = Process.Start(client, "30");
        try
        {
            // Gives the new process time to appear in the process list before the detector looks.
            Thread.Sleep(200);
            Assert.Equal(expected, PokerClientDetector.GetOpenPokerClients());
        }
        finally
        {
            process.Kill();
            process.WaitForExit();
            dir.Delete(true);
        }

        // The process has been killed and waited for, so no client should be found.
        Assert.Null(PokerClientDetector.GetOpenPokerClients());
    }
}
