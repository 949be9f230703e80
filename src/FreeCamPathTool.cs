using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Records free-camera waypoints and plays them back by moving this transform along them. The
/// bracket keys step between waypoints, Space adds one, Ctrl+Z removes the last, Delete clears all,
/// Home toggles the list UI and P plays or pauses.
/// </summary>
public class FreeCamPathTool : MonoBehaviour
{
    public GameObject waypointPrefab;

    public List<Transform> pathTransforms = new List<Transform>();

    [Header("UI")]
    public GameObject canvasParent;
    public GameObject waypointUItemPrefab;
    public Transform waypointItemsUIParent;
    public TMP_Text status;

    int index = 0;
    bool isPlaying = false;

    FreeCam freeCam;

    void OnEnable()
    {
        canvasParent.SetActive(true);
    }

    void OnDisable()
    {
        canvasParent.SetActive(false);
    }

    void Update()
    {
        HandleInput();
        UpdateStatus();

        if (isPlaying)
        {
            // Playback needs a next waypoint, so it stops on reaching the last one and shows the
            // markers again. With zero or one waypoint it also stops at once.
            if (index >= pathTransforms.Count - 1)
            {
                PlayOrPause();
                return;
            }

            Transform prevWaypoint = pathTransforms[index];
            Transform nextWaypoint = pathTransforms[index + 1];

            float overallDist = Vector3.Distance(prevWaypoint.position, nextWaypoint.position);
            float dist = Vector3.Distance(transform.position, nextWaypoint.position);

            // Within 0.25 units the waypoint counts as reached, and the following one becomes the
            // target.
            if (dist < 0.25f)
            {
                AddIndex(1);
            }

            // Update position + rotation
            Vector3 dir = nextWaypoint.position - transform.position;
            dir = dir.normalized;
            transform.position += dir * freeCam.movementSpeed * Time.deltaTime;

            // Rotation blends by progress along the segment. With 4 of 10 units left, t is 0.6.
            // Slerp clamps t, so starting farther away than the segment length holds the start
            // rotation.
            transform.rotation = Quaternion.Slerp(prevWaypoint.rotation, nextWaypoint.rotation, 1.0f - (dist/overallDist));
            
        }
    }

    public void PlayOrPause()
    {
        // Playback always restarts from waypoint 0. Waypoint markers are hidden while playing and
        // shown again on pause.
        isPlaying = !isPlaying;

        if (isPlaying)
        {
            TeleportToWaypoint(0);
        }

        foreach (var pos in pathTransforms)
        {
            pos.gameObject.SetActive(!isPlaying);
        }
    }

    void HandleInput()
    {
        if (Input.GetKeyDown(KeyCode.LeftBracket))
        {
            AddIndex(-1);

            TeleportToCurIndex();
        }

        if (Input.GetKeyDown(KeyCode.RightBracket))
        {
            AddIndex(1);

            TeleportToCurIndex();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            AddNewCheckpoint();
        }

        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z))
        {
            RemoveLastCheckpoint();
        }

        if (Input.GetKeyDown(KeyCode.Delete))
        {
            ResetCheckpoints();
        }

        if (Input.GetKeyDown(KeyCode.Home))
        {
            canvasParent.SetActive(!canvasParent.activeSelf);
        }

        if (Input.GetKeyDown(KeyCode.P))
        {
            PlayOrPause();
        }
    }

    void UpdateStatus()
    {
        // FreeCam is looked up lazily. The status text stays unchanged while none is found.
        if (freeCam == null)
        {
            freeCam = GetComponent<FreeCam>();
        }

        if (freeCam != null)
        {
            status.text = string.Format("Camera Speed : {0}\n", freeCam.movementSpeed);
        }
    }

    public void UpdateUI()
    {
        waypointItemsUIParent.PurgeChildren();
        
        for(int i = 0; i < pathTransforms.Count; i++)
        {
            var go = Instantiate(waypointUItemPrefab, waypointItemsUIParent);

            // The current waypoint is marked black in the list.
            if (i == index)
            {
                go.GetComponent<Image>().color = Color.black;
            }

            // Each pass takes its own copy of i, so every button's listener teleports to its own
            // waypoint instead of the final loop value.
            int _i = i;
            go.GetComponent<Button>().onClick.AddListener(() => TeleportToWaypoint(_i) );
            go.transform.GetChild(0).GetComponent<TMP_Text>().text = (i + 1).ToString();
        }
    }

    /// <summary>
    /// Wraps past either end. With 5 waypoints, 4+1 gives 0 and 0-1 gives 4. Any step beyond the
    /// end lands on 0, and any step below 0 lands on the last index. Rebuilds the list UI.
    /// </summary>
    public void AddIndex(int val)
    {
        int i = this.index + val;

        if (i >= pathTransforms.Count)
        {
            this.index = 0;
        }
        else if (i < 0)
        {
            this.index = pathTransforms.Count - 1;
        }
        else
        {
            this.index = i;
        }

        UpdateUI();
    }

    void TeleportToCurIndex()
    {
        TeleportToWaypoint(index);
    }

    /// <summary>
    /// Does nothing while there are no waypoints; otherwise _index must be within pathTransforms.
    /// </summary>
    public void TeleportToWaypoint(int _index)
    {
        if (pathTransforms.Count == 0)
        {
            return;
        }
        Debug.Log(string.Format("Teleporting to waypoint #{0}", _index));
        index = _index;
        UpdateUI();
        transform.position = pathTransforms[_index].position;
        transform.rotation = pathTransforms[_index].rotation;
    }

    void AddNewCheckpoint()
    {
        var cp = Instantiate(waypointPrefab, transform.position, transform.rotation);
        pathTransforms.Add(cp.transform);
        // The new waypoint takes the current camera pose and becomes the current index.
        index = pathTransforms.Count - 1;
        UpdateUI();
    }

    void RemoveLastCheckpoint()
    {
        if (pathTransforms.Count == 0)
        {
            return;
        }

        Destroy(pathTransforms[pathTransforms.Count - 1].gameObject);
        pathTransforms.RemoveAt(pathTransforms.Count - 1);
        // Index points at the new last waypoint, which is -1 once the list is empty.
        index = pathTransforms.Count - 1;
        UpdateUI();
    }

    void ResetCheckpoints()
    {
        foreach (var cp in pathTransforms)
        {
            Destroy(cp.gameObject);
        }
        pathTransforms = new List<Transform>();
        index = 0;
        UpdateUI();
    }
}
