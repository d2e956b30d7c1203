/*
 * Holds the two per-hand results that BoardEvaluator.GetHandValues returns, both keyed by the hand
 * string.
 */
using Poker.Enums;
namespace Poker;

public class HandValues
{
    public Dictionary<string, MadeHandValue> MadeHandValues { get; set; }
    public Dictionary<string, DrawHandValue> DrawHandValues { get; set; }
    public HandValues(Dictionary<string, MadeHandValue> madeHandValues, Dictionary<string, DrawHandValue> drawHandValues)
    {
        MadeHandValues = madeHandValues;
        DrawHandValues = drawHandValues;
    }
}
