/*
 * Describes a solved simulation together with the table setup it was solved for: preflop flag,
 * table size, active positions and big blind in chips. Each of the first three constructors takes
 * one source for the solve data: a local path, a cloud file or raw bytes. The fourth constructor
 * takes no source and leaves SimInfoId, LocalFilePath, CloudSimFile and SolveBytes null.
 */
using Poker.Enums;

namespace Poker.UniversalSolver;

public class SimFile
{
    public SimFile(
        string localFilePath,
        string simInfoId,
        SimFileType fileType,
        bool isPreflop,
        int tableSize,
        IEnumerable<AbsolutePosition> playerPositions,
        float bigBlindInChips)
    {
        LocalFilePath = localFilePath;
        SimInfoId = simInfoId;
        FileType = fileType;
        IsPreflop = isPreflop;
        TableSize = tableSize;
        // ToList copies the positions into a new list, so later changes to the caller's sequence
        // do not reach this object.
        ActivePlayerPositions = playerPositions.ToList();
        BigBlindInChips = bigBlindInChips;
    }

    public SimFile(
        CloudSimFile cloudSimFile,
        string simInfoId,
        SimFileType fileType,
        bool isPreflop,
        int tableSize,
        IEnumerable<AbsolutePosition> playerPositions,
        float bigBlindInChips)
    {
        CloudSimFile = cloudSimFile;
        SimInfoId = simInfoId;
        FileType = fileType;
        IsPreflop = isPreflop;
        TableSize = tableSize;
        ActivePlayerPositions = playerPositions.ToList();
        BigBlindInChips = bigBlindInChips;
    }

    public SimFile(
        byte[] solveBytes,
        string simInfoId,
        SimFileType fileType,
        bool isPreflop,
        int tableSize,
        IEnumerable<AbsolutePosition> playerPositions,
        float bigBlindInChips)
    {
        // The array reference is stored as given, so the bytes are not copied and later writes to
        // the caller's array show here.
        SolveBytes = solveBytes;
        SimInfoId = simInfoId;
        FileType = fileType;
        IsPreflop = isPreflop;
        TableSize = tableSize;
        ActivePlayerPositions = playerPositions.ToList();
        BigBlindInChips = bigBlindInChips;
    }

    public SimFile(
        IEnumerable<AbsolutePosition> playerPositions,
        float bigBlindInChips,
        bool isPreflop,
        int tableSize,
        SimFileType fileType)
    {
        IsPreflop = isPreflop;
        TableSize = tableSize;
        ActivePlayerPositions = playerPositions.ToList();
        BigBlindInChips = bigBlindInChips;
        FileType = fileType;
    }

    /// <summary>
    /// This is the only settable property, so it is the one way to attach solve data after
    /// construction, for example to an object built by the source-less constructor.
    /// </summary>
    public byte[] SolveBytes { get; set; }

    public string LocalFilePath { get; }
    public CloudSimFile CloudSimFile { get; }

    public string SimInfoId { get; }
    public SimFileType? FileType { get; }
    public bool IsPreflop { get; }
    public int TableSize { get; }
    public IReadOnlyList<AbsolutePosition> ActivePlayerPositions { get; }
    public float BigBlindInChips { get; }
}
