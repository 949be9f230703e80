/// <summary>
/// Two ways of disabling something: read-only, or not drawn.
/// </summary>
public enum DisablingType
{
    ReadOnly,
    DontDraw
}
