/*
 * Grades backdoor draws; NotInRange here is 0, not -1 as in DrawHandValue.
 */
namespace Poker.Enums;

public enum BackdoorHandValue
{
	NotInRange = 0,
	NoBackdoor = 1,
	BackdoorStraightGutshot = 2,
	BackdoorStraightOpenEnded = 3,
	BackdoorFlush = 4
}
