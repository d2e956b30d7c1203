/*
 * Holds one action available at a solver node, with frequency and EV maps at both combo level and
 * combo-group level, keyed by string names.
 */
using Poker.UniversalPokerInterface;

namespace Poker.UniversalSolver;

public class PlayerActionOption
{
    public string NodeId { get; set; }
    public PlayerAction PlayerAction { get; set; }

    public Dictionary<string, float> ComboFrequencies { get; set; }
    public Dictionary<string, float> ComboGroupFrequencies { get; set; }
    public Dictionary<string, float> ComboEvs { get; set; }
    public Dictionary<string, float> ComboGroupEvs { get; set; }
}
