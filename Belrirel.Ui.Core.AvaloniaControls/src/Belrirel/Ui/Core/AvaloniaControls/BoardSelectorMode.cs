namespace Belrirel.Ui.Core.AvaloniaControls;

/// <summary>
/// How many cards a BoardSelector picks before it hands them on: three for a flop, one for a turn or river.
/// </summary>
public enum BoardSelectorMode
{
    Flop,
    TurnOrRiver,
}
