/// <summary>
/// The screens the UI can switch between; a finished save opens InfoScreen.
/// </summary>
public enum LayoutScreenType
{
    HomeScreen,
    PaintScreen,
    PreviewScreen,
    InfoScreen
}
