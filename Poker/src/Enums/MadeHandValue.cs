/*
 * Grades made hands with explicit values from NotInRange -1 up to StraightFlush 18, each one step
 * above the previous.
 */
namespace Poker.Enums;

public enum MadeHandValue
{
	NotInRange = -1,
	Nothing = 0,
	KingHigh = 1,
	AceHigh = 2,
	LowPair = 3,
	ThirdPair = 4,
	SecondPair = 5,
	UnderPair = 6,
	TopPair = 7,
	TopPairTp = 8,
	OverPair = 9,
	TwoPair = 10,
	Trips = 11,
	Set = 12,
	Straight = 13,
	Flush = 14,
	FullHouse = 15,
	TopFullHouse = 16,
	Quads = 17,
	StraightFlush = 18,
}
