namespace TallaNix.UWI
{
    /// <summary>
    /// How a marker's UI is drawn: a plain Image with the Icon sprite, or a copy of the prefab.
    /// </summary>
    public enum WAYPOINT_GRAPHICS_TYPE { Sprite, Prefab }
}
