/// <summary>
/// Choice of update timing: regular update, late update or fixed update.
/// </summary>
public enum UpdateFrameType
{
    Update,
    Late,
    Fixed
}
