/*
 * WinUI entry application that builds the MAUI app through MauiProgram.CreateMauiApp.
 */
namespace BrameFen.WinUI;

public partial class App : MauiWinUIApplication
{
    public App()
    {
        InitializeComponent();
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
