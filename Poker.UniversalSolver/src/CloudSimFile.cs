namespace Poker.UniversalSolver;

/// <summary>
/// A sim stored in the cloud rather than on local disk.
/// </summary>
public class CloudSimFile
{
}
