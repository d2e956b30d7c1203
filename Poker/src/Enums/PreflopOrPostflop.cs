/*
 * Splits play into preflop and postflop; default(PreflopOrPostflop) is Preflop, value 0.
 */
namespace Poker.Enums;

public enum PreflopOrPostflop
{
	Preflop,
	Postflop,
}
