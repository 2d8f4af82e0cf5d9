/*
 * Content page that each app window shows; it only loads its XAML markup.
 */
namespace BrameFen;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
    }
}
