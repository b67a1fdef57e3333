/*
 * Lets a terrain object carry an identifier string set per object.
 */
using UnityEngine;

public class EasyRoads3DTerrainID : MonoBehaviour
{
    public string terrainid;
}
