using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Belrirel.Ui.Core.AvaloniaControls;
using Belrirel.Ui.Core.Models;
using CommunityToolkit.Mvvm.Input;
using Poker;
using Poker.Enums;
using Poker.UniversalSolver;

namespace ControlsHost;

/// <summary>
/// A table fed by a table model (a hand with a board, a bet and a fold), a board selector, a
/// preflop hand selector and the navigation rows of a few preflop lines.
/// </summary>
public class MainWindow : Window
{
    public MainWindow(string board, int tableSize)
    {
        Title = "Belrirel controls";
        Width = 1280;
        Height = 900;

        var positions = PokerHelper.GetAbsolutePositions(tableSize);
        Table = new PokerTableModel();
        Table.SetupTable(tableSize, positions.ToDictionary(p => p, _ => 100f), AbsolutePosition.BB);
        var bettor = positions[^1];
        var folder = positions[0];
        var caller = positions[^2];
        Table.Update(new GameState
        {
            NodeId = "r:0", BbInChips = 2, MainPot = 20, TotalPot = 32, Board = PokerHelper.GetCardsFromString(board),
            ActingPlayerPosition = caller, LastActingPlayer = bettor, LastAction = new PlayerAction(ActionType.Bet, 12, 0.6f),
            Players =
            [
                new GameStatePlayer { AbsolutePosition = bettor, Cards = ["As", "Kd"], ChipsOut = 12, ChipsInStack = 178 },
                new GameStatePlayer { AbsolutePosition = caller, Cards = ["Qh", "Qc"], ChipsInStack = 190, IsActingPlayer = true },
                // Heads-up the first seat is the caller, so nobody has folded.
                .. tableSize > 2 ? new[] { new GameStatePlayer { AbsolutePosition = folder, ChipsInStack = 200 } } : [],
            ],
        }, true);

        var table = new PokerTable
        {
            Players = Table.Players, Board = Table.Board, TotalPot = Table.TotalPot, MainPot = Table.MainPot,
            ActingPlayerPosition = Table.ActivePlayerPosition, Width = 900, Height = 560,
        };
        var boardSelector = new BoardSelector
        {
            SelectionFinishedCommand = new RelayCommand<List<string>>(cards => Table.SetNewBoard(cards!)),
        };

        Navigation = new NodeNavigationInfo([], 1, 2, 0, tableSize, true, StraddleType.None, false);
        // Lines for this table size: the first seat's open that all fold to or the big blind calls,
        // and the small blind's limp or raise once the others fold.
        var folds = string.Concat(Enumerable.Repeat(":f", tableSize - 2));
        Navigation.UpdatePreflopNodes(new[] { $"r:0:b5{folds}:f", $"r:0:b5{folds}:c", $"r:0{folds}:c:c", $"r:0{folds}:b5:c" }.Distinct().ToList());
        var rows = new ItemsControl
        {
            ItemsSource = Navigation.PreflopNodeDecisions,
            ItemTemplate = new FuncDataTemplate<NodeDecisionItem>((row, _) => new TextBlock
            {
                Text = $"{row.Position}: {string.Join("  ", row.Children.Select(c => c.ActionLabel))}",
            }),
        };

        Content = new ScrollViewer
        {
            Content = new StackPanel
            {
                Spacing = 16,
                Margin = new Avalonia.Thickness(16),
                Children =
                {
                    table,
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 24,
                        Children = { new Border { Width = 520, Child = boardSelector }, new Border { Width = 420, Height = 480, Child = new PreflopHandSelector() }, rows },
                    },
                },
            },
        };
    }

    public PokerTableModel Table { get; }

    public NodeNavigationInfo Navigation { get; }
}
