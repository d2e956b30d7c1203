/*
 * Turns flat float lists into dictionaries keyed by hand, combo group or combo. Position i of the
 * input is paired with entry i of PokerHelper's HandOrder or ComboGroupOrder, so callers must
 * build their lists in that same order. The last method also spreads each group's value onto every
 * combo the group expands to.
 */
namespace Poker.UniversalSolver;

public class BaseSolver
{
    public static Dictionary<string, float> ConvertRangeFloatsToDictionary(List<float> floats)
    {
        var dict = new Dictionary<string, float>();
        // The list must hold an entry for every hand in HandOrder order; fewer throws, extra ones
        // are ignored.
        for(var i = 0; i < PokerHelper.TWO_CARD_HANDS_COUNT; i++)
        {
            var hand = PokerHelper.HandOrder[i];
            var freq = floats[i];
            dict.Add(hand, freq);
        }

        return dict;
    }
        
    public static Dictionary<string, float> ConvertComboGroupFloatsToDictionary(
        List<float> comboGroupFloats)
    {
        var dict = new Dictionary<string, float>();
        // The list must hold an entry for every combo group in ComboGroupOrder order.
        for(var i = 0; i < PokerHelper.TWO_CARD_COMBO_GROUP_COUNT; i++)
        {
            var comboGroup = PokerHelper.ComboGroupOrder[i];
            var freq = comboGroupFloats[i];
            dict.Add(comboGroup, freq);
        }

        return dict;
    }

    public static Dictionary<string, float> ConvertComboGroupFloatsToComboFloatsDict(
        List<float> comboGroupRange)
    {
        var floats = new Dictionary<string, float>();
        // Unlike the two methods above, this one rejects a longer list as well as a shorter one.
        if (comboGroupRange.Count != PokerHelper.TWO_CARD_COMBO_GROUP_COUNT)
        {
            throw new ArgumentException($"List has {comboGroupRange.Count} elements but should " +
                                        $"have {PokerHelper.TWO_CARD_COMBO_GROUP_COUNT}");

        }

        for(var i = 0; i < PokerHelper.TWO_CARD_COMBO_GROUP_COUNT; i++)
        {
            var comboGroup = PokerHelper.ComboGroupOrder[i];
            var comboGroupFreq = comboGroupRange[i];
            var combos = PokerHelper.GetCombosFromComboGroup(comboGroup);
            foreach(var combo in combos)
            {
                // Each combo gets its group's value unchanged; for example, a group that expands
                // to four combos with value 0.5 yields four entries of 0.5.
                floats.Add(combo, comboGroupFreq);
            }
        }

        return floats;
    }
}
