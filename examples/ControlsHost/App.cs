/*
 * Avalonia application for the controls demo. It keeps the board and table size from its
 * constructor until the framework finishes starting, then hands them to the single main window.
 * Initialize runs first and sets the dark Fluent theme, the library resources and every compiled
 * style, so the window's controls find them when created.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Belrirel.Ui.Core.AvaloniaControls;
using CompiledAvaloniaXaml;

namespace ControlsHost;

/// <summary>
/// The host's part: the theme, the library's resources and compiled styles, and one window.
/// </summary>
public class App(string board, int tableSize) : Application
{
    /// <summary>
    /// Uses the same board and table size that Program passes when run without arguments.
    /// </summary>
    public App() : this("Kh7h2c", 6)
    {
    }

    public override void Initialize()
    {
        Styles.Add(new FluentTheme());
        RequestedThemeVariant = ThemeVariant.Dark;
        Resources.MergedDictionaries.Add(new BelrirelResources());

        // The compiled styles resolve their resources through the application.
        var context = new XamlIlContext.Context<Application>(null, [], "avares://ControlsHost/App.cs") { RootObject = this };
        context.PushParent(this);
        // The card and spinner dictionaries are added before any style is built from the same
        // context.
        Resources.MergedDictionaries.Add(ButtonStyles.CreateCardResources(context));
        Resources.MergedDictionaries.Add(ButtonStyles.CreateSpinnerResources(context));
        Func<IServiceProvider, Styles>[] styles =
        [
            ButtonStyles.CreateStyles, ButtonStyles.BuildStyles, ButtonStyles.CreateAnimatedCircleStyles,
            ButtonStyles.CreateComboGroupMatrixStyles, ButtonStyles.CreateComboMatrixStyles, ButtonStyles.CreateDialogBoxStyles,
            ButtonStyles.CreateLibraryButtonStyles, ButtonStyles.CreateLoadingAnimationStyles, ButtonStyles.CreatePokerCardStyles,
            ButtonStyles.CreatePokerChipsWithTextStyles, ButtonStyles.CreateSelectableButtonsControlStyles,
            ButtonStyles.CreateSpinningCardStyles, ButtonStyles.CreateStrategyLegendStyles,
        ];
        // Styles are added in the array's order, which decides which one wins where two set the
        // same property.
        foreach (var create in styles)
        {
            Styles.Add(create(context));
        }
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Any other lifetime gets no main window.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = new MainWindow(board, tableSize);
        }

        base.OnFrameworkInitializationCompleted();
    }
}
