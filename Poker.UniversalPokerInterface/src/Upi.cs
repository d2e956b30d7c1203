using Poker.Enums;

namespace Poker.UniversalPokerInterface;

/// <summary>
/// Full data for one node, with both players' state and the preflop blinds.
/// </summary>
public class FullNode
{
    public bool IsPreflopSim => Board.Count == 0;

    public string Id { get; set; }
    public NodeType Type { get; set; }
    public List<string> Board { get; set; }
    public int StartingPot { get; set; }

    /// <summary>
    /// Main pot leaves out each player's chips this street, with blinds never held back.
    /// </summary>
    public int MainPot => TotalPot - (PlayerIP.ChipsOut - IpPreflopChips) - (PlayerOOP.ChipsOut - OopPreflopChips);
    /// <summary>
    /// Preflop blinds are counted in StartingPot and taken off so they are not counted twice.
    /// </summary>
    public int TotalPot => StartingPot + (PlayerIP.ChipsInvested - IpPreflopChips) + (PlayerOOP.ChipsInvested - OopPreflopChips);

    public Player PlayerOOP { get; set; }
    public Player PlayerIP { get; set; }

    public RelativePosition? ActingPlayerPosition
    {
        get
        {
            return Type switch
            {
                NodeType.OOP_DEC => RelativePosition.OOP,
                NodeType.IP_DEC => RelativePosition.IP,
                _ => null,
            };
        }
    }

    /// <summary>
    /// Null at non-decision nodes such as splits and ends.
    /// </summary>
    public Player ActingPlayer
    {
        get
        {
            return ActingPlayerPosition == RelativePosition.IP ? PlayerIP :
                ActingPlayerPosition == RelativePosition.OOP ? PlayerOOP : null;
        }
    }
    public int ChildCount { get; set; }
    public string Flags { get; set; }

    // Storing the hand category groups isn't useful since hand groups should be calculated after the range is refined
    // They are only stored here to be used in RangeEngine
    public List<List<int>> HandCategoryGroups { get; set; }
    public float ExploitableFor { get; set; }
    public float ExploitableForPot { get; set; }
    public int OopPreflopChips { get; set; }
    public int IpPreflopChips { get; set; }
}

public class Node
{
    public string Id { get; set; }
    public NodeType Type { get; set; }
    public List<string> Board { get; set; }
    public int IPChipsInvested { get; set; }
    public int OOPChipsInvested { get; set; }
    public int StartingPot { get; set; }
    /// <summary>
    /// Invested chips are added on top of the starting pot.
    /// </summary>
    public int CurrentPot => StartingPot + OOPChipsInvested + IPChipsInvested;
    public int ChildCount { get; set; }
    public string Flags { get; set; }
    public bool IsPreflop => Board.Count == 0;
}

public class Player
{
    public RelativePosition Position { get; set; }
    public int ChipsInvested { get; set; }

    /// <summary>
    /// Stack size is 0 at the start of the simulation. This indicates the effective stacks from the node,
    /// not what each player has.
    /// </summary>
    public int StartingStack { get; set; }

    /// <summary>
    /// Effective stack left, not the player's full stack.
    /// </summary>
    public int Stack => StartingStack - ChipsInvested;
    public int ChipsOut { get; set; }
    public IList<float> Range { get; set; }
    public IList<IList<float>> Strategy { get; set; }

    /// <summary>
    /// List of actions like "BET 62" and "RAISE 186", "FOLD", "CALL"
    /// Only set if player to act at current node
    /// </summary>
    public List<string> StrategyActionLabels { get; set; }

    /// <summary>
    /// List of ids for each subnode that has a strategy. Order must be the same as StrategyActionLabels
    /// Only set if player to act at current node
    /// </summary>
    public List<string> StrategySubnodesLabels { get; set; }

    public IList<IList<float>> StrategyHandEvs { get; set; }
    /// <summary>
    /// Strategy is only set for the player to act.
    /// </summary>
    public bool IsActionOnPlayer => Strategy != null;
    public IList<float> CurrentEv { get; internal set; }
    public float Ev { get; set; }

    public List<float> GetStrategyForHand(string hand)
    {
        var strategyForHand = new List<float>();
        // Unknown hands give -1, and the indexer then throws; reversed cards are tried too.
        var idx = Helpers.HandOrderIndexOf([hand[..2], hand[2..]]);
        foreach (var actionStrategy in Strategy)
        {
            strategyForHand.Add(actionStrategy[idx]);
        }

        return strategyForHand;
    }
}
