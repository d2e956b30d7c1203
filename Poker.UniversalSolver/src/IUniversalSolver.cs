/*
 * Declares the asynchronous contract a solver backend fulfils. It covers license activation,
 * loading a SimFile, and walking tree nodes addressed by string ids. It also covers reading
 * ranges, strategies, node ids and starting stacks, and running a text script with progress
 * reporting. Enums classify nodes, save depth and sim file formats. SolveScript takes two tokens,
 * one to stop the solve and one for the call itself.
 */
using Poker.Enums;

namespace Poker.UniversalSolver
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IUniversalSolver
    {
        SimFile SimFile { get; }
        Task<bool> IsActivated();
        Task<bool> Activate(string license);
        Task<bool> LoadSim(SimFile simFile, CancellationToken token);
        Task<Node> GetNode(string id, CancellationToken token);
        /// <summary>
        /// The nullable result lets a caller probe an id, whereas GetNode's result type is not
        /// nullable.
        /// </summary>
        Task<Node?> TryGetNode(string id, CancellationToken token);
        Task<List<Node>> GetNodeChildren(string id, CancellationToken token);
        Task<Dictionary<string, float>> GetPlayerRangeAtNode(AbsolutePosition playerPosition, string id, CancellationToken token);
        Task<Dictionary<string, float>> GetPlayerComboGroupRangeAtNode(AbsolutePosition playerPosition, string id, CancellationToken token);
        Task<List<PlayerActionOption>> GetPlayerStrategy(string id, bool isEvIncludingChipsOut, CancellationToken token);
        Task<List<string>> GetAllNodeIds(Street? street, CancellationToken token);
        Task SolveScript(string script, float bbInChips, int tableSize, List<AbsolutePosition> positions, Progress<float> progress, CancellationToken stopSolveToken, CancellationToken token);
        Task<Dictionary<AbsolutePosition, float>> GetStartingStacks(CancellationToken token);
        void Dispose();
    }
    
    
    public enum NodeType
    {
        Root,
        Decision,
        Split,
        End
    }
    
    
    public enum SaveType
    {
        None,
        Preflop,
        Flop,
        Turn,
        River
    }
    
    public enum SimFileType
    {
        BelrirelPre,
        BelrirelPost,
        PioSolver,
        Jesolver,
        NodeIdTree
    }
}
