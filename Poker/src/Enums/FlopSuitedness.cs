namespace Poker.Enums;

/// <summary>
/// S marks a card of the repeated suit; the letter positions follow the flop card order.
/// </summary>
public enum FlopSuitedness
{
	SSS, // suited
	SSX, // double suited
	SXS, // double suited
	XSS, // double suited
	XYZ, // rainbow
}
