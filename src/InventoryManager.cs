/*
 * Tracks the local player's inventory: three weapon slots with their loaded rounds, and a stock
 * count per throwable or usable item. Each frame Update polls for a nearby PickupItem on a
 * throttle, and pressing E routes it into Pickup. Pickup either places a weapon in a slot or adds
 * to stock, then clamps stock to the carrying limit. UseThrowable, UseUsable and the Cycle methods
 * consume stock or rotate the equipped item, and every change ends with UIManager.UpdateInventory.
 * Only the owning client keeps this component, and that copy is published through the static
 * instance.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Serializable so Unity can show and save it in the inspector; it pairs a loot asset with a scene
/// object and a left-hand IK target.
/// </summary>
[Serializable]
public class PickupObjectEntry
{
    public LootItemScriptableObject loot;
    public GameObject obj;
    public Transform leftHandIk;
}



public class InventoryManager : MonoBehaviourPunCallbacks
{
    private PlayerFX playerFX;
    public LootItemScriptableObject FirstWeapon;
    /// <summary>
    /// Rounds in the clip of FirstWeapon; NewWeapon sets it to a full clip or to zero.
    /// </summary>
    public int loadedRounds1;
    public LootItemScriptableObject SecondWeapon;
    public int loadedRounds2;
    public LootItemScriptableObject PrimaryWeapon;
    public int loadedRoundsPrimary;

    public LootItemScriptableObject EquippedThrowable;
    public LootItemScriptableObject EquippedUsable;

    /// <summary>
    /// Per-item count for throwables and usables; the weapon branch of Pickup never adds entries
    /// here.
    /// </summary>
    Dictionary<LootItemScriptableObject, int> m_stock = new Dictionary<LootItemScriptableObject, int>();

    /// <summary>
    /// The getter rebuilds an empty dictionary if null was assigned, so callers never get null.
    /// </summary>
    public Dictionary<LootItemScriptableObject, int> Stock
    {
        get
        {
            if (m_stock == null)
            {
                m_stock = new Dictionary<LootItemScriptableObject, int>();
            }
            return m_stock;
        }

        set { m_stock = value; }
    }

    [SerializeField] public StockEntry[] StockDisplay;

    public float pickupRadius;
    public Vector3 offset;

    PlayerController player;
    /// <summary>
    /// Set only by the owning client in Awake, so it always points at the local player's inventory.
    /// </summary>
    public static InventoryManager instance;

    private void Awake()
    {
        if (!photonView.IsMine)
        {
            return;
        }

        player = GetComponent<PlayerController>();
        instance = this;
        playerFX = GetComponent<PlayerFX>();
    }

    void Start()
    {
        if (!photonView.IsMine)
        {
            // Removes only this component from remote players' objects, so their Update never
            // polls input or pickups.
            Destroy(this);
            return;
        }

        UIManager.UpdateInventory(this);
    }

    public static int GetStock(LootItemScriptableObject item)
    {
        return instance.getStock(item);
    }

    public static void ResetStocks()
    {
        instance.Stock = new Dictionary<LootItemScriptableObject, int>();
    }
    
    public int getStock(LootItemScriptableObject item)
    {
        return Stock.GetValueOrDefault(item, 0);
    }

    int checkInterval = 5;
    /// <summary>
    /// Frame counter used by CheckForPickups to throttle the overlap query.
    /// </summary>
    int z;
    /// <summary>
    /// Last PickupItem found by CheckForPickups; it is cleared after being picked up so E cannot
    /// collect it twice.
    /// </summary>
    private PickupItem item;

    void Update()
    {
        CheckForPickups();

        if (Input.GetKeyDown(KeyCode.E))
        {
            if (item != null)
            {
                Pickup(item.type, item.count);
                item.OnPickup();
                item = null;
            }

            UIManager.UpdateInventory(this);
        }
    }

    /// <summary>
    /// spawnLeftover false makes each default weapon arrive with a full clip and skips the
    /// carrying-limit drop; isMute true suppresses the pickup sound.
    /// </summary>
    public void GiveDefaultLoots(List<InventoryEntry> loots)
    {
        foreach (var item in loots)
        {
            Pickup(item.loot, item.count, false, true);
        }
    }

    /// <summary>
    /// Weapons go into a slot and replace any current one, dropped as a pickup when spawnLeftover
    /// is true; other items add count to Stock and become the equipped throwable or usable.
    /// </summary>
    public void Pickup(LootItemScriptableObject type, int count, bool spawnLeftover = true, bool isMute = false)
    {
        // Picking up from the world (spawnLeftover true) yields an empty clip; granted loot is
        // preloaded.
        bool autoReload = !spawnLeftover;
        
        // This is a weapon
        if (type.isWeapon)
        {
            if (!type.isPrimary)
            {
                // A sidearm already held in either slot is ignored outright, with no UI update or
                // sound.
                if (type == FirstWeapon || type == SecondWeapon) return; 
                // Slot index 1 is SecondWeapon, so the held second weapon is swapped out.
                if (player.activeWeaponSlot == 1)
                {
                    if (SecondWeapon == null)
                    {
                        NewWeapon(2, type, autoReload);
                    }
                    else
                    {
                        if (spawnLeftover)
                        {
                            GameManager.instance.SpawnPickup(SecondWeapon.spawnableName, transform.position + transform.forward);
                        }
                        NewWeapon(2, type, autoReload);
                    }
                }
                else
                { 
                    // Otherwise the first empty slot is filled; with both full, FirstWeapon is
                    // replaced.
                    if (FirstWeapon == null)
                    {
                        NewWeapon(1, type, autoReload);
                    }
                    else if (SecondWeapon == null)
                    {
                        NewWeapon(2, type, autoReload);
                    }
                    else
                    {
                        if (spawnLeftover)
                        {
                            GameManager.instance.SpawnPickup(FirstWeapon.spawnableName, transform.position + transform.forward);
                        }
                        NewWeapon(1, type, autoReload);
                    }
                }
            }
            else
            {
                if (PrimaryWeapon == null)
                {
                    NewPrimaryWeapon(type, autoReload);
                }
                else
                {
                    if (spawnLeftover)
                    {
                        GameManager.instance.SpawnPickup(PrimaryWeapon.spawnableName, transform.position + transform.forward);
                    }
                    NewPrimaryWeapon(type, autoReload);
                }
            }

            // Errors from reload are swallowed inside TryAutoReload, so a failed reload does not
            // abort the pickup.
            TryAutoReload();
            GameManager.localPlayer.OnWeaponPickup();
        }
        else // This is a usable or throwable
        {
            if (Stock.ContainsKey(type))
            {
                Stock[type] += count;
            }
            else
            {
                Stock.Add(type, count);
            }
        
            if (type.isThrowable)
            {
                EquippedThrowable = type;
            }
            
            if (type.isUsable)
            {
                EquippedUsable = type;
            }

            // Reloads when the active slot's clip is empty, since new stock may supply ammunition.
            if ((loadedRounds1 == 0 && player.activeWeaponSlot == 0))
            {
                player.reload();
                Debug.Log("Auto reload");
            }
            else if ((loadedRounds2 == 0 && player.activeWeaponSlot == 1))
            {
                TryAutoReload();
            }
        }
        
        int stock = getStock(type);

        // Is the count now higher that the carrying limit of this item - Hacky for Deathmatch
        int carryingLimit = type.carryingLimit;
        // Example: limit 3 and stock 5 sets the stock to 3 and drops one pickup carrying 2.
        // Deathmatch modes and granted loot skip this clamp.
        if (stock > carryingLimit && spawnLeftover && 
            GameManager.desiredGameMode != GameModes.Deathmatch.ToString() && GameManager.desiredGameMode != GameModes.TeamDeathmatch.ToString())
        {
            // Prevent stocking above carrying limit by removing the equipped wepaon from the stock
            Stock[type] = type.carryingLimit;
        
            // Drop the overflow weapon
            GameManager.instance.SpawnPickup(type.spawnableName, transform.position + transform.forward, stock - carryingLimit);
        }

        UIManager.UpdateInventory(this);
        if (!isMute)
        {
            playerFX.PlayPickup(type.pickupSFX);
        }
    }

    /// <summary>
    /// Exceptions from player.reload are caught and discarded.
    /// </summary>
    void TryAutoReload()
    {
        try
        {
            player.reload();
            Debug.Log("Auto reload");
        }
        catch (Exception)
        {
            // Ignore
        }
    }

    /// <summary>
    /// Slot 1 fills FirstWeapon and makes active slot 0; any other value fills SecondWeapon and
    /// makes active slot 1.
    /// </summary>
    void NewWeapon(int slot, LootItemScriptableObject weapon, bool autoReload)
    {
        if (slot == 1)
        {
            FirstWeapon = weapon;
            player.activeWeaponSlot = 0;
            if (autoReload)
            {
                Debug.Log("Auto reloading on pickup");
                loadedRounds1 = weapon.roundsPerClip;
            }
            else
            {
                Debug.Log("not auto reloading");
                loadedRounds1 = 0;
            }
        }
        else
        {
            SecondWeapon = weapon;
            player.activeWeaponSlot = 1;
            if (autoReload)
            {
                Debug.Log("Auto reloading on pickup");
                loadedRounds2 = weapon.roundsPerClip;
            }
            else
            {
                Debug.Log("not auto reloading");
                loadedRounds2 = 0;
            }
        }
    }
    
    /// <summary>
    /// The primary weapon always uses active slot 2.
    /// </summary>
    void NewPrimaryWeapon(LootItemScriptableObject weapon, bool autoReload)
    {
        PrimaryWeapon = weapon;
        player.activeWeaponSlot = 2;
        if (autoReload)
        {
            Debug.Log("Auto reloading on pickup");
            loadedRoundsPrimary = weapon.roundsPerClip;
        }
        else
        {
            Debug.Log("not auto reloading");
            loadedRoundsPrimary = 0;
        }
    }

    public void UseThrowable()
    {
        if (EquippedThrowable == null) return;
        // count is read before the decrement, so count 1 means the stock has just reached zero.
        int count = Stock.GetValueOrDefault(EquippedThrowable, 0);
        if (count <= 0) return;

        Stock[EquippedThrowable]--;
        
        // Check for swapping depending on stock
        if (count <= 1)
        {
            // The first throwable in dictionary order with stock left becomes equipped; if there
            // is none it stays null.
            EquippedThrowable = null;
            foreach (var entry in Stock)
            {
                // Skip items of no stock
                if (!entry.Key.isThrowable || entry.Value <= 0)
                {
                    continue;
                }

                EquippedThrowable = entry.Key;
                break;
            }
        }

        UIManager.UpdateInventory(this);
    }
    
    public void UseUsable()
    {
        if (EquippedUsable == null) return;
        // count holds the value from before the decrement, so count 1 means this was the last one.
        int count = Stock.GetValueOrDefault(EquippedUsable, 0);
        if (count <= 0) return;
        Stock[EquippedUsable]--;
        
        // Check for swapping depending on stock
        if (count <= 1)
        {
            // The first usable in dictionary order with stock left becomes equipped, or null if
            // none remain.
            EquippedUsable = null;
            foreach (var entry in Stock)
            {
                // Skip items of no stock
                if (!entry.Key.isUsable || entry.Value <= 0)
                {
                    continue;
                }

                EquippedUsable = entry.Key;
                break;
            }
        }

        UIManager.UpdateInventory(this);
    }

    private void CheckForPickups()
    {
        // The query runs every sixth Update: z counts 0 to 5, then resets and the check runs.
        if (z < checkInterval)
        {
            z++;
            return;
        }
        z = 0;

        // The prompt text is rewritten on each check, so it clears once the player walks away.
        item = GetOverlappingPickupItem();
        if (item != null)
        {
            UIManager.instance.PickupText.text = "Press E to pickup " + item.type.displayName;
        }
        else
        {
            UIManager.instance.PickupText.text = "";
        }
    }

        public List<PickupItem> GetOverlappingPickupItems()
    {
        // Returns every PickupItem inside the sphere, unlike GetOverlappingPickupItem, which stops
        // at the first.
        Collider[] overlappingColliders = Physics.OverlapSphere(transform.position + offset, pickupRadius);

        List<PickupItem> found = new List<PickupItem>();
        foreach (var collider in overlappingColliders)
        {
            if (collider.GetComponent<PickupItem>() != null)
            {
                found.Add(collider.GetComponent<PickupItem>());
            }
        }

        return found;
    }

    private int selectedThrowableIndex;
    
    /// <summary>
    /// The list is rebuilt from Stock on every call, so its order follows the dictionary's order.
    /// </summary>
    public void CycleThrowable()
    {
        List<LootItemScriptableObject> found = new List<LootItemScriptableObject>();

        foreach (var entry in Stock)
        {
            if (entry.Key.isThrowable && entry.Value > 0)
            {
                found.Add(entry.Key);
            }
        }
        
        // Iterate
        if (selectedThrowableIndex < found.Count - 1)
        {
            selectedThrowableIndex++;
        }
        else
        {
            selectedThrowableIndex = 0;
        }

        // True only when no throwable has stock; the equipped item then stays unchanged.
        if (found.Count <= selectedThrowableIndex)
        {
            return;
        }

        EquippedThrowable = found[selectedThrowableIndex];
        
        UIManager.UpdateInventory(this);
    }
    
    private int selectedUsableIndex;
    public void CycleUsable()
    {
        List<LootItemScriptableObject> found = new List<LootItemScriptableObject>();

        foreach (var entry in Stock)
        {
            if (entry.Key.isUsable && entry.Value > 0)
            {
                found.Add(entry.Key);
            }
        }
        
        // Iterate
        if (selectedUsableIndex < found.Count - 1)
        {
            selectedUsableIndex++;
        }
        else
        {
            selectedUsableIndex = 0;
        }
        
        // Reached only when no usable has stock, which leaves EquippedUsable as it was.
        if (found.Count <= selectedUsableIndex)
        {
            return;
        }

        EquippedUsable = found[selectedUsableIndex];
        
        UIManager.UpdateInventory(this);
    }

    public PickupItem GetOverlappingPickupItem()
    {
        // The first collider in the array that has a PickupItem wins; overlap order decides
        // between several items.
        Collider[] overlappingColliders = Physics.OverlapSphere(transform.position + offset, pickupRadius);

        foreach (var collider in overlappingColliders)
        {
            if (collider.GetComponent<PickupItem>() != null)
            {
                return collider.GetComponent<PickupItem>();
            }
        }

        return null;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // Draws the same sphere that the overlap queries use, for tuning offset and pickupRadius
        // in the editor.
        Gizmos.DrawWireSphere(offset + transform.position, pickupRadius);
    }
}
