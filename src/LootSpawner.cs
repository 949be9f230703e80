/*
 * In the editor, each gizmo draw casts up to 100 units down and snaps the spawner to 0.7 units
 * above the ground hit, drawing the drop line.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootSpawner : MonoBehaviour
{
    public List<LootGroup> groups = new List<LootGroup>();

    public bool oneOfEach = false;

    private void OnDrawGizmos()
    {
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(transform.position, -Vector3.up, out hit, 100))
        {
            transform.position = hit.point + (Vector3.up * 0.7f);
            Gizmos.DrawLine(transform.position, hit.point);
        }
    }
}
