/*
 * Sets dump depth per board: NONE skips saving, FLOPS and TURNS trim later streets.
 */
namespace Poker.UniversalPokerInterface
{
    public enum SaveType
    {
        NONE = 0,
        FLOPS = 1,
        TURNS = 2,
        RIVERS = 3,
        PREFLOP = 4
    }
}
