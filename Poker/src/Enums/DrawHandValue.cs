/*
 * Grades draws with explicit values; NotInRange -1 sits below NoDraw 0.
 */
namespace Poker.Enums;

public enum DrawHandValue
{
	NotInRange = -1,
	NoDraw = 0,
	StraightDraw4Outs = 1,
	StraightDraw8Outs = 2,
	FlushDraw = 3,
	ComboDraw = 4,
}
