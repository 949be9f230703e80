/// <summary>
/// Slot indices 0 to 4, with NONE as -1 for no slot.
/// </summary>
public enum WeaponSlot
{
    NONE = -1,
    FIRST = 0,
    SECOND = 1,
    TERTIARY = 2,
    THROWABLE = 3,
    USABLES = 4
}
