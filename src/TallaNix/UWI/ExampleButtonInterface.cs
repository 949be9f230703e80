namespace TallaNix.UWI
{
    /// <summary>
    /// A world button that ExamplePlayerController presses when looked at within 2 units and clicked.
    /// </summary>
    public interface ExampleButtonInterface
    {
        void OnButtonPress();
    }
}
