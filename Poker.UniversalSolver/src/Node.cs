using Poker.Enums;

namespace Poker.UniversalSolver;

/// <summary>
/// One node of a solved tree in table positions; chips are in the sim's chips.
/// </summary>
public class Node
{
    public string Id { get; set; } = "";
    public NodeType Type { get; set; }
    public int ChildCount { get; set; }
    public List<string> Board { get; set; } = new();
    public List<string>? Flags { get; set; }
    /// <summary>Null where nobody acts, at split and end nodes.</summary>
    public AbsolutePosition? ActingPlayerPosition { get; set; }
    /// <summary>The pot without the chips put in on the current street.</summary>
    public float MainPot { get; set; }
    public Dictionary<AbsolutePosition, float> PlayersChipsOut { get; set; } = new();
    public Dictionary<AbsolutePosition, float> PlayerStacks { get; set; } = new();
    /// <summary>The action that led to this node; null at the root.</summary>
    public PlayerAction? PlayerAction { get; set; }
    /// <summary>The main pot plus the chips put in on the current street.</summary>
    public float TotalPot => MainPot + PlayersChipsOut.Values.Sum();
}
