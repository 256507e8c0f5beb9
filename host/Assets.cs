// The game's assets and prefabs, made in code in their plainest working form, with blank placeholder art.
// Prefabs are kept under an inactive root, so they are never woken themselves.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    static Transform prefabs;
    static Mesh blankMesh;
    static Material blankMaterial;
    static Sprite blankSprite;
    static LanguagePack[] languages;
    static Biom plains;
    static List<Technology> technologies;
    static List<LocalUnit> units;
    static GameObject networkUnit, localPlayer, networkPlayer, infoSign, tileFrame, modificationButton, coin, lobbyItem, arrow;
    static MapController mapPrefab;

    static void CreateAssets()
    {
        prefabs = Obj("Prefabs", null, false).transform;
        // The root has no parent, so DontDestroyOnLoad applies to it and keeps every prefab
        // beneath it alive when SceneManager.LoadScene swaps scenes.
        Object.DontDestroyOnLoad(prefabs);
        blankMesh = new Mesh { name = "Blank" };
        blankMaterial = new Material { name = "Blank" };
        blankSprite = new Sprite { name = "Blank" };

        // Each pack's asset name is what the Settings language dropdown lists, in this array's
        // order.
        languages = new[]
        {
            Pack("English", "New Game|Host Game|Join Game|Settings|Exit|IP Address|Username|Connect|Multiplayer Lobby|New Color|Ready|Pause|Continue|Turn|Resolution|Fullscreen|Apply|Music|Sound Effects|Controls|Advanced|Back"),
            Pack("Deutsch", "Neues Spiel|Spiel hosten|Spiel beitreten|Einstellungen|Beenden|IP-Adresse|Benutzername|Verbinden|Mehrspieler-Lobby|Neue Farbe|Bereit|Pause|Weiter|Runde|Aufloesung|Vollbild|Anwenden|Musik|Soundeffekte|Steuerung|Erweitert|Zurueck"),
        };

        technologies = new List<Technology> { Tech("Agriculture", 0), Tech("Woodcutting", 2), Tech("Bronze Working", 3) };

        // countPerHoundred is a chance out of 100 in MapController.Generate: with grass 0, forest
        // 20 and mountain 10, rolls 0 to 19 give forest, 20 to 29 give mountain, and the other 70
        // fall back to grass, the first generation tile.
        Tile grass = NewTile("Grass", true, 1, 0);
        Tile lumberjack = NewTile("Lumberjack", true, 3, 0);
        lumberjack.requiredTechnology = "Woodcutting";
        lumberjack.productionCost = 2;
        Tile forest = NewTile("Forest", true, 1, 20);
        // Lumberjack is not a generation tile, but Init still gives it an id because it is listed
        // among the forest's modifications.
        forest.IsRecource = true;
        forest.recourceIcon = blankSprite;
        forest.modifications = new[] { lumberjack };
        Tile mountain = NewTile("Mountain", false, 0, 10);

        Village village = Asset<Village>("Village");
        village.prefab = VillagePrefab();
        village.groundTile = NewTile("Village Ground", true, 0, 0);
        plains = Asset<Biom>("Plains");
        plains.borderTile = NewTile("Border", false, 0, 0);
        plains.village = village;
        // Init numbers this biom's tiles as each generation tile followed by its modifications,
        // then the border and the village ground: grass 0, forest 1, lumberjack 2, mountain 3,
        // border 4, village ground 5. These are the ids that map and switchTile packets carry.
        plains.mapGenerationTiles = new List<Tile> { grass, forest, mountain };

        // The lobby's MapPrefab is this object, so 16 by 10 sets the size of the map that player 1
        // generates and sends.
        mapPrefab = Add<MapController>("MapPrefab", prefabs);
        mapPrefab.size = new Vector2Int(16, 10);
        mapPrefab.bioms = new List<Biom> { plains };

        // Stats takes required technologies, required buildings, moves per turn and cost; the
        // settler needs nothing, moves 2 and costs 3.
        Settler settler = Unit<Settler>("Settler", Stats(new string[0], new Tile[0], 2, 3));
        // The Settle button sits on the settler's UI canvas and passes itself to OnAction when
        // clicked.
        Button settle = Btn("Settle", settler.UI, null, "Settle");
        settle.onClick.AddListener(() => settler.OnAction(settle));
        settler.SettleBtn = settle.gameObject;
        // GameManager receives this list, in this order, through its prefabs field.
        units = new List<LocalUnit> { settler, Unit<Warrior>("Warrior", Stats(new[] { "Bronze Working" }, new[] { lumberjack }, 1, 2)) };
        networkUnit = Add<NetworkUnit>("NetworkUnit", prefabs).gameObject;

        PlayerController player = Add<PlayerController>("LocalPlayer", prefabs);
        player.cloudPrefab = Add<Cloud>("Cloud", prefabs);
        player.cloudPrefab.gameObject.AddComponent<MeshRenderer>();
        // The permission dialog starts hidden; No only hides it, while Yes gets no listener here.
        player.PermissionMenu = Obj("PermissionMenu", player.transform, false);
        player.PermissionText = Label("PermissionText", player.PermissionMenu.transform);
        player.PermissionYes = Btn("YesBtn", player.PermissionMenu.transform, null, "Yes");
        Btn("NoBtn", player.PermissionMenu.transform, () => player.PermissionMenu.SetActive(false), "No");
        localPlayer = player.gameObject;
        networkPlayer = Obj("NetworkPlayer", prefabs);

        InfoSignHandler sign = Add<InfoSignHandler>("InfoSign", prefabs);
        sign.verticalSpeed = 1;
        sign.verticalOffset = 0.1f;
        sign.rotationSpeed = 0.5f;
        Add<SpriteRenderer>("Icon", Obj("Pivot", sign.transform).transform);
        infoSign = sign.gameObject;
        tileFrame = Model("TileFrame", prefabs);
        modificationButton = Btn("ModificationBtn", prefabs).gameObject;
        Add<Image>("Icon", modificationButton.transform);
        coin = Add<CoinHandler>("Coin", prefabs).gameObject;
        Model("Model", coin.transform).AddComponent<Rotate>().rpm = 60;

        PlayerLobbyManager item = Add<PlayerLobbyManager>("PlayerLobbyItem", prefabs);
        item.gameObject.AddComponent<Image>();
        // These fields are set by name through reflection; if a name no longer matches, GetField
        // returns null and the SetValue call throws.
        Set(item, "usernameLabel", Label("Username", item.transform));
        Set(item, "colorImage", item.GetComponent<Image>());
        Set(item, "readyLabel", Label("Ready", item.transform));
        lobbyItem = item.gameObject;
    }

    static LanguagePack Pack(string name, string texts)
    {
        LanguagePack pack = Asset<LanguagePack>(name);
        // Split gives one text per '|', and part i goes to the i-th public field that GetFields
        // returns, so the string needs at least as many parts as LanguagePack has public fields.
        string[] text = texts.Split('|');
        FieldInfo[] fields = typeof(LanguagePack).GetFields();
        for (int i = 0; i < fields.Length; i++)
            fields[i].SetValue(pack, text[i]);
        return pack;
    }

    static Technology Tech(string name, int cost)
    {
        Technology tech = Asset<Technology>(name);
        tech.cost = cost;
        return tech;
    }

    static Tile NewTile(string name, bool standable, int coinsPerTurn, float countPerHoundred)
    {
        Tile tile = Asset<Tile>(name);
        // Each tile gets its own placeholder model under the prefab root, named like the tile.
        tile.tilePrefab = Model(name, prefabs);
        tile.standable = standable;
        tile.productionCoinsPerTurn = coinsPerTurn;
        tile.countPerHoundred = countPerHoundred;
        // An empty modifications array lets Init loop over it without a null check; the forest
        // replaces it afterwards.
        tile.modifications = new Tile[0];
        return tile;
    }

    static UnitStats Stats(string[] technologies, Tile[] buildings, int moves, int cost)
    {
        UnitStats stats = Asset<UnitStats>("Stats");
        stats.requiredTechnologies = technologies.ToList();
        stats.requiredBuildings = buildings.ToList();
        // fpt and movesPerTurn both start at the same move count.
        stats.fpt = stats.movesPerTurn = moves;
        stats.cost = cost;
        return stats;
    }

    // A unit: child 0 its model with two materials (the second takes the player colour), child 1 its UI canvas.
    static T Unit<T>(string name, UnitStats stats) where T : LocalUnit
    {
        T unit = Add<T>(name, prefabs);
        unit.stats = stats;
        unit.icon = blankSprite;
        unit.cameraTarget = true;
        Model("Model", unit.transform, 2);
        unit.UI = Add<Canvas>("UI", unit.transform).transform;
        return unit;
    }

    // The village: child 0 its model, child 1 its UI canvas (General labels, Build menu, research menu).
    static GameObject VillagePrefab()
    {
        VillageController village = Add<VillageController>("Village", prefabs);
        Model("Model", village.transform);
        Transform ui = Add<Canvas>("UI", village.transform).transform;
        village.General = Obj("General", ui).transform;
        foreach (string name in new[] { "Citizens", "Production", "PerTurn" })
            Label(name, village.General);
        // The build menu starts hidden; BuildBtn shows it and CloseBuildBtn hides it again.
        village.BuildMenu = Obj("BuildMenu", ui, false).transform;
        Obj("Content", Obj("Viewport", village.BuildMenu).transform);
        Btn("CloseBuildBtn", village.BuildMenu, () => village.BuildMenu.gameObject.SetActive(false), "Close");
        village.BuildBtn = Btn("BuildBtn", ui, () => village.BuildMenu.gameObject.SetActive(true), "Build").transform;

        // The unit menu item is a separate prefab under the root, not a child of the village, and
        // it starts non-interactable; its label is the Label child that Btn made.
        UnitMenuItemHandler item = Btn("UnitMenuItem", prefabs).gameObject.AddComponent<UnitMenuItemHandler>();
        item.GetComponent<Button>().interactable = false;
        item.label = LabelOf(item.GetComponent<Button>());
        item.icon = Add<Image>("Icon", item.transform);
        item.coinLabel = Label("Coins", item.transform);
        village.UnitMenuItemPrefab = item.gameObject;

        ResearchMenu menu = Obj("ResearchMenu", ui, false).AddComponent<ResearchMenu>();
        // The arrow image is kept both as the menu's prefab and in the static arrow field.
        menu.arrowPrefab = arrow = Add<Image>("Arrow", prefabs).gameObject;
        Btn("ResearchBtn", ui, () => menu.gameObject.SetActive(true), "Research");
        Btn("CloseResearchBtn", menu.transform, () => menu.gameObject.SetActive(false), "Close");
        Transform content = Obj("Content", Obj("Viewport", menu.transform).transform).transform;
        ResearchNodeHandler previous = null;
        foreach (Technology tech in technologies)
        {
            ResearchNodeHandler node = Btn(tech.name, content, null, tech.name).gameObject.AddComponent<ResearchNodeHandler>();
            node.technologyName = tech.name;
            // Nodes form a chain: with Agriculture, Woodcutting and Bronze Working, the first has
            // no previous node and each later one points to the node before it, placed at x 0, 100
            // and 200.
            node.previous = previous == null ? new List<ResearchNodeHandler>() : new List<ResearchNodeHandler> { previous };
            node.CostText = Label("Cost", node.transform);
            node.transform.localPosition = new Vector3(technologies.IndexOf(tech) * 100, 0, 0);
            previous = node;
        }
        return village.gameObject;
    }
}
