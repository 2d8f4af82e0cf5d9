namespace BrameFen;

public partial class App : global::Microsoft.Maui.Controls.Application
{
    public App()
    {
        InitializeComponent();
    }
    protected override global::Microsoft.Maui.Controls.Window CreateWindow(global::Microsoft.Maui.IActivationState? activationState)
    {
        // Each window gets a new page and web view; the minimum size keeps the setup screens
        // usable.
        return new global::Microsoft.Maui.Controls.Window(new global::BrameFen.MainPage())
        {
            Title = "BrameFen",
            Width = 1280,
            Height = 800,
            MinimumWidth = 600,
            MinimumHeight = 460,
        };
    }
}
