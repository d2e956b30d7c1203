/*
 * Two relative positions; Oop and Ip are aliases sharing the same values.
 */
namespace Poker.Enums;

public enum RelativePosition
{
	OOP,
	IP,
	Oop = OOP,
	Ip = IP,
}
