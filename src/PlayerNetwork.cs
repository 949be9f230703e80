/*
 * Keeps one player's state in step across a Photon room: health, shield, stats, party, the
 * selected item and the aiming rig. The owning client decides what happens and tells the others
 * through buffered or broadcast RPCs and the observed stream, while remote copies only mirror that
 * state and play effects. Damage always flows the same way: a shooter's OnHit sends RpcOnHit to
 * every client, each copy applies the same arithmetic, and only the victim's owner runs death,
 * loot drops, kill and assist credit, and respawn. Credit and respawn calls are routed back to the
 * owning client of the player they are for.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.Animations.Rigging;
using TallaNix.UWI;
using System.Linq;
using Cinemachine;
using UnityEngine.UI;
using Photon.Realtime;
using TMPro;

/// <summary>
/// Pairs a loot item's data with the in-hand object that is shown while that item is selected; the
/// list order defines the index that is synced over the network.
/// </summary>
[System.Serializable]
public class LootObjectEntry
{
    public LootItemScriptableObject data;
    public GameObject obj;
}

public class PlayerNetwork : MonoBehaviourPunCallbacks, IPunObservable
{
    const bool MATCH_PREP_NODMG = true;

    /// <summary>
    /// Only remote copies keep this marker; the owned copy destroys it in Start.
    /// </summary>
    public WaypointWorldMarker waypointMarker;
    public string username;
    public string partyname;
    public string partyId;
    public Rig weaponRig;
    public Rig aimRig;
    public Transform leftHandIKpoint;
    public Animator anim;
    public RuntimeAnimatorController defaultAnim;
    public Transform lookAtTarget;
    /// <summary>
    /// Indexed by selectedWeaponIndex, and that index is sent as a plain int, so the list must be
    /// ordered the same way on every client.
    /// </summary>
    public List<PlayerWeaponEntry> weapons;
    public List<LootObjectEntry> nades;
    public List<LootObjectEntry> usables;
    public int kills = 0;
    public int deaths = 0;
    public int assists = 0;
    /// <summary>
    /// Each selection index is -1 when nothing of that kind is held; at most one of the three is
    /// non-negative after SetActiveWeapon.
    /// </summary>
    public int selectedWeaponIndex = -1;
    public int selectedNadeIndex = -1;
    public int selectedUsableIndex = -1;

    /// <summary>
    /// Kept within 0..100 by AddHealth, AddShield and respawn, but RpcOnHit can drive health below
    /// zero, which is how death is detected.
    /// </summary>
    [Range(0, 100)]
    public float health = 100;
    [Range(0, 100)]
    public float shield = 100;
    private List<HitBox> hitboxes = new List<HitBox>();

    private PlayerFX playerFX;

    public AnimationCurve DistanceDamageCurve;
    public float BulletEffectiveRange;
    /// <summary>
    /// Set in Start by the owned copy, so on every client it points at that client's own player.
    /// </summary>
    public static PlayerNetwork localPlayer;
    /// <summary>
    /// Seconds after the last hit taken and the last shot landed during which the battle sound
    /// state stays on.
    /// </summary>
    private const float BATTLE_SOUNDS_PERIOD = 20;

    /// <summary>
    /// Shared by every AutoSwitchTeams run and never reset, so party auto-assignment happens at
    /// most four times over this object's lifetime.
    /// </summary>
    private int autoTeamSwitchCount = 0;

    /// <summary>
    /// Last selection indices applied on a remote copy, compared in OnPhotonSerializeView so
    /// objects are toggled only when a selection changes.
    /// </summary>
    private float prevActiveWeapon;
    private float prevActiveNade;
    private float prevActiveUsable;


    public LootItemScriptableObject CurrentWeaponData;

    private PlayerController playerController;
    /// <summary>
    /// Set in Start only for the owned copy in team deathmatch; RpcOnHit reads it to drop hits from
    /// the same party.
    /// </summary>
    public bool ignoreFriendlyFire = false;
    /// <summary>
    /// Damage taken since the last death, keyed by the attacker's view ID; at death, attackers
    /// other than the killer who dealt more than 50 earn an assist.
    /// </summary>
    public Dictionary<int, float> damageBook = new Dictionary<int, float>();
    /// <summary>
    /// Counts kills since this player's own death; reset only in RpcOnHit when this player dies.
    /// </summary>
    int killStreak = 0;

    /// <summary>
    /// Start at -100 so the 20-second battle window is already expired at startup.
    /// </summary>
    float lastGotHitTime = -100;
    float lastShotTime = -100;

    /// <summary>
    /// Any join or leave re-runs party balancing, but only while the four-run budget of
    /// autoTeamSwitchCount lasts.
    /// </summary>
    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
        AutoAssignParty();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        AutoAssignParty();
    }

    /// <summary>
    /// Hitboxes of the owned player go to Unity's Ignore Raycast layer so that player's own
    /// raycasts pass through their own body.
    /// </summary>
    public void RegisterHitbox(HitBox hitBox)
    {
        if (hitboxes == null)
            hitboxes = new List<HitBox>();

        hitboxes.Add(hitBox);
        if (photonView.IsMine)
            hitBox.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    private void Awake()
    {

        playerController = GetComponent<PlayerController>();
        playerFX = GetComponent<PlayerFX>();
    }


    private void Start()
    {
        // The name is sent AllBuffered so players who join later still receive it.
        if (photonView.IsMine)
        {
            photonView.RPC("RpcSyncName", RpcTarget.AllBuffered, string.IsNullOrEmpty(UserDataManager.instance.DisplayName) ? "Dev0" : UserDataManager.instance.DisplayName);

            UIManager.SetHealth(health, shield);
            UIManager.SetUsername(username);
            localPlayer = this;
            prevLevel = UserDataManager.instance.Level;

            // Tournament matches start stats at zero; otherwise the saved profile totals carry
            // over.
            if (!GameManager.tournamentMode)
            {
                kills = UserDataManager.instance.Kills;
                deaths = UserDataManager.instance.Deaths;
                assists = UserDataManager.instance.Assists;
            }

            if (UserDataManager.instance.Username != "test")
                UserDataManager.instance.SendJoinNotificationTelegram();

            if (GameManager.desiredGameMode == GameModes.TeamDeathmatch.ToString())
                ignoreFriendlyFire = true;

            Destroy(waypointMarker.gameObject);
        }
        else
        {

            // Remote copies set up their marker after a delay, since it reads username and
            // localPlayer.partyId, which arrive asynchronously.
            StartCoroutine(Coroutine_UpdateWaypointMarker());

        }
        // Turned off on every copy, owned and remote.
        GetComponent<CharacterController>().detectCollisions = false;
    }

    /// <summary>
    /// Teammates in team deathmatch get a green marker visible up to 600 units; everyone else gets
    /// a red marker limited to 20.
    /// </summary>
    IEnumerator Coroutine_UpdateWaypointMarker()
    {
        yield return new WaitForSeconds(1);

        if (!photonView.IsMine)
        {
            waypointMarker.WaypointProperties.Title = username;


            if (partyId == localPlayer.partyId && GameManager.desiredGameMode == GameModes.TeamDeathmatch.ToString())
            {
                waypointMarker.WaypointProperties.MaxDistance = 600;
                waypointMarker.WaypointProperties.onScreenImageColor = Color.green;
            }
            else
            {
                waypointMarker.WaypointProperties.MaxDistance = 20;
                waypointMarker.WaypointProperties.onScreenImageColor = Color.red;
            }
        }
    }

    IEnumerator Coroutine_TestXP()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(1, 2f));
            GainXP("Test", 10);
        }
    }
    /// <summary>
    /// Sends to all clients, including the sender; each receiver decides in RpcSendChat whether to
    /// show it.
    /// </summary>
    public void SendChat(string text, bool isPublic)
    {
        photonView.RPC("RpcSendChat", RpcTarget.All, text, username, partyname, isPublic);
    }
    /// <summary>
    /// Runs on every client and filters against that client's own player. In deathmatch a private
    /// message is kept only by its sender, while elsewhere it reaches the same party. Colour is red
    /// by default, blue for one's own party and green for one's own messages. [Global] appears only
    /// on one's own public messages, and a party tag only for other parties outside deathmatch.
    /// </summary>
    [PunRPC]
    private void RpcSendChat(string text, string _username, string party, bool isPublic)
    {
        Debug.Log($"{_username} said {text} and was it public? {isPublic}");
        bool teamMatch = false;

        string myUsername = localPlayer.username;
        string myParty = localPlayer.partyname;

        bool isDeathmatch = (GameManager.desiredGameMode == GameModes.Deathmatch.ToString());
        if (isDeathmatch)
        {

            teamMatch = (myUsername == _username);
            Debug.Log($"teamMatch:{teamMatch}, ");
        }
        else
            teamMatch = (party == myParty);

        if (!isPublic && !teamMatch)
        {
            Debug.Log("I dont need this message");
            return;
        }
        string color = "red";

        if (myParty == party) color = "blue";
        if (myUsername == _username) color = "green";
        string isGlobal = (myUsername == _username) && isPublic ? "[Global]" : "";

        string isParty = (party != myParty) ? $"[{EscapeRichText(party)}]" : "";

        if (isDeathmatch)
            isParty = "";

        ChatManager.instance.AddNewMessage($"{isGlobal}{isParty} <color={color}>{EscapeRichText(_username)}</color>: {EscapeRichText(text)}");
    }

    /// <summary>
    /// Wraps every "&lt;" in a noparse tag so TextMeshPro shows it as text instead of starting a
    /// rich-text tag; null or empty input is returned as is.
    /// </summary>
    private static string EscapeRichText(string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;
        return value.Replace("<", "<noparse><</noparse>");
    }


    /// <summary>
    /// Balancing runs in a coroutine with random delays rather than at once, and only this method
    /// is public.
    /// </summary>
    public void AutoAssignParty()
    {
        StartCoroutine(AutoSwitchTeams());
    }
    /// <summary>
    /// Counts every named party among all player objects, removes used names from the free
    /// battle-team names and finds the party of whoever shares GameManager.partyId. A party holds
    /// at most 4. Without a match, the first party under 4 is taken when more than one exists;
    /// otherwise a random free name is used. Example: parties {A:4, B:2} and no match gives B.
    /// </summary>
    void autoAssignParty()
    {
        partyId = GameManager.partyId;
        List<string> leftOverNames = Helpers.battleTeamNames.ToList();

        Dictionary<string, int> parties = new Dictionary<string, int>();
        PlayerNetwork[] players = FindObjectsOfType<PlayerNetwork>();
        string mypartyname = "";
        foreach (var item in players)
        {
            if (item.partyname != "")
            {
                if (parties.ContainsKey(item.partyname))
                    parties[item.partyname]++;
                else
                    parties.Add(item.partyname, 1);

                if (leftOverNames.Contains(item.partyname))
                    leftOverNames.Remove(item.partyname);


                if (partyId == item.partyId)
                {
                    mypartyname = item.partyname;
                }
            }
        }
        Debug.Log($"Found {parties.Count} Parties");
        // No player shares this party ID, so there is no party to rejoin.
        if (mypartyname == "")
        {
            if (parties.Count > 1)
            {
                foreach (var item in parties)
                {

                    if (item.Value < 4)
                    {
                        partyname = item.Key;
                        break;
                    }
                }
            }
            else
                partyname = leftOverNames[Random.Range(0, leftOverNames.Count)];
        }
        else
        {
            // This party's name matched, but when it already has 4 members the first party below 4
            // is taken instead.
            if (parties[mypartyname] < 4)
                partyname = mypartyname;
            else
            {
                foreach (var item in parties)
                {

                    if (item.Value < 4)
                    {
                        partyname = item.Key;
                        break;
                    }
                }
            }
        }

        // Fallback when every party counted is full.
        if (partyname == "")
            partyname = leftOverNames[Random.Range(0, leftOverNames.Count)];
    }

    /// <summary>
    /// Each pass waits 0.5 to 1 second, so players joining at the same moment are likely to see
    /// each other's results before choosing.
    /// </summary>
    IEnumerator AutoSwitchTeams()
    {

        while (autoTeamSwitchCount < 4)
        {
            autoTeamSwitchCount++;
            yield return new WaitForSeconds(Random.Range(.5f, 1));

            autoAssignParty();
        }
    }

    /// <summary>
    /// Players with an empty party name are left out of the counts.
    /// </summary>
    public Dictionary<string, int> GetPartySizes()
    {
        Dictionary<string, int> parties = new Dictionary<string, int>();
        foreach (var item in FindObjectsOfType<PlayerNetwork>())
        {
            if (item.partyname != "")
            {
                if (parties.ContainsKey(item.partyname))
                    parties[item.partyname]++;
                else
                    parties.Add(item.partyname, 1);
            }
        }
        return parties;
    }

    /// <summary>
    /// A boost is applied only when its stat is below 100; when the stat is full the method returns
    /// before InventoryManager.UseUsable, so the item is not used up. Health takes priority when an
    /// item has both boosts.
    /// </summary>
    public void UseUsable()
    {
        LootItemScriptableObject data = InventoryManager.instance.EquippedUsable;

        if (data != null)
        {
            if (data.healthBoost > 0)
            {
                if (health >= 100)
                    return;

                AddHealth(data.healthBoost);
                playerFX.ShowHealthBoostFX();
                photonView.RPC("RpcUseUsableFX", RpcTarget.All, true);
            }
            else if (data.shieldBoost > 0)
            {
                if (shield >= 100)
                    return;
                AddShield(data.shieldBoost);
                playerFX.ShowShieldBoostFX();
                photonView.RPC("RpcUseUsableFX", RpcTarget.All, false);
            }
        }
        InventoryManager.instance.UseUsable();
    }
    /// <summary>
    /// The owner already played the effect in UseUsable, so only remote copies play it here.
    /// </summary>
    [PunRPC]
    private void RpcUseUsableFX(bool isHealth)
    {

        if (photonView.IsMine)
            return;

        if (isHealth)
            playerFX.ShowHealthBoostFX();
        else
            playerFX.ShowShieldBoostFX();
    }
    /// <summary>
    /// Finds the item by reference in the list for its kind and stores its index there, leaving the
    /// other two at -1. Null, or an item that no list holds, leaves all three at -1. Only weapons
    /// change the firing effects and damage curve.
    /// </summary>
    public void SetActiveWeapon(LootItemScriptableObject data)
    {
        int weaponI = -1;
        int nadeI = -1;
        int usableI = -1;
        if (data == null)
        {
            selectedNadeIndex = nadeI;
            selectedWeaponIndex = weaponI;
            selectedUsableIndex = usableI;
            return;
        }
        if (data.isThrowable)
        {
            weaponI = -1;
            usableI = -1;

            for (int i = 0; i < nades.Count; i++)
            {
                if (nades[i].data == data)
                {
                    nadeI = i;
                    break;
                }
            }

        }
        else if (data.isUsable)
        {
            weaponI = -1;
            nadeI = -1;

            for (int i = 0; i < usables.Count; i++)
            {
                if (usables[i].data == data)
                {
                    usableI = i;
                    break;
                }
            }
        }
        else
        {
            nadeI = -1;
            usableI = -1;
            for (int i = 0; i < weapons.Count; i++)
            {
                if (weapons[i].data == data)
                {
                    weaponI = i;
                    UpdatePlayerFX(weapons[i]);
                    break;
                }
            }
        }

        selectedNadeIndex = nadeI;
        selectedWeaponIndex = weaponI;
        selectedUsableIndex = usableI;
    }
    [PunRPC]
    void RpcSyncName(string name)
    {
        username = name;
    }
    [PunRPC]
    void RpcSyncPartyName(string name, string id)
    {
        partyname = name;
        partyId = id;
    }

    /// <summary>
    /// Values must be read in exactly the order they are written; adding a field means adding it at
    /// the same place on both sides.
    /// </summary>
    void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(lookAtTarget.position);
            stream.SendNext(weaponRig.weight);
            stream.SendNext(aimRig.weight);
            stream.SendNext(leftHandIKpoint.localPosition);
            stream.SendNext(leftHandIKpoint.rotation);
            stream.SendNext(selectedWeaponIndex);
            stream.SendNext(selectedNadeIndex);
            stream.SendNext(selectedUsableIndex);
            stream.SendNext(health);
            stream.SendNext(shield);
            stream.SendNext(kills);
            stream.SendNext(deaths);
            stream.SendNext(assists);
            stream.SendNext(partyId);
            stream.SendNext(partyname);
        }
        else
        {
            // Moves halfway toward the received point on each update, which smooths the remote aim
            // target between packets.
            lookAtTarget.position = Vector3.Lerp(lookAtTarget.position, (Vector3)stream.ReceiveNext(), .5f);
            weaponRig.weight = (float)stream.ReceiveNext();
            aimRig.weight = (float)stream.ReceiveNext();
            leftHandIKpoint.localPosition = (Vector3)stream.ReceiveNext();
            leftHandIKpoint.rotation = (Quaternion)stream.ReceiveNext();
            selectedWeaponIndex = (int)stream.ReceiveNext();
            selectedNadeIndex = (int)stream.ReceiveNext();
            selectedUsableIndex = (int)stream.ReceiveNext();

            health = (float)stream.ReceiveNext();
            shield = (float)stream.ReceiveNext();
            kills = (int)stream.ReceiveNext();
            deaths = (int)stream.ReceiveNext();
            assists = (int)stream.ReceiveNext();
            partyId = (string)stream.ReceiveNext();
            partyname = (string)stream.ReceiveNext();

            // Showing and hiding the held objects only when an index changes avoids toggling
            // GameObjects on every packet.
            if (prevActiveWeapon != selectedWeaponIndex || prevActiveNade != selectedNadeIndex || prevActiveUsable != selectedUsableIndex)
                UpdateActiveWeapon();

            prevActiveWeapon = selectedWeaponIndex;
            prevActiveNade = selectedNadeIndex;
            prevActiveUsable = selectedUsableIndex;
        }
    }

    /// <summary>
    /// Shows only the entries whose index matches the current selection, so -1 hides everything in
    /// that list.
    /// </summary>
    void UpdateActiveWeapon()
    {
        for (int i = 0; i < weapons.Count; i++)
        {
            weapons[i].obj.SetActive(i == selectedWeaponIndex);

            if (selectedWeaponIndex == i)
            {
                UpdatePlayerFX(weapons[i]);

            }
        }

        for (int i = 0; i < nades.Count; i++)
        {
            nades[i].obj.SetActive(i == selectedNadeIndex);
        }
        for (int i = 0; i < usables.Count; i++)
        {
            usables[i].obj.SetActive(i == selectedUsableIndex);
        }
    }

    /// <summary>
    /// Copies the weapon's sounds, muzzle flash and damage curve, so distance falloff in
    /// GetDamageMultiplier follows the held weapon.
    /// </summary>
    void UpdatePlayerFX(PlayerWeaponEntry data)
    {
        playerFX.MuzzleFlash = data.muzzleFlash;

        playerFX.FireSFXs = data.FireSFX;
        playerFX.reloadSFXs = data.ReloadSFX;
        playerFX.emptyFireSFXs = data.data.emptyMagSfx;
        playerFX.ShellDropSFXs = data.data.shellDropSfx;

        DistanceDamageCurve = data.data.DamageDistCurve;

        // Only remote copies switch the animator controller, falling back to defaultAnim when the
        // weapon has no override.
        if (!photonView.IsMine)
        {

            if (data.data.overrideController == null)
            {
                anim.runtimeAnimatorController = defaultAnim;
            }
            else
            {
                anim.runtimeAnimatorController = data.data.overrideController;
            }
        }
    }

    /// <summary>
    /// Returns false when the stat is already full so the caller can leave the orb in place. Each
    /// orb adds 50, capped at 100: health 80 becomes 100. Unknown orb types are reported as picked
    /// up without any effect.
    /// </summary>
    public bool OnOrbPickup(OrbType orbType)
    {
        switch (orbType)
        {
            case OrbType.Health:
                if (health >= 100)
                {
                    Debug.Log(health);
                    return false;
                }
                AddHealth(50);
                break;
            case OrbType.Shield:

                if (shield >= 100)
                {
                    Debug.Log(shield);
                    return false;
                }
                AddShield(50);
                break;

            default:
                break;
        }
        return true;
    }

    public void OnNadeThrow()
    {
        photonView.RPC("RpcOnNadeThrow", RpcTarget.All);
    }
    [PunRPC]
    private void RpcOnNadeThrow()
    {
        if (!photonView.IsMine)
            anim.SetTrigger("Throw");
    }

    /// <summary>
    /// The owner fires the trigger locally and RpcSetTrigger skips the owner, so the trigger is not
    /// applied twice.
    /// </summary>
    public void SetAnimTrigger(string paraName)
    {
        if (photonView.IsMine)
            anim.SetTrigger(paraName);
        photonView.RPC("RpcSetTrigger", RpcTarget.All, paraName);
    }
    [PunRPC]
    private void RpcSetTrigger(string para)
    {
        if (photonView.IsMine)
            return;
        anim.SetTrigger(para);
    }

    /// <summary>
    /// Called on the victim's object. The hitbox type's name is sent so the victim's owner can
    /// credit a headshot when it is "Head". Example: a hitbox damage of 40 with a multiplier of 0.5
    /// sends 20.
    /// </summary>
    public void OnHit(int id, HitBoxType type, Vector3 point, float dist)
    {
        float damage = PlayerControllerHelper.GetDamageForHitboxType(type);
        damage *= GetDamageMultiplier(dist);
        photonView.RPC("RpcOnHit", RpcTarget.All, id, damage, point, type.ToString());
    }

    public void OnHit(int id, float damage, Vector3 point, float dist)
    {
        photonView.RPC("RpcOnHit", RpcTarget.All, id, damage * GetDamageMultiplier(dist), point, "Body");
    }

    /// <summary>
    /// Maps distance onto 0..1 of BulletEffectiveRange and reads localPlayer's curve, which is the
    /// curve of the held weapon. Example: range 50 at distance 25 evaluates the curve at 0.5; any
    /// distance past 50 uses 1. Before GameManager is initialised it returns 0, so hits do no
    /// damage.
    /// </summary>
    public float GetDamageMultiplier(float dist)
    {
        if (!GameManager.isInit)
            return 0;

        Debug.Log(dist);
        return localPlayer.DistanceDamageCurve.Evaluate(Mathf.Clamp01(dist / BulletEffectiveRange));
    }

    /// <summary>
    /// Runs on every client, so every copy computes the same new health and shield from its synced
    /// values. While any shield is left it absorbs the hit on its own, clamped at 0: shield 20 and
    /// damage 35 leave shield 0 with health unchanged. Damage from the same party is dropped when
    /// ignoreFriendlyFire is set.
    /// </summary>
    [PunRPC]
    void RpcOnHit(int id, float damage, Vector3 point, string bodyPart = "Body")
    {
        Debug.Log($"{username} ({photonView.ViewID}) Got hit by user ID {id})");
        float newShield = shield;
        float newHealth = health;
        string killer = "";

        foreach (var item in FindObjectsOfType<PlayerNetwork>())
        {
            if (item.photonView.ViewID == id)
            {
                killer = item.username;
                if (partyname == item.partyname && ignoreFriendlyFire)

                    return;
            }
        }
        if (shield > 0)
        {
            newShield = Mathf.Clamp(shield - damage, 0, 100);
        }
        else
        {
            newHealth -= damage;
        }
        // Only the victim's owner runs feedback, bookkeeping and death handling.
        if (photonView.IsMine)
        {
            if (damageBook.ContainsKey(id))
            {
                damageBook[id] += damage;
            }
            else
            {
                damageBook.Add(id, damage);
            }


            // Self-inflicted damage, such as one's own grenade, does not start the battle sound
            // window.
            if (id != photonView.ViewID)
            {
                lastGotHitTime = Time.time;
            }
            Debug.Log($"A guy shot me at {lastGotHitTime}");

            CustomEffects.instance.DamageEffects(damage);
            playerFX.PlayGotHitSfx();
            playerController.OnHit(damage);
            // Each hit adds damage/100 to the overlay's alpha, so 25 damage raises it by 0.25.
            UIManager.instance.OnScreenDamageFx.color = new Color(1, 1, 1, UIManager.instance.OnScreenDamageFx.color.a + (damage / 100));
            GameObject killerObj = PhotonView.Find(id).gameObject;

            // Comparing against the old health makes this run once, on the hit that crosses zero.
            if (newHealth <= 0 && health > 0)
            {
                killStreak = 0;
                if (GameManager.desiredGameMode != GameModes.Deathmatch.ToString())
                {
                    float currentAngle = 0;


                    foreach (var item in InventoryManager.instance.Stock)
                    {
                        // A used-up stock entry stays at 0 and drops nothing.
                        if (item.Value <= 0)
                            continue;
                        // Pickups are placed on a unit circle around the body in steps of 36
                        // degrees, starting at 36.
                        currentAngle += Mathf.Deg2Rad * 360 / 10;
                        float paraSin = Mathf.Sin(currentAngle);
                        float paraCos = Mathf.Cos(currentAngle);
                        GameManager.instance.SpawnPickup(item.Key.spawnableName, this.transform.position + new Vector3(paraSin, 0, paraCos), item.Value);
                    }

                    if (InventoryManager.instance.FirstWeapon != null)
                    {
                        currentAngle += Mathf.Deg2Rad * 360 / 10;

                        float paraSin = Mathf.Sin(currentAngle);
                        float paraCos = Mathf.Cos(currentAngle);

                        GameManager.instance.SpawnPickup(InventoryManager.instance.FirstWeapon.spawnableName, this.transform.position + new Vector3(paraSin, 0, paraCos));
                    }
                    if (InventoryManager.instance.SecondWeapon != null)
                    {
                        currentAngle += Mathf.Deg2Rad * 360 / 10;

                        float paraSin = Mathf.Sin(currentAngle);
                        float paraCos = Mathf.Cos(currentAngle);
                        GameManager.instance.SpawnPickup(InventoryManager.instance.SecondWeapon.spawnableName, this.transform.position + new Vector3(paraSin, 0, paraCos));
                    }
                    if (InventoryManager.instance.PrimaryWeapon != null)
                    {
                        currentAngle += Mathf.Deg2Rad * 360 / 10;

                        float paraSin = Mathf.Sin(currentAngle);
                        float paraCos = Mathf.Cos(currentAngle);
                        GameManager.instance.SpawnPickup(InventoryManager.instance.PrimaryWeapon.spawnableName, this.transform.position + new Vector3(paraSin, 0, paraCos));
                    }
                }

                // The weapons are added to the stock dictionary that was read above.
                Dictionary<LootItemScriptableObject, int> lootDrop = InventoryManager.instance.Stock;
                if (InventoryManager.instance.FirstWeapon != null)
                    lootDrop.Add(InventoryManager.instance.FirstWeapon, 1);
                if (InventoryManager.instance.SecondWeapon != null)
                    lootDrop.Add(InventoryManager.instance.SecondWeapon, 1);
                if (InventoryManager.instance.PrimaryWeapon != null)
                    lootDrop.Add(InventoryManager.instance.PrimaryWeapon, 1);

                // Outside deathmatch the pickups above already dropped all of it.
                if (GameManager.desiredGameMode == GameModes.Deathmatch.ToString())
                    for (int i = 0; i < lootDrop.Count; i++)
                    {
                        // Spreads the drops evenly on a 1.5-unit circle, 0.5 units up: with four
                        // entries at 0, 90, 180 and 270 degrees.
                        float angle = Mathf.Lerp(0, 360, i / (float)lootDrop.Count);
                        float paraSin = Mathf.Sin(Mathf.Deg2Rad * angle);
                        float paraCos = Mathf.Cos(Mathf.Deg2Rad * angle);
                        float radius = 1.5f;

                        Vector3 position = this.transform.position + new Vector3(paraSin * radius, 0.5f, paraCos * radius);
                        var pair = lootDrop.ElementAt(i);
                        if (pair.Value <= 0)
                            continue;
                        Debug.Log($"spitting out {pair.Value} of {pair.Key.displayName}");
                        GameManager.instance.SpawnCustomLoot(pair.Key.spawnableName, position, pair.Value);
                    }

                InventoryManager.ResetStocks();
                CameraFollow.Pause();
                // Kill credit is routed to the killer's owner through GainedKill.
                killerObj.GetComponent<PlayerNetwork>().GainedKill(bodyPart == "Head");


                foreach (var item in damageBook)
                {
                    if (item.Key != id)
                    {
                        if (item.Value > 50)
                        {
                            // Only attackers other than the killer with more than 50 total damage
                            // since this player's last spawn get an assist.
                            PhotonView.Find(item.Key).gameObject.GetComponent<PlayerNetwork>().GainedAssist();
                        }
                    }
                }
                damageBook = new Dictionary<int, float>();

                playerController.OnDeath();
                UIManager.OnDeath();
                deaths++;
                // Automatic respawn happens only in deathmatch.
                if (GameManager.desiredGameMode == GameModes.Deathmatch.ToString())
                    StartCoroutine(CoroutineRespawner());
                UserDataManager.instance?.AddDeath();
                playerController.SetActiveWeapon(-1);
            }

            UIManager.SetHealth(newHealth, newShield);
            // The angle between the camera's forward and the attacker, around the vertical axis,
            // drives the on-screen damage direction indicator.
            Vector3 diff = (killerObj.transform.position - (Camera.main.transform.position))
                .normalized;

            UIManager.SetDamageDirection(Vector3.SignedAngle(Camera.main.transform.forward, diff, Vector3.up));
        }

        // Every client plays the death animation and dissolve; the kill log is added only on the
        // hit that crosses zero.
        if (newHealth <= 0)
        {
            anim.SetBool("dead", true);
            Debug.Log($"DEAD");
            playerFX.Dissolve();

            if (health > 0)
                KillLogManager.instance.AddKillLog(killer, username);

        }
        // Assigned last because the checks above compare the new values with the previous ones.
        health = newHealth;
        shield = newShield;

        // On the shooter's own client, when the victim survives, the shot is recorded for battle
        // sounds and the damage number is shown.
        if (GameManager.localPlayer.photonView.ViewID == id && health > 0)
        {
            PhotonView.Find(id).gameObject.GetComponent<PlayerNetwork>().OnShotSuccess();
            playerFX.ShowDamageNumber(transform.position + new Vector3(0, 2), damage);
        }
    }
    public void OnShotSuccess()
    {
        Debug.Log($"I shot a guy at {Time.time}");
        lastShotTime = Time.time;
    }
    public void AddHealth(float amount)
    {
        health = Mathf.Min(health + amount, 100);
        UIManager.SetHealth(health, shield);
    }
    public void AddShield(float amount)
    {
        shield = Mathf.Min(shield + amount, 100);
        UIManager.SetHealth(health, shield);
    }
    /// <summary>
    /// Waits four one-second steps, then respawns and clears the dissolve effect on every client.
    /// </summary>
    IEnumerator CoroutineRespawner()
    {

        for (int seconds = 0; seconds < 4; seconds++)
        {
            yield return new WaitForSeconds(1);
        }
        Respawn();
        photonView.RPC("RpcResetDissolve", RpcTarget.All);

    }
    [PunRPC]
    private void RpcResetDissolve()
    {
        playerFX.ResetDissolve();
    }

    /// <summary>
    /// The owner respawns directly; from other clients the request goes out as an RPC to all.
    /// </summary>
    public void Respawn()
    {
        if (photonView.IsMine)
        {
            respawn();
        }
        else
        {
            photonView.RPC("RpcRespawn", RpcTarget.All);
        }
    }
    [PunRPC]
    void RpcRespawn()
    {
        respawn();
    }

    /// <summary>
    /// The CharacterController is turned off around the teleport because an enabled controller
    /// would override the direct position write. Health and shield return to 100, and deathmatch
    /// modes restore the default inventory.
    /// </summary>
    void respawn()
    {
        Debug.Log("Respawning");
        playerController.controller.enabled = false;
        var spawnpoint = GameManager.instance.getFreeSpawnPoint();
        transform.position = spawnpoint.position;
        playerController.controller.enabled = true;
        Debug.Log(spawnpoint);
        playerFX.PlayRespawnSFX();
        anim.SetBool("dead", false);

        health = 100;
        shield = 100;

        UIManager.SetHealth(health, shield);
        CameraFollow.Resume();
        playerController.isActive = true;
        transform.position = spawnpoint.position;
        UIManager.OnRespawn();

        if (GameManager.desiredGameMode == GameModes.Deathmatch.ToString() || GameManager.desiredGameMode == GameModes.TeamDeathmatch.ToString())
        {
            InventoryManager.instance.GiveDefaultLoots(GameManager.instance.DeathmatchDefaultInventory);
        }

        UIManager.UpdateInventory(InventoryManager.instance);
    }

    /// <summary>
    /// Routes kill credit to the owning client, because only there do profile stats and XP change.
    /// </summary>
    public void GainedKill(bool isHeadshot)
    {
        if (photonView.IsMine)
        {
            gainedKill(isHeadshot);
        }
        else
        {
            photonView.RPC("RpcGainKill", RpcTarget.All, isHeadshot);
        }
    }
    public void GainedAssist()
    {
        if (photonView.IsMine)
        {
            gainedAssist();
        }
        else
        {
            photonView.RPC("RpcGainAssist", RpcTarget.All);
        }
    }

    /// <summary>
    /// Sent to everyone, but only the owning copy acts on it.
    /// </summary>
    [PunRPC]
    void RpcGainKill(bool isHeadshot)
    {
        if (photonView.IsMine)
        {
            gainedKill(isHeadshot);
        }

    }
    [PunRPC]
    void RpcGainAssist()
    {
        if (photonView.IsMine)
        {
            gainedAssist();
        }

    }

    /// <summary>
    /// A headshot gives 50 XP and a normal kill 10. Announcements go by priority: double kill,
    /// triple kill, headshot, spree above 3, level-up, then plain XP. The level is read before XP
    /// is added so a level-up can be detected. Streaks above 1 add 5 XP per kill in the streak, so
    /// a third kill adds 15.
    /// </summary>
    void gainedKill(bool isHeadshot)
    {
        Debug.Log("Got a new kill");
        killStreak++;
        UserDataManager.instance.AddKill();
        int level = UserDataManager.instance.Level;
        if (isHeadshot)
        {
            GainXP("Headshot", 50);

        }
        else
        {
            GainXP("Kill", 10);
        }
        if (killStreak == 2)
        {
            playerFX.PlayDoubleKillVoice();
            UIManager.instance.ShowDoubleKill();
        }
        else if (killStreak == 3)
        {
            playerFX.PlayTripleKillVoice();
            UIManager.instance.ShowTripleKill();
        }
        else if (isHeadshot)
        {
            playerFX.PlayHeadshotVoice();
            UIManager.instance.ShowHeadshot();
        }

        else if (killStreak > 3)
        {
            UIManager.instance.ShowKillingSpree();
        }
        else if (level < UserDataManager.instance.Level)
        {
            UIManager.instance.ShowLevelup();
        }
        else
        {
            UIManager.instance.ShowXp();
        }

        if (killStreak > 1)
        {
            GainXP($"Killstreak x{killStreak}", 5 * killStreak);
        }
        kills++;
    }


    int prevLevel;
    /// <summary>
    /// The level is computed from the XP after the gain, before the gain is stored, so every client
    /// can be told whether to play the level-up or the plain XP effect.
    /// </summary>
    public void GainXP(string reason, int amount)
    {
        int level = UserDataManager.instance.GetLevelByXp(UserDataManager.instance.XP + amount);
        photonView.RPC("RpcXPVFX", RpcTarget.All, level > UserDataManager.instance.Level);
        XPopupManager.XpGain(reason, amount);
        UserDataManager.instance?.AddXP(amount);
    }

    [PunRPC]
    void RpcXPVFX(bool isLevel)
    {
        if (isLevel)
            playerFX.PlayLevelupVFX();
        else
            playerFX.PlayXPupVFX();
    }

    /// <summary>
    /// Each assist gives 5 XP.
    /// </summary>
    void gainedAssist()
    {
        Debug.Log("Got a new assist");

        UserDataManager.instance.AddAssist();
        GainXP("Assist", 5);

        assists++;
    }

    public void StartBomb(int pid, GameObject nade, LootItemScriptableObject data)
    {
        StartCoroutine(TickBomb(pid, nade, data));
    }

    /// <summary>
    /// Runs on the thrower's client. After the timer it broadcasts the blast effect and asks every
    /// player object to check grenade damage, then destroys the networked grenade.
    /// </summary>
    private IEnumerator TickBomb(int pid, GameObject nade, LootItemScriptableObject data)
    {
        yield return new WaitForSeconds(data.throwableTimer);

        photonView.RPC("RpcBlastEffect", RpcTarget.All, this.photonView.ViewID, nade.transform.position, data.spawnableName);

        foreach (var item in FindObjectsOfType<PlayerNetwork>())
        {
            item.photonView.RPC("RpcHandleNadeDamage", RpcTarget.All,
            nade.transform.position, this.photonView.ViewID, data.throwableDamage, data.throwableDamageRange);
        }
        PhotonNetwork.Destroy(nade);
    }

    /// <summary>
    /// Every client spawns one randomly chosen blast effect from the loot's list; the distance here
    /// is only logged.
    /// </summary>
    [PunRPC]
    void RpcBlastEffect(int thrower, Vector3 blastPosition, string lootSpawnableName)
    {
        LootItemScriptableObject data = GameManager.GetLootByName(lootSpawnableName);
        ObjectsPool.instance.Spawn(data.throwableBlastEffects[Random.Range(0, data.throwableBlastEffects.Length)],
        blastPosition, Quaternion.identity, 0, true);

        float distance = Vector3.Distance(transform.position, blastPosition);
        Debug.Log($"{username}({photonView.ViewID}) was {distance} away from grenade thrown by {thrower}");


    }

    /// <summary>
    /// Only the owner of the player within range takes damage, which falls off linearly: range 5,
    /// distance 2 and damage 10 give 30, then 0.3 of camera shake. The distance passed as 0
    /// evaluates the damage curve at its start.
    /// </summary>
    [PunRPC]
    void RpcHandleNadeDamage(Vector3 blastPosition, int thrower, float damage, float range)
    {
        float distance = Vector3.Distance(transform.position, blastPosition);
        Debug.Log($"{username}({photonView.ViewID}) was {distance} away from grenade thrown by {thrower}");
        if (photonView.IsMine)
        {
            if (distance < range)
            {
                float totalDamage = ((range - distance) * damage);

                OnHit(thrower, totalDamage, transform.position, 0);
                CameraFollow.Shake(totalDamage * .01f);

            }
            else
            {
                Debug.Log($"Bomb was {distance} far away");
            }

        }
    }
    /// <summary>
    /// Routes the near-miss sound to the owning client in the same way as GainedKill.
    /// </summary>
    public void Whoosh(bool closeCall)
    {
        if (photonView.IsMine)
            whoosh(closeCall);
        else
            photonView.RPC("RpcWhoosh", RpcTarget.All, closeCall);
    }

    [PunRPC]
    void RpcWhoosh(bool closeCall)
    {
        if (photonView.IsMine)
            whoosh(closeCall);
    }


    float whooshTimer;
    /// <summary>
    /// Plays at most once every half second; Update counts the timer down.
    /// </summary>
    void whoosh(bool closeCall)
    {
        if (whooshTimer > 0)
            return;
        playerFX.Whoosh(closeCall);
        whooshTimer = .5f;
    }

    // Update is called once per frame
    void Update()
    {
        if (whooshTimer > 0)
            whooshTimer -= Time.deltaTime;

        // The battle state switches on only when both a hit taken and a landed shot fall within
        // the last 20 seconds, and switches off only once both are older than that; in between it
        // stays as it was.
        if (photonView.IsMine)
        {
            if (!GameSounds.isBattling)
            {
                if ((Time.time - lastGotHitTime) < BATTLE_SOUNDS_PERIOD && (Time.time - lastShotTime) < BATTLE_SOUNDS_PERIOD)
                {
                    GameSounds.isBattling = true;
                }
            }
            else
            {
                if ((Time.time - lastGotHitTime) > BATTLE_SOUNDS_PERIOD && (Time.time - lastShotTime) > BATTLE_SOUNDS_PERIOD)
                {
                    GameSounds.isBattling = false;
                }
            }
        }
    }

    float a;
    void TestDamageDir()
    {
        a += Time.deltaTime;
        float paraSinTarget = Mathf.Sin(a) * 100;
        float paraCosTarget = Mathf.Cos(a) * 100;

        Vector3 target = this.transform.position + (new Vector3(paraSinTarget, 0, paraCosTarget));
        Debug.DrawLine(this.transform.position, target);
        Vector3 diff = ((target - (Camera.main.transform.position)).normalized);

        var something = Vector3.SignedAngle(Camera.main.transform.forward, diff, Vector3.up);
        Debug.Log(something);
        UIManager.SetDamageDirection(something);
    }
}
