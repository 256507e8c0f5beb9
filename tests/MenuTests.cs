/*
 * Starts the game at its main menu and checks that labels follow the selected language pack. It
 * also checks that the menu buttons open their panels, the Settings scene and quit, and that
 * Settings applies language and resolution before unloading itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void MainMenuIsLabelledFromTheSelectedPack()
    {
        using var play = new Play();
        Assert.Equal("Join Game", Play.Text("JoinGameBtn"));
        // The address field is labelled with the legacy UI Text, not TMP_Text.
        Assert.Equal("IP Address", MainMenuManager.instance.ipAdress.GetComponentInChildren<UnityEngine.UI.Text>().text);

        // Packs are chosen by name whatever the case; an unknown name keeps the choice.
        Localization.SelectLanguage("deutsch");
        Localization.SelectLanguage("Klingon");
        // Selecting a pack doesn't relabel the open menu; UpdateUI does, so Deutsch, pack 1,
        // shows.
        MainMenuManager.instance.UpdateUI();
        Assert.Equal("Spiel beitreten", Play.Text("JoinGameBtn"));
        Assert.Equal(1, Localization.ID());
    }

    [Fact]
    public void MainMenuButtonsOpenPanelsSettingsAndQuit()
    {
        using var play = new Play();
        play.Do("click JoinGameBtn");
        Assert.True(MainMenuManager.instance.JoinServerMenu.activeSelf);
        Assert.False(MainMenuManager.instance.MainMenu.activeSelf);
        play.Do("key Cancel");
        Assert.True(MainMenuManager.instance.MainMenu.activeSelf);
        play.Do("click SettingsBtn");
        Assert.Equal("Settings", SceneManager.GetSceneAt(1).name);
        play.Do("click ExitBtn");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void SettingsRelabelAppliesResolutionAndGoesBack()
    {
        using var play = new Play();
        play.Do("click SettingsBtn", "pick LanguageDropdown Deutsch");
        Assert.Equal("Einstellungen", Play.Text("Title"));
        Assert.Equal("Zurueck", Play.Text("BackBtn"));
        // Picking a language in Settings also relabels the main menu scene underneath.
        Assert.Equal("Spiel beitreten", Play.Text("JoinGameBtn"));
        play.Do("pick ResolutionDropdown 1280x720", "click FullscreenToggle", "click ApplyBtn");
        Assert.Contains("Resolution set to 1280x720, fullscreen True", play.output.ToString());
        play.Do("click BackBtn");
        // Back unloads Settings, leaving the menu scene alone.
        Assert.Equal(1, SceneManager.sceneCount);
    }
}
