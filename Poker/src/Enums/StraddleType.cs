/*
 * Straddle kinds; None, Straddle1, Straddle2 and BlitzStraddle alias the first four members.
 */
namespace Poker.Enums;

public enum StraddleType
{
	Off,
	Single,
	Double,
	Button,
	None = Off,
	Straddle1 = Single,
	Straddle2 = Double,
	BlitzStraddle = Button,
}
