/*
 * Tells cash games from tournaments; default(GameFormat) is Cash, value 0.
 */
namespace Poker.Enums;

public enum GameFormat
{
	Cash,
	Tournament,
}
