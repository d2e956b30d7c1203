/*
 * Names poker sites; Any is value 0, so default(PokerSite) is Any.
 */
namespace Poker.Enums;

public enum PokerSite
{
	Any,
	PokerStars,
	FullTiltPoker,
	PartyPoker,
	GgPoker,
	IPoker,
	Winamax,
}
