using Poker.Enums;

namespace Poker.UniversalSolver;

/// <summary>
/// What a table shows at one node: pots, board, the last action and each player's state; chips are
/// in the sim's chips, converted with BbInChips.
/// </summary>
public class GameState
{
    public string NodeId { get; set; } = "";
    public float BbInChips { get; set; }
    public float MainPot { get; set; }
    public float TotalPot { get; set; }
    public AbsolutePosition? ActingPlayerPosition { get; set; }
    public AbsolutePosition? LastActingPlayer { get; set; }
    public PlayerAction? LastAction { get; set; }
    public List<string> Board { get; set; } = new();
    public List<GameStatePlayer> Players { get; set; } = new();
}

public class GameStatePlayer
{
    public AbsolutePosition AbsolutePosition { get; set; }
    /// <summary>Empty when the cards are not known or the player has folded.</summary>
    public List<string> Cards { get; set; } = new();
    public float ChipsOut { get; set; }
    public float ChipsInStack { get; set; }
    public bool IsActingPlayer { get; set; }
    public List<PlayerActionOption> Strategy { get; set; } = new();
    public Dictionary<string, float> ComboRange { get; set; } = new();
    public Dictionary<string, float> ComboGroupRange { get; set; } = new();
}
