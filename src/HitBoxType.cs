/// <summary>
/// Body regions a hit box can stand for.
/// </summary>
public enum HitBoxType
{
    Head,
    Body,
    Leg,
    Hand
}
