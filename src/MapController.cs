/*
 * Turns a three-dimensional int array into the tile grid. Generate, which player 1 uses in the
 * lobby, fills the array by random rolls; Build creates one TileHandler object per cell from it.
 * Both run Init first, which gives bioms and tiles the ids the array holds, so both ends must
 * share biom assets in the same order. The grid then serves lookups, move highlights, village
 * spawning and border rings.
 */
using System.Collections.Generic;
using UnityEngine;

// Builds and generates the tile map; int[x, y, 0] is the biom id, int[x, y, 1] the tile id in it.
public class MapController : MonoBehaviour
{
    public Vector2Int size;
    public List<Biom> bioms = new List<Biom>();
    public TileHandler[,] tiles;

    List<TileHandler> highlighted = new List<TileHandler>();

    // Numbers the bioms and fills their runtime tile lists.
    void Init()
    {
        for (int i = 0; i < bioms.Count; i++)
        {
            Biom biom = bioms[i];
            biom.id = i;
            // Clearing first keeps the ids stable when Init runs again, since both Generate and
            // Build call it.
            biom.tiles.Clear();
            foreach (Tile tile in biom.mapGenerationTiles)
            {
                AddTile(biom, tile);
                foreach (Tile modification in tile.modifications)
                    AddTile(biom, modification);
            }
            AddTile(biom, biom.borderTile);
            if (biom.village != null)
                AddTile(biom, biom.village.groundTile);
        }
    }

    void AddTile(Biom biom, Tile tile)
    {
        // Null tiles and repeats are skipped, so a tile listed twice keeps its first id.
        if (tile == null || biom.tiles.Contains(tile))
            return;
        tile.biom = biom;
        tile.id = biom.tiles.Count;
        biom.tiles.Add(tile);
    }

    // Bioms share the map in bands along x; each cell rolls against the generation tiles' counts.
    public int[,,] Generate()
    {
        Init();
        int[,,] map = new int[size.x, size.y, 2];
        for (int x = 0; x < size.x; x++)
        {
            // Integer division splits x into equal bands: with 2 bioms on a width of 16, columns 0
            // to 7 get biom 0 and columns 8 to 15 get biom 1.
            int biomId = x * bioms.Count / size.x;
            List<Tile> generationTiles = bioms[biomId].mapGenerationTiles;
            for (int y = 0; y < size.y; y++)
            {
                // Range with ints excludes 100, so the roll is 0 to 99; a roll at or above the
                // summed counts keeps the first generation tile.
                int roll = Random.Range(0, 100);
                float sum = 0;
                Tile chosen = generationTiles[0];
                foreach (Tile tile in generationTiles)
                {
                    sum += tile.countPerHoundred;
                    if (roll < sum)
                    {
                        chosen = tile;
                        break;
                    }
                }
                map[x, y, 0] = biomId;
                // The stored id is the tile's index in the biom's numbered list, not its index in
                // mapGenerationTiles.
                map[x, y, 1] = bioms[biomId].tiles.IndexOf(chosen);
            }
        }
        return map;
    }

    public void Build(int[,,] map)
    {
        Init();
        size = new Vector2Int(map.GetLength(0), map.GetLength(1));
        tiles = new TileHandler[size.x, size.y];
        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                Tile tile = bioms[map[x, y, 0]].tiles[map[x, y, 1]];
                GameObject go = new GameObject("(Tile) " + tile.name);
                go.transform.SetParent(transform);
                go.transform.position = new Vector3(x, 0, y);
                // TileHandler.Start spawns the model and its collider.
                TileHandler handler = go.AddComponent<TileHandler>();
                handler.tileInfo = tile;
                handler.biomId = map[x, y, 0];
                handler.tileId = map[x, y, 1];
                tiles[x, y] = handler;
            }
        }
    }

    public bool TileStandable(Vector2Int pos)
    {
        // The bounds are checked first and && stops early, so positions off the map return false
        // without indexing.
        return pos.x >= 0 && pos.y >= 0 && pos.x < size.x && pos.y < size.y && tiles[pos.x, pos.y].tileInfo.standable;
    }

    public TileHandler GetTileHandler(Vector2Int pos)
    {
        return tiles[pos.x, pos.y];
    }

    public Biom getBiom(Vector2Int pos)
    {
        return bioms[GetTileHandler(pos).biomId];
    }

    public void SpawnHighlights(LocalUnit unit)
    {
        foreach (Vector2Int pos in unit.GetMoveablePos())
        {
            TileHandler tile = GetTileHandler(pos);
            tile.SpawnTileFrame();
            highlighted.Add(tile);
        }
    }

    public void DeleteHighlights()
    {
        foreach (TileHandler tile in highlighted)
            tile.DespawnTileFrame();
        highlighted.Clear();
    }

    public VillageController SpawnVillage(PlayerManager player, Village village, Vector2Int pos)
    {
        TileHandler tile = GetTileHandler(pos);
        tile.SwitchTile(village.groundTile);
        GameManager.instance.SpawnInteractable(player, village.prefab.GetComponent<Interacable>(), tile);
        tile.villageOnTile = true;
        // Returns the VillageController found on the tile or among its children.
        return tile.GetComponentInChildren<VillageController>();
    }

    // The biom's border tile on the edge of the village's square, inside the map.
    public void SpawnBorders(VillageController village)
    {
        Vector2Int c = GameManager.instance.ToVector2Int(village.transform.position);
        int s = village.size;
        GameObject border = getBiom(c).borderTile.tilePrefab;
        for (int x = Mathf.Max(c.x - s, 0); x <= Mathf.Min(c.x + s, size.x - 1); x++)
        {
            for (int y = Mathf.Max(c.y - s, 0); y <= Mathf.Min(c.y + s, size.y - 1); y++)
            {
                // Only cells at a distance of exactly s on either axis get a border: with s 2
                // around (5, 5), that is the 16 cells on the edge of the 5 by 5 square from (3, 3)
                // to (7, 7).
                if (Mathf.Abs(x - c.x) == s || Mathf.Abs(y - c.y) == s)
                    Instantiate(border, tiles[x, y].transform);
            }
        }
    }
}
