/// <summary>
/// Game modes: deathmatch, team deathmatch and battle royale.
/// </summary>
public enum GameModes
{
    Deathmatch,
    TeamDeathmatch,
    BattleRoyale
}
