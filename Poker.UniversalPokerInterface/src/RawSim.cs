/*
 * Holds one sim's inputs and outputs: stack, pot, chips out per player, board, starting ranges
 * with one entry per two-card hand, and string-keyed EVs, strategies and node ids.
 */
namespace Poker.UniversalPokerInterface;

public class RawSim
{
    public int EffectiveStack { get; set; }
    public int Pot { get; set; }
    public int ChipsOutOop { get; set; }
    public int ChipsOutIp { get; set; }

    /// <summary>
    /// Uses the same IP-below-OOP test Helpers uses to let IP open; both zero gives false.
    /// </summary>
    public bool IsPreAndHu => ChipsOutIp < ChipsOutOop;

    public SimResult Result { get; set; } = new();

    public List<string> Board { get; } = new();
    public float[] StartingRangeOop { get; set; } = new float[PokerHelper.TWO_CARD_HANDS_COUNT];
    public float[] StartingRangeIp { get; set; } = new float[PokerHelper.TWO_CARD_HANDS_COUNT];
    public Dictionary<string, float[]> EvsOop { get; set; } = new();
    public Dictionary<string, float[]> EvsIp { get; set; } = new();

    public Dictionary<string, List<float[]>> Strategies { get; set; } = new();

    public List<string> AllNodeIds { get; set; } = new();
}
