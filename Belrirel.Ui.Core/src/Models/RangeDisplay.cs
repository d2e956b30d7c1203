/*
 * Holds the acting player's hand ranges and strategy, and works out the weights a range matrix
 * shows for each combo and combo group. Update and UpdateRangeOnly load a base range and strategy,
 * and SetHandCategories groups the board's combos into made and draw categories, keeping them
 * until the board changes. UpdateDisplayRange then rebuilds the display from the base each time.
 * It keeps only the selected hand categories, can multiply by one chosen action's frequencies, and
 * then zooms and normalizes, in that order. Changes to the selected action, zoom, normalization or
 * category selections rerun it through PropertyChanged.Fody's On...Changed hooks and the
 * collection handlers, and it raises DisplayUpdated each time.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using PropertyChanged;
using Poker;
using Poker.Enums;
using Poker.UniversalSolver;

namespace Belrirel.Ui.Core.Models;

[AddINotifyPropertyChangedInterface]
public partial class RangeDisplay : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public MatrixDisplayType Mode { get; set; } = MatrixDisplayType.Strategy;

    public bool IsDisplayModeStrategyPlusEv { get; set; } = false;

    private bool _isDisplayModeStrategy = true;
    public bool IsDisplayModeStrategy
    {
        get => _isDisplayModeStrategy;
        set
        {
            if (_isDisplayModeStrategy == value)
            {
                return;
            }

            _isDisplayModeStrategy = value;
        }
    }

    /// <summary>
    /// PropertyChanged.Fody calls this when Mode changes. Leaving Range mode sets
    /// SelectedStrategyIndex to -1. If that index was not already -1, its own hook also runs
    /// UpdateDisplayRange, so the display can be rebuilt twice.
    /// </summary>
    public void OnModeChanged()
    {
        if (Mode != MatrixDisplayType.Range)
        {
            SelectedStrategyIndex = -1;
        }

        IsDisplayModeStrategyPlusEv = Mode == MatrixDisplayType.Ev;
        IsDisplayModeStrategy = Mode == MatrixDisplayType.Strategy;
        UpdateDisplayRange();
    }

    /// <summary>
    /// The last board that SetHandCategories processed, kept so an unchanged board skips the
    /// evaluation.
    /// </summary>
    private List<string> _board = [];
    /// <summary>
    /// A copy of the last strategy that Update saw, used to detect a new strategy.
    /// </summary>
    private IReadOnlyList<PlayerActionOption> _previousStrategy = [];

    public event Action? DisplayUpdated;

    public event Action? BaseStrategyChanged;

    public float BbInChips { get; set; }

    /// <summary>
    /// Three tiers of weights. Base is the range as loaded. Filtered keeps only the selected hand
    /// categories. Display also applies the selected action, zoom and normalization. Each tier
    /// comes in a per-combo form and a per-combo-group form.
    /// </summary>
    public ReadOnlyDictionary<string, float>? BaseComboRange { get; private set; } = null;

    public ReadOnlyDictionary<string, float>? BaseComboGroupRange { get; private set; } = null;

    public ReadOnlyDictionary<string, float>? FilteredComboRange { get; private set; }

    public ReadOnlyDictionary<string, float>? FilteredComboGroupRange { get; private set; }

    public ReadOnlyDictionary<string, float>? DisplayComboRange { get; private set; }

    public ReadOnlyDictionary<string, float>? DisplayComboGroupRange { get; private set; }

    public IReadOnlyList<PlayerActionOption>? BaseStrategy { get; private set; }

    public IReadOnlyList<PlayerActionOption>? FilteredStrategy { get; private set; }

    public ObservableCollection<MadeHandValue> SelectedMadeHandValues { get; } = [];

    public ObservableCollection<DrawHandValue> SelectedDrawHandValues { get; } = [];

    public string SelectedComboGroup { get; set; } = "AA";

    /// <summary>
    /// -1 means no action is picked. Otherwise it is an index into FilteredStrategy used by
    /// FilterForStrategySelection.
    /// </summary>
    public int SelectedStrategyIndex { get; set; } = -1;

    [SuppressPropertyChangedWarnings]
    public void OnSelectedStrategyIndexChanged()
    {
        UpdateDisplayRange();
    }

    public bool IsRangeWeightNormalized { get; set; }

    [SuppressPropertyChangedWarnings]
    public void OnIsRangeWeightNormalizedChanged()
    {
        UpdateDisplayRange();
    }

    public bool IsMatrixZoomed { get; set; }

    [SuppressPropertyChangedWarnings]
    public void OnIsMatrixZoomedChanged()
    {
        UpdateDisplayRange();
    }

    public bool IsConvertingChipsToBb { get; set; } = true;

    /// <summary>
    /// Maps each made-hand category on the current board to its combos. SetHandCategories replaces
    /// this with a new dictionary, so code that holds the old one will not see updates.
    /// </summary>
    public Dictionary<MadeHandValue, List<string>> MadeHands { get; set; } = [];

    public Dictionary<DrawHandValue, List<string>> DrawHands { get; set; } = [];

    public RangeDisplay()
    {
        // Any add, remove or clear on either selection reruns the display pipeline. A Clear in
        // Update therefore triggers its own refresh.
        SelectedDrawHandValues.CollectionChanged += (s, e) => UpdateDisplayRange();
        SelectedMadeHandValues.CollectionChanged += (s, e) => UpdateDisplayRange();
    }

    /// <summary>
    /// Loads a range that has no strategy. The same dictionary backs both the combo and combo-group
    /// tiers, so the caller's keys are used in both places. An empty dictionary nulls every tier,
    /// and UpdateDisplayRange then only raises DisplayUpdated.
    /// </summary>
    public void UpdateRangeOnly(Dictionary<string, float> range)
    {
        // A range alone has no actions to pick, so any picked action is cleared first.
        SelectedStrategyIndex = -1;
        Mode = MatrixDisplayType.Range;
        if (range.Count == 0)
        {
            BaseComboRange = null;
            FilteredComboRange = null;
            DisplayComboRange = null;
            BaseComboGroupRange = null;
            FilteredComboGroupRange = null;
            DisplayComboGroupRange = null;
            BaseStrategy = null;
            FilteredStrategy = null;
        }
        else
        {
            BaseComboRange = new ReadOnlyDictionary<string, float>(range);
            FilteredComboRange = BaseComboRange;
            DisplayComboRange = BaseComboRange;
            BaseComboGroupRange = new ReadOnlyDictionary<string, float>(range);
            FilteredComboGroupRange = BaseComboGroupRange;
            DisplayComboGroupRange = BaseComboGroupRange;
            BaseStrategy = null;
            FilteredStrategy = BaseStrategy;
        }

        UpdateDisplayRange();
    }

    public List<string> ActionLabels { get; private set; } = [];

    /// <summary>
    /// Loads the acting player's range, strategy and action labels from a game state, refreshes
    /// hand categories if asked, and rebuilds the display.
    /// </summary>
    public void Update(GameState gameState, bool isShowingHandCats = true)
    {
        BbInChips = gameState.BbInChips;

        ActionLabels.Clear();
        // A full game state has actions to show, so Range mode falls back to Strategy. EV mode is
        // kept as it is.
        Mode = Mode == MatrixDisplayType.Range ? MatrixDisplayType.Strategy : Mode;

        var actingPlayer = gameState.Players.FirstOrDefault(p => p.AbsolutePosition == gameState.ActingPlayerPosition);

        // Clear all ranges and strategy when there is no acting player.
        if (actingPlayer == null)
        {
            BaseComboRange = null;
            FilteredComboRange = null;
            DisplayComboRange = null;
            BaseComboGroupRange = null;
            FilteredComboGroupRange = null;
            DisplayComboGroupRange = null;
            BaseStrategy = null;
            FilteredStrategy = null;
        }
        else
        {
            actingPlayer.Strategy.ForEach(s =>
            {
                // From the flop on, with the percent-pot setting, labels use the argument true.
                // Otherwise they are passed BbInChips.
                if (NodeId.GetStreet(gameState.NodeId) >= Street.Flop && User.UserConfig.Settings.BetSizeDisplayType == User.BetSizeDisplayType.PercentPot)
                {
                    ActionLabels.Add(s.PlayerAction.ToString(true));
                }
                else
                {
                    ActionLabels.Add(s.PlayerAction.ToString(BbInChips));
                }
            });

            BaseComboRange = new ReadOnlyDictionary<string, float>(actingPlayer.ComboRange);
            FilteredComboRange = BaseComboRange;
            DisplayComboRange = BaseComboRange;
            BaseComboGroupRange = new ReadOnlyDictionary<string, float>(actingPlayer.ComboGroupRange);
            FilteredComboGroupRange = BaseComboGroupRange;
            DisplayComboGroupRange = BaseComboGroupRange;
            BaseStrategy = actingPlayer.Strategy.AsReadOnly();
            FilteredStrategy = BaseStrategy;
        }

        if (isShowingHandCats)
        {
            SetHandCategories(gameState.Board);
        }

        // Only a strategy that differs from the stored copy clears the category selections and
        // raises BaseStrategyChanged. When there is no acting player, BaseStrategy is null, and
        // the copy and the selections stay unchanged.
        if (BaseStrategy != null && !_previousStrategy.SequenceEqual(BaseStrategy))
        {
            _previousStrategy = BaseStrategy.ToList();
            SelectedMadeHandValues.Clear();
            SelectedDrawHandValues.Clear();
            BaseStrategyChanged?.Invoke();
        }

        UpdateDisplayRange();
    }

    /// <summary>
    /// An empty board clears the cache and both category maps. An unchanged board returns early, so
    /// the current categories stay in place.
    /// </summary>
    public void SetHandCategories(IList<string> board)
    {
        if (!board.Any())
        {
            _board.Clear();
            MadeHands.Clear();
            DrawHands.Clear();
            return;
        }

        if (board.SequenceEqual(_board))
            return;

        _board = board.ToList();

        MadeHands.Clear();
        DrawHands.Clear();

        // The cards are joined with no separator, so ["Ah","Kd","2c"] becomes "AhKd2c".
        var handValues = BoardEvaluator.GetHandValues(string.Join("", _board));

        var tempMadeHands = new Dictionary<MadeHandValue, List<string>>();
        // Inverts the combo-to-category result so that each category lists its combos.
        foreach (var madeHand in handValues.MadeHandValues)
        {
            var combo = madeHand.Key;
            var category = madeHand.Value;

            if (!tempMadeHands.ContainsKey(category))
            {
                tempMadeHands.Add(category, []);
            }

            tempMadeHands[category].Add(combo);
        }

        MadeHands = new Dictionary<MadeHandValue, List<string>>(tempMadeHands);

        var tempDrawHands = new Dictionary<DrawHandValue, List<string>>();
        foreach (var drawHand in handValues.DrawHandValues)
        {
            var combo = drawHand.Key;
            var category = drawHand.Value;

            if (!tempDrawHands.ContainsKey(category))
            {
                tempDrawHands.Add(category, []);
            }

            tempDrawHands[category].Add(combo);
        }

        DrawHands = new Dictionary<DrawHandValue, List<string>>(tempDrawHands);
    }

    /// <summary>
    /// Always starts from the Base tier, so repeated calls do not compound filters, zoom or
    /// normalization. Null filtered ranges mean nothing is loaded, so it only notifies.
    /// </summary>
    public void UpdateDisplayRange()
    {
        if (FilteredComboRange == null || FilteredComboGroupRange == null)
        {
            DisplayUpdated?.Invoke();
            return;
        }

        var displayComboRange = BaseComboRange.ToDictionary();
        var displayComboGroupRange = BaseComboGroupRange.ToDictionary();

        // With any category selected, combos outside it drop to 0. Group weights are then rebuilt
        // from the filtered combo values, passed in the key order of BaseComboRange as
        // FilterRangeByHandCat inserted them.
        if (SelectedDrawHandValues.Count is not 0 || SelectedMadeHandValues.Count is not 0)
        {
            displayComboRange = FilterRangeByHandCat(BaseComboRange);
            displayComboGroupRange = BaseSolver.ConvertComboGroupFloatsToDictionary(PokerHelper.ConvertComboRangeToComboGroupRange(displayComboRange.Values.ToList()));
        }

        FilteredComboRange = new ReadOnlyDictionary<string, float>(displayComboRange.ToDictionary());
        FilteredComboGroupRange = new ReadOnlyDictionary<string, float>(displayComboGroupRange.ToDictionary());
        FilteredStrategy = FilterStrategyByFilteredRange(BaseStrategy, FilteredComboRange, FilteredComboGroupRange);

        // Picking an action switches Mode to Range. If Mode was not Range before, its hook runs
        // this method again before this call goes on.
        if (SelectedStrategyIndex >= 0)
        {
            Mode = MatrixDisplayType.Range;
            FilterForStrategySelection(FilteredStrategy, SelectedStrategyIndex, displayComboRange, displayComboGroupRange);
        }

        // Zoom runs before normalization, and both act on the per-action weights when an action is
        // picked.
        if (IsMatrixZoomed)
        {
            ZoomRanges(displayComboRange, displayComboGroupRange);
        }

        if (IsRangeWeightNormalized)
        {
            NormalizeRanges(displayComboRange, displayComboGroupRange);
        }

        DisplayComboRange = new ReadOnlyDictionary<string, float>(displayComboRange);
        DisplayComboGroupRange = new ReadOnlyDictionary<string, float>(displayComboGroupRange);

        DisplayUpdated?.Invoke();
    }

    /// <summary>
    /// Each selected category must be a key of MadeHands or DrawHands, and each listed combo must
    /// be a key of comboRange, because the dictionary indexers throw otherwise.
    /// </summary>
    private Dictionary<string, float> FilterRangeByHandCat(IReadOnlyDictionary<string, float> comboRange)
    {
        // Every base combo starts at 0 so the grid keeps all its keys, and combos outside the
        // chosen categories show as empty. A combo found in both a made and a draw category gets
        // the same weight twice, so the result is unchanged.
        var filteredComboRange = new Dictionary<string, float>(PokerHelper.TWO_CARD_HANDS_COUNT);
        foreach (var combo in BaseComboRange.Keys)
        {
            filteredComboRange.Add(combo, 0);
        }

        foreach (var madeHandCat in SelectedMadeHandValues)
        {
            foreach (var combo in MadeHands[madeHandCat])
            {
                filteredComboRange[combo] = comboRange[combo];
            }
        }

        foreach (var drawHandCat in SelectedDrawHandValues)
        {
            foreach (var combo in DrawHands[drawHandCat])
            {
                filteredComboRange[combo] = comboRange[combo];
            }
        }

        return filteredComboRange;
    }

    /// <summary>
    /// Scales each weight by the chosen action's frequency, giving the share of the range that
    /// takes that action. A combo at 0.8 with a frequency of 0.25 becomes 0.2. Every key in the
    /// ranges must appear in that action's frequency maps.
    /// </summary>
    private static void FilterForStrategySelection(IReadOnlyList<PlayerActionOption> strategy, int strategyIndex, Dictionary<string, float> comboRange, Dictionary<string, float> comboGroupRange)
    {
        foreach (var (combo, frequency) in comboRange)
        {
            var strategyFrequency = strategy[strategyIndex].ComboFrequencies[combo];
            comboRange[combo] = frequency * strategyFrequency;
        }

        foreach (var (comboGroup, frequency) in comboGroupRange)
        {
            var comboGroupFrequency = strategy[strategyIndex].ComboGroupFrequencies[comboGroup];
            comboGroupRange[comboGroup] = frequency * comboGroupFrequency;
        }
    }

    /// <summary>
    /// Shows only presence. Any positive weight becomes 1, so 0.03 becomes 1, and zero or negative
    /// weights become 0.
    /// </summary>
    private static void ZoomRanges(Dictionary<string, float> comboRange, Dictionary<string, float> comboGroupRange)
    {
        foreach (var (combo, frequency) in comboRange)
        {
            comboRange[combo] = frequency > 0 ? 1 : 0;
        }

        foreach (var (comboGroup, frequency) in comboGroupRange)
        {
            comboGroupRange[comboGroup] = frequency > 0 ? 1 : 0;
        }
    }

    private static void NormalizeRanges(Dictionary<string, float> comboRange, Dictionary<string, float> comboGroupRange)
    {
        // The largest weight is scaled to 1. For a max of 0.25 the factor is 4, so 0.1 becomes
        // 0.4. This runs after zoom, so with zoom on and any weight positive the values stay as
        // they are. All-zero weights stay zero.
        var comboRangeMax = comboRange.Max(c => c.Value);
        // Both dictionaries must be non-empty, because Max throws on an empty sequence.
        var comboGroupMax = comboGroupRange.Max(c => c.Value);

        var comboRangeNormalizeFactor = comboRangeMax > 0 ? 1f / comboRangeMax : 1f;
        var comboGroupNormalizeFactor = comboGroupMax > 0 ? 1f / comboGroupMax : 1f;

        foreach (var (combo, frequency) in comboRange)
        {
            comboRange[combo] = frequency * comboRangeNormalizeFactor;
        }

        foreach (var (comboGroup, frequency) in comboGroupRange)
        {
            comboGroupRange[comboGroup] = frequency * comboGroupNormalizeFactor;
        }
    }

    /// <summary>
    /// Returns one color per action, in strategy order, from the user's settings. Check and call
    /// share a color. Each action of type Bet or higher advances index, all-ins included, so
    /// [Check, Bet, Bet, All-in] gives CheckCall, Bets1, Bets2, Allin. A tenth such action would
    /// index past the nine bet colors and throw. An action type below Bet other than Fold, Check or
    /// Call adds no color, which would make the list shorter than the strategy.
    /// </summary>
    public static List<string> GetStrategyColors(IEnumerable<PlayerAction> strategy)
    {
        var colors = new List<string>();
        var index = 0;

        // The bet colors are read from the settings on every call, so changes to the settings show
        // up on the next call.
        List<string> betColors = [
            User.UserConfig.Settings.Colors.MatrixColorBets1,
            User.UserConfig.Settings.Colors.MatrixColorBets2,
            User.UserConfig.Settings.Colors.MatrixColorBets3,
            User.UserConfig.Settings.Colors.MatrixColorBets4,
            User.UserConfig.Settings.Colors.MatrixColorBets5,
            User.UserConfig.Settings.Colors.MatrixColorBets6,
            User.UserConfig.Settings.Colors.MatrixColorBets7,
            User.UserConfig.Settings.Colors.MatrixColorBets8,
            User.UserConfig.Settings.Colors.MatrixColorBets9,
        ];

        foreach (var action in strategy)
        {
            if (action.Type == ActionType.Fold)
            {
                colors.Add(User.UserConfig.Settings.Colors.MatrixColorFold);
            }

            if (action.Type == ActionType.Check)
            {
                colors.Add(User.UserConfig.Settings.Colors.MatrixColorCheckCall);
            }

            if (action.Type == ActionType.Call)
            {
                colors.Add(User.UserConfig.Settings.Colors.MatrixColorCheckCall);
            }

            if (action.Type >= ActionType.Bet)
            {
                if (action.IsAllin)
                {
                    colors.Add(User.UserConfig.Settings.Colors.MatrixColorAllin);
                }
                else
                {
                    colors.Add(betColors[index]);
                }

                index++;
            }
        }

        return colors;
    }
}
