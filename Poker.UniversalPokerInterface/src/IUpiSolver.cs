/*
 * Declares the contract for a solver driven by text commands: activation, raw commands, running a
 * script with progress, loading a saved tree from a path or from bytes, and queries on nodes,
 * strategies, ranges, EV, categories, frequencies and lines. Most queries come as a blocking
 * method and an Async twin that takes a CancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Poker.Enums;

namespace Poker.UniversalPokerInterface
{

    public interface IUpiSolver
    {
        /// <summary>
        /// The property has a setter on the interface, so callers can change it as well as read it.
        /// Activate takes a key string and reports the outcome as a bool.
        /// </summary>
        public bool NeedsActivation { get; set; }
        bool Activate(string key);
        string SendCommand(string command, bool isMultilineResponse = false);
        Task<string> SendCommandAsync(string command, bool isMultilineResponse = false, CancellationToken token = default);
        /// <summary>
        /// Takes two tokens, one named for stopping the solve and one general, plus a progress sink
        /// for float values.
        /// </summary>
        Task SolveScriptAsync(string script, IProgress<float> progress, CancellationToken cancelSolveToken = default, CancellationToken cancelToken = default);
        bool LoadTree(string filePath);
        Task<bool> LoadTreeAsync(string filePath, CancellationToken token = default);
        Task<bool> LoadTreeAsync(byte[] fileBytes, CancellationToken token = default);

        float[][] ShowStrategy(string nodeId);

        Task<float[][]> ShowStrategyAsync(string nodeId, CancellationToken token = default);

        Node ShowNode(string nodeId);

        Task<Node> ShowNodeAsync(string nodeId, CancellationToken token = default);
        /// <summary>
        /// Unlike ShowNodeAsync, this returns a nullable Node, so a missing node can come back as
        /// null.
        /// </summary>
        Task<Node?> TryShowNode(string nodeId, CancellationToken token = default);
        Node[] ShowChildren(string nodeId);

        Task<Node[]> ShowChildrenAsync(string nodeId, CancellationToken token = default);

        float[] ShowRange(RelativePosition position, string nodeId);

        Task<float[]> ShowRangeAsync(RelativePosition position, string nodeId, CancellationToken token = default);

        int ShowEffectiveStack();

        Task<int> ShowEffectiveStackAsync(CancellationToken token = default);

        float[] CalcEv(RelativePosition position, string nodeId, int chipsOut = 0);
        Task<float[]> CalcEvAsync(RelativePosition position, string nodeId, int chipsOut = 0, CancellationToken token = default);
        List<List<int>> ShowCategories(IEnumerable<string> board);
        Task<List<List<int>>> ShowCategoriesAsync(IEnumerable<string> board, CancellationToken token = default);

        SimResult CalcResults();

        Task<SimResult> CalcResultsAsync(CancellationToken token = default);

        Dictionary<string, float> ShowAllFreqs(string type);
        Task<Dictionary<string, float>> ShowAllFreqsAsync(string type, CancellationToken token = default);

        List<string> PrintAllStrats();

        Task<List<string>> ShowAllLines(Street? street = null, CancellationToken token = default);

        void Dispose();
    }
}
