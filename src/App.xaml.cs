/*
 * Opens each window around a new MainPage, starting at 1280 by 800 and not resizable below 600 by
 * 460.
 */
namespace BrameFen;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
    }
    protected override Window CreateWindow(IActivationState? activationState)
    {
        return new Window(new MainPage())
        {
            Title = "BrameFen",
            Width = 1280,
            Height = 800,
            MinimumWidth = 600,
            MinimumHeight = 460,
        };
    }
}
