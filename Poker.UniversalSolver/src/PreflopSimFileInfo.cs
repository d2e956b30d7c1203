/*
 * Groups the pot, stacks, blinds, ante, rake and straddle settings of a preflop simulation.
 */
using Poker.Enums;

namespace Poker.UniversalSolver
{
    /// <summary>
    /// Record equality compares Stacks by array reference, not by contents.
    /// </summary>
    public record PreflopSimFileInfo(int Pot, int[] Stacks, int BigBlind, int SmallBlind, int Ante, float Rake, int RakeCap, StraddleType StraddleType = StraddleType.None);
}
