// Usage: dotnet run --project examples/ControlsHost -- [board] [table size]
// Without a display: xvfb-run -a dotnet run --project examples/ControlsHost -- Kh7h2c 6
using Avalonia;
using ControlsHost;

AppBuilder.Configure(() => new App(args.Length > 0 ? args[0] : "Kh7h2c", args.Length > 1 ? int.Parse(args[1]) : 6))
    .UsePlatformDetect()
    .StartWithClassicDesktopLifetime(args);
