/*
 * Holds the data for one Biom as a ScriptableObject asset: a border tile, a village, an id and
 * lists of tiles.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Biom", menuName = "Custom/Biom")]
public class Biom : ScriptableObject
{
    public Tile borderTile;
    public Village village;
    public int id;

    public List<Tile> mapGenerationTiles = new List<Tile>();

    [HideInInspector]
    public List<Tile> tiles = new List<Tile>();

    public int count = 0;
}
