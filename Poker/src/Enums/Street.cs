/*
 * Streets in dealing order; upper-case names alias the same four values.
 */
namespace Poker.Enums;

public enum Street
{
	Predeal,
	Preflop,
	Flop,
	Turn,
	River,
	PREFLOP = Preflop,
	FLOP = Flop,
	TURN = Turn,
	RIVER = River,
}
