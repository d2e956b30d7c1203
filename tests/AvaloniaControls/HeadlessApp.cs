using Avalonia;
using Avalonia.Headless;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(Tests.AvaloniaControls.HeadlessApp))]

namespace Tests.AvaloniaControls;

/// <summary>Runs the example host's App, which registers the library's styles and resources, without a screen.</summary>
public static class HeadlessApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<ControlsHost.App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}
