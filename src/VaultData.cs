using UnityEngine;

/// <summary>
/// Serializable plain fields, so Unity serialization can read and write them.
/// </summary>
[System.Serializable]
public class VaultData
{
    public string id;
    public int coins;
    public int vc;
    public int prehp;
}
