using Poker.UniversalSolver;

namespace Belrirel.Core.Models.Cardle;

/// <summary>
/// The table state of a Cardle game, read like a solver node's game state.
/// </summary>
public class CardleGameState : GameState
{
}
