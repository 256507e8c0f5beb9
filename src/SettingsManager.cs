/*
 * Drives a settings panel from Localization's selected entry. On start and after each language
 * change, it sets the language dropdown and fills every label, and when MainMenu is the scene at
 * index 0 it also asks MainMenuManager to refresh. ApplyResolution reads width and height from the
 * resolution dropdown's caption text and applies them with the fullscreen toggle. Back unloads the
 * scene with build index 3.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    public TMP_Dropdown LanguageDropdown;
    public TMP_Dropdown ResolutionDropdown;
    public Toggle FullscreenToggle;
    public TextMeshProUGUI Title;
    public TextMeshProUGUI ResolutionLabel;
    public TextMeshProUGUI FullscreenLabel;
    public TextMeshProUGUI ApplyLabel;
    public TextMeshProUGUI MusicLabel;
    public TextMeshProUGUI SoundEffectsLabel;
    public TextMeshProUGUI ControlsLabel;
    public TextMeshProUGUI AdvancedLabel;
    public TextMeshProUGUI BackLabel;

    void Start()
    {
        UpdateUI();
    }

    public void ChangeLanguage()
    {
        Localization.SelectLanguage(LanguageDropdown.captionText.text);
        UpdateUI();
    }

    void UpdateUI()
    {
		// Syncs the dropdown to the selected language's index so the shown option matches the
		// texts below.
		LanguageDropdown.value = Localization.ID();
		Title.text = Localization.selected.Settings;
        ResolutionLabel.text = Localization.selected.Resolution;
        FullscreenLabel.text = Localization.selected.Fullscreen;
        ApplyLabel.text = Localization.selected.Apply;
        MusicLabel.text = Localization.selected.Music;
        SoundEffectsLabel.text = Localization.selected.SoundEffects;
        ControlsLabel.text = Localization.selected.Controls;
        AdvancedLabel.text = Localization.selected.Advanced;
        BackLabel.text = Localization.selected.Back;
		// Only the scene at index 0 is checked, so a MainMenu loaded at another index is not
		// refreshed.
		if (SceneManager.GetSceneAt(0).name == "MainMenu") MainMenuManager.instance.UpdateUI();
	}

    public void ApplyResolution()
    {
        // A caption such as "1920x1080" splits into "1920" and "1080"; a caption without an x
        // leaves one element, so reading index 1 throws.
        string[] resolutionArray = ResolutionDropdown.captionText.text.Split('x');
        Screen.SetResolution(int.Parse(resolutionArray[0]), int.Parse(resolutionArray[1]), FullscreenToggle.isOn);
    }

    public void Controls()
    {

    }

    public void Advanced()
    {

    }

    public void Back()
    {
        SceneManager.UnloadSceneAsync(3);
    }
}
