using UnityEngine;

public static class Helpers
{
    public static string[] battleTeamNames = new string[]
    {
        "Shadow Reapers",
        "Thunder Titans",
        "Mystic Legends",
        "Inferno Squadron",
        "Frostbite Brigade",
        "Solar Sentinels",
        "Venom Vipers",
        "Azure Knights",
        "Ironclad Legion",
        "Avalanche Alliance",
        "Nova Vanguard",
        "Storm Strikers",
        "Phantom Phalanx",
        "Dragon Fury",
        "Avalanche Avengers",
        "Crimson Commandos",
        "Starfall Syndicate",
        "Eclipse Elite",
        "Celestial Crusaders",
        "Rift Raiders"
    };

    /// <summary>
    /// Ordinal text, for example 1st, 22nd, 101st, 113th.
    /// </summary>
    public static string numberToPosition(int val)
    {
        bool exception = false;

        string str = val.ToString();

        // A last two digits of 11 to 19 always take "th", so 112 gives 112th. Values of 10 or
        // below skip this check.
        if (val > 10)
        {
            int last2 = int.Parse(str.Substring(str.Length - 2));

            if (last2 > 10 && last2 < 20)
            {
                exception = true;
            }
        }

        if (exception)
        {
            return string.Format("{0}th", val);
        }

        // Otherwise the last digit alone picks the suffix.
        int i = int.Parse(str.Substring(str.Length - 1));

        if (i == 1)
        {
            return string.Format("{0}st", val);
        }

        if (i == 2)
        {
            return string.Format("{0}nd", val);
        }

        if (i == 3)
        {
            return string.Format("{0}rd", val);
        }

        return string.Format("{0}th", val);
    }

    /// <summary>
    /// Formats as mm:ss, so 125.7 gives "02:05". Minutes are not capped: 3700 gives "61:40".
    /// </summary>
    public static string secondsToTimerString(float timer)
    {
        int seconds = (Mathf.FloorToInt(timer % 60));
        string secondsS = seconds.ToString("00");
        string secondsM = Mathf.FloorToInt(timer / 60).ToString("00");

        return secondsM + ":" + secondsS;
    }

    /// <summary>
    /// Lowercase letters and digits, picked with UnityEngine.Random. A length of 0 returns an empty
    /// string.
    /// </summary>
    public static string GetRandomCode(int length)
    {
        string allCharacters = "qwertyuiopasdfghjklzxcvbnm1234567890";
        string toReturn = "";

        for (int i = 0; i < length; i++)
        {
            toReturn += allCharacters.ToCharArray()[Random.Range(0, allCharacters.Length)];
        }

        return toReturn;
    }

    /// <summary>
    /// Picked independently on each call, so names can repeat.
    /// </summary>
    public static string RandomTeamName
    {
        get { return battleTeamNames[Random.Range(0, battleTeamNames.Length)]; }
    }
}
