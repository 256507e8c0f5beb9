// The four scenes, built as objects named and ordered as the scripts look them up, their buttons wired as the
// scenes wire them: 0 MainMenu, 1 GameScene, 2 Lobby, 3 Settings.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Program
{
    static void MainMenuScene()
    {
        // Every scene object is created at the root with parent null; NewGameBtn and HostGameBtn
        // get no listener here.
        MainMenuManager manager = Add<MainMenuManager>("MainMenuManager", null);
        Add<Localization>("Localization", null).languages = languages.ToList();
        Add<SteamScript>("SteamScript", null);
        Transform canvas = Add<Canvas>("Canvas", null).transform;
        manager.MainMenu = Obj("MainMenu", canvas);
        Transform menu = manager.MainMenu.transform;
        Btn("NewGameBtn", menu);
        Btn("HostGameBtn", menu);
        Btn("JoinGameBtn", menu, manager.OpenJoinServerMenu);
        Btn("ExitBtn", menu, manager.Exit);
        Btn("SettingsBtn", menu, manager.OpenSettings);
        // The join menu starts hidden; Client.Start later splits ipAdress's text as host or
        // host:port, and WelcomeReceived sends the username's text.
        manager.JoinServerMenu = Obj("JoinServerMenu", canvas, false);
        manager.ipAdress = Field("IpInputField", manager.JoinServerMenu.transform);
        manager.username = Field("UsernameInputField", manager.JoinServerMenu.transform);
        Btn("ConnectBtn", manager.JoinServerMenu.transform, manager.JoinServer);
    }

    // An input field whose first Text child is its placeholder.
    static InputField Field(string name, Transform parent)
    {
        InputField field = Add<InputField>(name, parent);
        Add<Text>("Placeholder", field.transform);
        return field;
    }

    static void LobbyScene()
    {
        ServerLobbyManager lobby = Add<ServerLobbyManager>("ServerLobbyManager", null);
        // Client's Start reads MainMenuManager.instance's address field, so that instance must be
        // set when the lobby loads.
        Add<Client>("Client", null);
        Transform canvas = Add<Canvas>("LobbyCanvas", null).transform;
        lobby.Title = Label("Title", canvas);
        lobby.PlayerList = Obj("PlayerList", canvas).transform;
        lobby.PlayerLobbyItemPrefab = lobbyItem;
        lobby.ReadyButton = Btn("ReadyButton", canvas, lobby.ReadyButtonClicked).gameObject;
        lobby.NewColorLabel = LabelOf(Btn("NewColorBtn", canvas, lobby.NewRandomColor));
        // Player 1 generates the match map from this shared prefab when its welcome packet
        // arrives.
        lobby.MapPrefab = mapPrefab;
    }

    static void GameScene()
    {
        GameManager game = Add<GameManager>("GameManager", null);
        game.map = Add<MapController>("Map", null);
        // The scene's map uses the same Plains asset as the map prefab, so Init numbers the tiles
        // the same way here as in Generate, and received ids resolve to the same tiles.
        game.map.bioms = new List<Biom> { plains };
        Set(game, "networkUnit", networkUnit);
        // Private fields are set by name; ToList hands GameManager new lists rather than the
        // static ones.
        Set(game, "prefabs", units.ToList());
        Set(game, "_technologies", technologies.ToList());
        game.LocalPlayerPrefab = localPlayer;
        game.NetworkPlayerPrefab = networkPlayer;
        game.InfoSign = infoSign;
        game.TileFrame = tileFrame;
        game.ButtonPrefab = modificationButton;
        game.CoinPrefab = coin;
        Camera camera = Add<Camera>("Main Camera", null);
        // CameraHandler.Start takes this position as its offset, so a target at (3, 0, 4) puts the
        // camera at (11, 10, 9).
        camera.transform.position = new Vector3(8, 10, 5);
        camera.gameObject.AddComponent<CameraHandler>();

        GlobalUIHandler ui = Add<GlobalUIHandler>("GlobalUI", null);
        ui.gameObject.AddComponent<Canvas>();
        game.GlobalUI = ui;
        Set(ui, "turnInfo", Label("TurnInfo", ui.transform));
        // Clicking runs NextTurnButtonClicked and then the scale tween, in the order the listeners
        // were added.
        Button endTurn = Btn("EndTurnBtn", ui.transform, game.NextTurnButtonClicked, "End Turn");
        TweanHandler tween = endTurn.gameObject.AddComponent<TweanHandler>();
        endTurn.onClick.AddListener(() => tween.ScaleInOut());
        ui.TurnButton = endTurn.gameObject;
        // The pause menu starts hidden; the labels of its three buttons are stored by private
        // field name for the UI handler.
        ui.pauseMenu = Obj("PauseMenu", ui.transform, false);
        Transform pause = ui.pauseMenu.transform;
        Set(ui, "PauseTitle", Label("PauseTitle", pause));
        Set(ui, "PauseContinueLabel", LabelOf(Btn("ContinueBtn", pause, ui.Continue)));
        Set(ui, "PauseSettingsLabel", LabelOf(Btn("SettingsBtn", pause, ui.Settings)));
        Set(ui, "PauseQuitLabel", LabelOf(Btn("ExitBtn", pause, ui.Exit)));
        // The resource panel starts hidden, with an empty Buttons container.
        ui.RecourceUI = Obj("RecourceUI", ui.transform, false);
        Obj("Buttons", ui.RecourceUI.transform);
    }

    static void SettingsScene()
    {
        SettingsManager settings = Add<SettingsManager>("SettingsManager", null);
        Transform canvas = Add<Canvas>("SettingsCanvas", null).transform;
        settings.Title = Label("Title", canvas);
        settings.LanguageDropdown = Dropdown("LanguageDropdown", canvas, languages.Select(l => l.name).ToArray());
        // The listener ignores the chosen index and just calls ChangeLanguage.
        settings.LanguageDropdown.onValueChanged.AddListener(i => settings.ChangeLanguage());
        settings.ResolutionLabel = Label("ResolutionLabel", canvas);
        // The resolution options are three fixed strings, and the first is the caption at start.
        settings.ResolutionDropdown = Dropdown("ResolutionDropdown", canvas, "1920x1080", "1280x720", "800x600");
        settings.FullscreenLabel = Label("FullscreenLabel", canvas);
        settings.FullscreenToggle = Add<Toggle>("FullscreenToggle", canvas);
        settings.MusicLabel = Label("MusicLabel", canvas);
        settings.SoundEffectsLabel = Label("SoundEffectsLabel", canvas);
        settings.ApplyLabel = LabelOf(Btn("ApplyBtn", canvas, settings.ApplyResolution));
        settings.ControlsLabel = LabelOf(Btn("ControlsBtn", canvas, settings.Controls));
        settings.AdvancedLabel = LabelOf(Btn("AdvancedBtn", canvas, settings.Advanced));
        settings.BackLabel = LabelOf(Btn("BackBtn", canvas, settings.Back));
    }

    static TMP_Dropdown Dropdown(string name, Transform parent, params string[] options)
    {
        TMP_Dropdown dropdown = Add<TMP_Dropdown>(name, parent);
        dropdown.options = options.Select(o => new TMP_Dropdown.OptionData(o)).ToList();
        // The caption starts with the first option, so every call needs at least one option, or
        // options[0] throws.
        dropdown.captionText = Label("Caption", dropdown.transform, options[0]);
        return dropdown;
    }
}
