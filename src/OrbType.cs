/// <summary>
/// Two kinds of orb: health or shield.
/// </summary>
public enum OrbType
{
    Health,
    Shield
}
