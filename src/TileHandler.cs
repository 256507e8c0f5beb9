/*
 * Manages one map tile. Start instantiates the tile's prefab as a child with a convex mesh
 * collider and subscribes UpdateUI to OnResearch. At each turn, StartTurn finds the local village
 * that contains the tile, credits its per-turn coins with a coin animation to the main tile, and
 * refreshes the UI. UpdateUI and ShowMidificationOptions show an info sign and the modification UI
 * when a researched modification is affordable. BuyTile charges the village, animates coins to
 * this tile and tells the server. After the coins' time, it swaps tileInfo, rebuilding the child
 * through Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TileHandler : Interacable
{
    /// <summary>
    /// This is set only by StartTurn. It stays null until the first turn and whenever no local
    /// village contains this tile.
    /// </summary>
    private VillageController _village = null;
    private Tile _tileInfo;
    /// <summary>
    /// When true, the tile produces no coins in StartTurn and UpdateUI does nothing.
    /// </summary>
    public bool villageOnTile = false;
    private GameObject _InfoSign;
    private GameObject TileFrame;

    [HideInInspector]
    public Tile toBuild;
    [HideInInspector]
    public int biomId;
    [HideInInspector]
    public int tileId;




    public Tile tileInfo
    {
        get
        {
            return _tileInfo;
        }
        set
        {
            _tileInfo = value;
        }
    }
    public GameObject InfoSign
    {
        get
        {
            return _InfoSign;
        }
    }
    public VillageController village 
    { 
        get
        {
            return _village;
        }    
    }


    private void Start()
    {

        GameObject obj = Instantiate(tileInfo.tilePrefab, transform);
        var c = obj.AddComponent<MeshCollider>();
        // The mesh comes from the MeshFilter on the prefab asset's root, so the tile prefab needs
        // one there.
        c.sharedMesh = tileInfo.tilePrefab.GetComponent<MeshFilter>().sharedMesh;
        c.convex = true;

        transform.tag = "Tile";

        // Start is also rerun after each tile switch, so the subscription is replaced rather than
        // added again.
        GameManager.instance.OnResearch -= UpdateUI;
        GameManager.instance.OnResearch += UpdateUI;
    }

    public void SpawnInfoSign()
    {
        if (_InfoSign == null)
        {
            _InfoSign = Instantiate(GameManager.instance.InfoSign, transform);
            _InfoSign.GetComponentInChildren<SpriteRenderer>().sprite = tileInfo.recourceIcon;

            // The sign is lifted one unit and its rotation reset to world zero, whatever the
            // tile's own rotation.
            _InfoSign.transform.position += Vector3.up;
            _InfoSign.transform.eulerAngles = Vector3.zero;
        }
    }

    public void DespawnInfoSign()
    {
        Destroy(_InfoSign);
        _InfoSign = null;
    }

    public void SpawnTileFrame()
    {
        if (TileFrame == null)
        {
            TileFrame = Instantiate(GameManager.instance.TileFrame, transform);
        }
    }

    public void DespawnTileFrame()
    {
        Destroy(TileFrame);
        TileFrame = null;
    }

    public void BuyTile()
    {
        // The cost is charged at once. village must be non-null, and it is only set by StartTurn.
        village.SubtractCost(toBuild.productionCost);

        int count = toBuild.productionCost;
        float deltaTime = 0.25f;
        SpawnCoins(village.mainTile, this, count, deltaTime);

        // The switch waits for every coin: duration times count, minus one spawn interval. For
        // example, a 0.5 s duration and a cost of 4 give 2 - 0.25 = 1.75 s. The server is told
        // right away.
        float switchDelay = GameManager.instance.CoinPrefab.GetComponent<CoinHandler>().duration * count;
        ClientSend.SwitchTile(GameManager.instance.ToVector2Int(transform.position), toBuild);
        SwitchTile(toBuild, switchDelay - deltaTime);
    }

    public void BuyTile(Tile toBuild)
    {
        this.toBuild = toBuild;
        BuyTile();
    }

    IEnumerator _coins(Vector3 spawnPos, Vector3 targetPos, int count, float deltaTime, TileHandler FeedbackTarget)
    {
        for(int i = 0; i< count; i++)
        {
            CoinHandler coin = Instantiate(GameManager.instance.CoinPrefab, transform).GetComponent<CoinHandler>();
            coin.transform.position = spawnPos;
            coin.targetPos = targetPos;
            coin.StartMoving();

            yield return new WaitForSeconds(deltaTime);
            // The target bumps once per coin, each time deltaTime after that coin is spawned.
            FeedbackTarget.GiveFocusFeedback();
        }

    }

    public void SpawnCoins(Vector3 spawnPos, Vector3 targetPos, int count, float deltaTime = 0.2f, TileHandler FeedbackTarget = null)
    {

        if (FeedbackTarget == null)
            FeedbackTarget = this;

        StartCoroutine(_coins(spawnPos, targetPos, count, deltaTime, FeedbackTarget));
    }

    public void SpawnCoins(TileHandler spawnTile, TileHandler targetTile, int count, float deltaTime = 0.2f)
    {
        // In this overload the target tile, not this one, gets the bumps.
        StartCoroutine(_coins(spawnTile.transform.position, targetTile.transform.position, count, deltaTime, targetTile));
    }

    public void SwitchTile(Tile tile, float delay = 0)
    {
        // Switching to the same Tile asset does nothing, and no sign, frame or UI is hidden.
        if (tile == tileInfo)
            return;

        DespawnInfoSign();
        DespawnTileFrame();
        GameManager.instance.GlobalUI.HideRecourceUI();

        StartCoroutine(_switch(tile, delay));
    }

    IEnumerator _switch(Tile tile, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        // Child 0 is the prefab instance from Start, since the sign and frame were removed in
        // SwitchTile. Start then builds the new prefab and resubscribes UpdateUI.
        Destroy(transform.GetChild(0).gameObject);
        tileInfo = tile;
        name = "(Tile) " + tile.name;
        Start();
        GiveFocusFeedback();
    }


    public void GiveFocusFeedback()
    {
        var heightOffset = 0.02f;


        // These are three chained 0.1 s tweens to world y 0.02, then -0.02, then 0 with a bounce,
        // so the tile always ends at world height 0.
        LeanTween.moveY(gameObject, heightOffset, 0.1f).setEaseOutQuint().setOnComplete(() =>
            LeanTween.moveY(gameObject, -heightOffset, 0.1f).setEaseOutQuint().setOnComplete(()=> 
                    LeanTween.moveY(gameObject, 0, 0.1f).setEaseOutBounce()
        ));
    }


    public override void OnFocus()
    {
        base.OnFocus();
        GiveFocusFeedback();


        ShowMidificationOptions();
    }

    public override void StartTurn()
    {
        _village = null;
        // The first of the local player's villages that contains this tile becomes its owner.
        foreach (var item in GameManager.instance.player.manager.Interactables)
        {
            if (item is VillageController vil)
            {
                if (vil.Contains(this))
                {
                    _village = vil;
                    break;
                }
            }
        }


        if (village == null || villageOnTile)
            return;

        // One coin flies to the main tile per coin produced, but the whole amount is credited at
        // once rather than as the coins arrive.
        SpawnCoins(this, village.mainTile, tileInfo.productionCoinsPerTurn);

        village.AddCoins(tileInfo.productionCoinsPerTurn);

        UpdateUI();
    }


    void UpdateUI()
    {
        if (village == null || villageOnTile)
            return;

        // Only resource tiles get a sign. This method only spawns it, and
        // VillageController.UpdateUI removes it once nothing is affordable.
        if (tileInfo.IsRecource)
        {
            if (IsAffordable())
                SpawnInfoSign();


            if (inFocus)
                ShowMidificationOptions();

        }
    }

    public bool IsAffordable()
    {
        // Returns true if any modification with a researched required technology costs no more
        // than the village's coins. With costs 3 and 8, both researched, and 5 coins, the result
        // is true. It needs a non-null village.
        bool affordable = false;
        bool researched = false;
        for(int i = 0; i<tileInfo.modifications.Length; i++)
        {
            researched = GameManager.instance.player.IsResearched(Technology.ByName(tileInfo.modifications[i].requiredTechnology));
            if (!researched)
                continue;


            if (tileInfo.modifications[i].productionCost <= village.productionCoins)
            {
                affordable = true;
                break;
            }

        }

        return affordable;
    }

    void ShowMidificationOptions()
    {
        if (village != null)
        {
            for (int i = 0; i < tileInfo.modifications.Length; i++)
            {
                // ShowRecourceUI is called once for each modification that is both affordable and
                // researched, with its index.
                if (tileInfo.modifications[i].productionCost <= village.productionCoins)
                {
                    if(GameManager.instance.player.IsResearched(Technology.ByName(tileInfo.modifications[i].requiredTechnology)))
                        GameManager.instance.GlobalUI.ShowRecourceUI(this, i);
                }
            }
        }
    }

    public override void OnUnfocus()
    {
        DespawnTileFrame();
        GameManager.instance.GlobalUI.HideRecourceUI();
    }
}
