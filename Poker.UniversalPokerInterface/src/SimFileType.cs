/*
 * Two file kinds, Normal and Raw, numbered 0 and 1 by default.
 */
namespace Poker.UniversalPokerInterface
{
    public enum SimFileType
    {
        Normal,
        Raw
    }
}
