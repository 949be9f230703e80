/*
 * Lists the crosshair sprites available as one asset made from the editor's create menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu (fileName = "Data", menuName = "ScriptableObjects/Crosshair", order = 1)]
public class CrosshairsScriptable : ScriptableObject
{
    public List<Sprite> crosshairs;
}
