/*
 * Asset pairing a prefab with a ground Tile, created via Custom/Village.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Village", menuName = "Custom/Village")]
public class Village : ScriptableObject
{
    public GameObject prefab;
    public Tile groundTile;
}
