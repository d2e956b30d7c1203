/*
 * Synchronous members block on their asynchronous twins, while the process-only members throw
 * NotSupportedException and activation reports failure. Two wrapper styles are mixed.
 * GetAwaiter().GetResult() rethrows a failing lookup's own exception, while .Result wraps it in an
 * AggregateException, so what a caller must catch depends on the member.
 */
using Poker.Enums;

namespace Poker.UniversalPokerInterface;

/// <summary>
/// The synchronous members answer from the same lookups as the asynchronous ones. A raw sim has no
/// solver process, so process commands, solving and activation are not available.
/// </summary>
public partial class UpiSolverRaw
{
	/// <summary>
	/// Returns false for any key, without reading it.
	/// </summary>
	public bool Activate(string key) => false;

	public bool LoadTree(string filePath) => LoadTreeAsync(filePath).GetAwaiter().GetResult();

	/// <summary>
	/// A failing lookup surfaces here as an AggregateException, as with the other .Result members
	/// below.
	/// </summary>
	public Node ShowNode(string nodeId) => ShowNodeAsync(nodeId).Result;

	public Node[] ShowChildren(string nodeId) => ShowChildrenAsync(nodeId).Result;

	public float[][] ShowStrategy(string nodeId) => ShowStrategyAsync(nodeId).Result;

	public float[] ShowRange(RelativePosition position, string nodeId) => ShowRangeAsync(position, nodeId).Result;

	public int ShowEffectiveStack() => ShowEffectiveStackAsync().Result;

	public float[] CalcEv(RelativePosition position, string nodeId, int chipsOut = 0) => CalcEvAsync(position, nodeId, chipsOut).GetAwaiter().GetResult();

	public List<List<int>> ShowCategories(IEnumerable<string> board) => ShowCategoriesAsync(board).Result;

	public SimResult CalcResults() => CalcResultsAsync().Result;

	public string SendCommand(string command, bool isMultilineResponse = false) => throw new NotSupportedException("A raw sim has no solver process");

	/// <summary>
	/// The method is not marked async, so the exception is thrown at the call itself rather than
	/// stored in a returned task; the caller never gets a task to await.
	/// </summary>
	public Task<string> SendCommandAsync(string command, bool isMultilineResponse = false, CancellationToken token = default) => throw new NotSupportedException("A raw sim has no solver process");

	public Task SolveScriptAsync(string script, IProgress<float> progress, CancellationToken cancelSolveToken = default, CancellationToken cancelToken = default) => throw new NotSupportedException("A raw sim cannot be solved");

	public Dictionary<string, float> ShowAllFreqs(string type) => throw new NotSupportedException("A raw sim has no solver process");

	public Task<Dictionary<string, float>> ShowAllFreqsAsync(string type, CancellationToken token = default) => throw new NotSupportedException("A raw sim has no solver process");

	public List<string> PrintAllStrats() => throw new NotSupportedException("A raw sim has no solver process");
}
