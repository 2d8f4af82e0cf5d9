namespace BrameFen;

public partial class MainPage : global::Microsoft.Maui.Controls.ContentPage
{
    /// <summary>
    /// Hosts the web view whose root component selector must match an element in the host page.
    /// </summary>
    public MainPage()
    {
        InitializeComponent();
    }
}
