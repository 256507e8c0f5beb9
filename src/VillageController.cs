/*
 * Runs one village. It tracks its size, the tiles in a square of that radius around it, citizens,
 * production coins and per-turn production. Start picks up the UI labels for the local player and
 * sets size, which respawns the borders and rebuilds the tile list. It then finds the main tile,
 * bumps the tiles and refreshes the UI. Purchases and tile income go through AddCoins or
 * SubtractCost, which refresh the UI and call GameManager.ResearchCallback. UpdateUI rebuilds the
 * build menu and removes info signs from tiles that are no longer affordable.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class VillageController : Interacable
{
    TileHandler _mainTile;

    /// <summary>
    /// This is applied through size in Start. A size of 1 covers a 3 by 3 square of tiles.
    /// </summary>
    public int initialSize = 1;
    int _size;

    [Space]
    [Header("UI")]
    public Transform General = null;
    public Transform BuildBtn = null;
    public Transform BuildMenu = null;
    public GameObject UnitMenuItemPrefab = null;

    Transform ScrollParent = null;
    TextMeshProUGUI citizensLabel = null;
    TextMeshProUGUI productionLabel = null;
    TextMeshProUGUI perTurnLabel = null;

    List<TileHandler> _tiles = new List<TileHandler>();




    /// <summary>
    /// All three counters start at 1.
    /// </summary>
    private int _citizens = 1;
    private int _productionCoins = 1;
    private int _perTurnProduction = 1;

    #region Properties
    public TileHandler mainTile
    {
        get
        {
            return _mainTile;
        }
    }

    public List<TileHandler> tiles
    {
        get
        {
            return _tiles;
        }
    }


    public int size
    {
        get
        {
            return _size;
        }

        set
        {
            _size = value;
            OnSizeChange();
        }
    }

    public int citizens
    {
        get
        {
            return _citizens;
        }
    }

    public int productionCoins
    {
        get
        {
            return _productionCoins;
        }
    }

    public int perTurnProduction
    {
        get
        {
            return _perTurnProduction;
        }
    }
    #endregion

    private void Start()
    {
        // Label and menu references are only fetched for the local player's village. UpdateUI
        // returns early for other villages, so they stay null there.
        if (player.isLocal)
        {
            citizensLabel = General.GetChild(0).GetComponent<TextMeshProUGUI>();
            productionLabel = General.GetChild(1).GetComponent<TextMeshProUGUI>();
            perTurnLabel = General.GetChild(2).GetComponent<TextMeshProUGUI>();

            ScrollParent = BuildMenu.GetChild(0).GetChild(0);
        }

        // Setting size fills tiles, and UpdateUI below reads that list.
        size = initialSize;

        _mainTile = GameManager.instance.map.GetTileHandler(GameManager.instance.ToVector2Int(transform.position));
        GiveFocusFeedback();
        UpdateUI();
    }

    public void GiveFocusFeedback()
    {
        StartCoroutine(_GiveFocusFeedback());
    }


    IEnumerator _GiveFocusFeedback()
    {
        mainTile.GiveFocusFeedback();
        // Bumps are staggered 0.01 s apart: the main tile first, then each tile in list order. The
        // main tile lies in its own square, so it bumps twice.
        yield return new WaitForSeconds(0.01f);

        foreach (var item in _tiles)
        {
            yield return new WaitForSeconds(0.01f);
            item.GiveFocusFeedback();
        }
    }

    void OnSizeChange()
    {
        GameManager.instance.map.SpawnBorders(this);

        _tiles.Clear();
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);

        foreach (var tileHandler in GameManager.instance.map.tiles)
        {
            var tilePos = GameManager.instance.ToVector2Int(tileHandler.transform.position);

            // This is a square, not a circle. With size 1 at (5,5), tiles from (4,4) to (6,6) are
            // included, nine in all.
            if((tilePos.x <= pos.x + size && tilePos.x >= pos.x - size) && (tilePos.y <= pos.y + size && tilePos.y >= pos.y - size))
            {
                _tiles.Add(tileHandler);
            }
        }
    }

    public void BuyUnit(LocalUnit unit)
    {
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);
        // The server is asked to spawn the unit at the village, while the cost is taken locally
        // right away.
        ClientSend.SpawnUnit(unit.stats.typeId, pos);
        SubtractCost(unit.stats.cost);
    }


    public override void StartTurn()
    {
        // Per-turn income skips OnProductionCoinsChange, so unlike AddCoins it does not call
        // ResearchCallback.
        _productionCoins += _perTurnProduction;
        UpdateUI();
    }



    public void AddCoins(int count)
    {
        _productionCoins += count;
        OnProductionCoinsChange();
    }

    public void SubtractCost(int cost)
    {
        _productionCoins -= cost;
        OnProductionCoinsChange();
    }


    void OnProductionCoinsChange()
    {
        UpdateUI();
        GameManager.instance.ResearchCallback();
    }

    public bool Contains(TileHandler tile)
    {
        return tiles.Contains(tile);
    }

    void UpdateUI()
    {
        if (!player.isLocal)
            return;

        
 

        // An s is added only for counts above 1: 1 Citizen, 2 Citizens, and 0 also reads as
        // singular.
        citizensLabel.text = _citizens + " Citizen";
        if (_citizens > 1)
            citizensLabel.text += "s";

        productionLabel.text = _productionCoins + " Production Coin";
        if (_productionCoins > 1)
            productionLabel.text += "s";


        if (_perTurnProduction > 1)
            perTurnLabel.text = _perTurnProduction + " Coins per Turn";
        else
            perTurnLabel.text = _perTurnProduction + " Coin per Turn";



        // The menu is rebuilt from scratch on every call. Unity defers Destroy to the end of the
        // frame, so the old items remain until then.
        foreach (Transform item in ScrollParent)
        {
            Destroy(item.gameObject);
        }


        foreach (var unit in GameManager.instance.unitPrefabs)
        {
            bool dependenciesMet = true;

            // A unit is listed only if all its required technologies are researched and every
            // required building Tile lies on some village tile.
            foreach (var technology in unit.stats.requiredTechnologies)
            {
                var tech = Technology.ByName(technology);
                if (!player.controller.IsResearched(tech))
                {
                    dependenciesMet = false;
                    break;
                }

            }


            if (!dependenciesMet)
                continue;


            foreach (var building in unit.stats.requiredBuildings)
            {
                bool exists = false;


                foreach (var tile in tiles)
                {
                    if(tile.tileInfo == building)
                    {
                        exists = true;
                    }
                }


                if (!exists)
                {
                    dependenciesMet = false;
                    break;
                }
            }


            if(dependenciesMet)
            {
                UnitMenuItemHandler mHandler = Instantiate(UnitMenuItemPrefab, ScrollParent).GetComponent<UnitMenuItemHandler>();
                mHandler.unit = unit;

                // Only entries the village can afford are switched on here, for example cost 3
                // with 3 coins. The others keep the prefab's button state.
                if (unit.stats.cost <= productionCoins)
                {
                    mHandler.interactable = true;
                }

            }

        }


        foreach (var tile in tiles)
        {
            if (tile.InfoSign == null)
                continue;

            // Signs are only removed here, never spawned.
            if (!tile.IsAffordable())
            {
                tile.DespawnInfoSign();
            }
        }
    }



    public override void OnFocus()
    {
        base.OnFocus();
        if (player.isLocal)
        {
            BuildBtn.gameObject.SetActive(true);
            BuildMenu.gameObject.SetActive(false);
        }
        else
        {
            // Focusing another player's village hides its UI.
            ShowUI(false);
        }

        GiveFocusFeedback();
    }
}
