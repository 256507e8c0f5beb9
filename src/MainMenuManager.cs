/*
 * Runs the main menu scene. It holds one static instance, swaps between the main and join-server
 * panels, loads the game, lobby and settings scenes, and writes localized labels onto buttons and
 * fields it finds by child name. Cancel always returns to the main panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
    public static MainMenuManager instance;

    public GameObject MainMenu;
    public GameObject JoinServerMenu;

    public UnityEngine.UI.InputField ipAdress;
    public UnityEngine.UI.InputField username;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("Instance already exists, destroying object!");
            // Only this component is destroyed, so the duplicate GameObject stays in the scene.
            Destroy(this);
        }
    }

    private void Start()
    {
        UpdateUI();
    }

    public void NewGame()
    {
        SceneManager.LoadScene("GameScene");
    }

    public void OpenJoinServerMenu()
    {
        MainMenu.SetActive(false);
        JoinServerMenu.SetActive(true);
    }
    public void OpenMainMenu()
    {
        MainMenu.SetActive(true);
        JoinServerMenu.SetActive(false);
    }
    public void JoinServer()
    {
        // Build index 2 is loaded as a replacement for this scene, while settings (index 3) is
        // loaded additively so the menu stays underneath.
        SceneManager.LoadScene(2);
    }

    public void OpenSettings()
    {
        SceneManager.LoadScene(3, LoadSceneMode.Additive);
    }


    public void UpdateUI()
    {
        // Each lookup depends on the exact child object names. Renaming one of them in the scene
        // makes Find return null and this throws.
        MainMenu.transform.Find("NewGameBtn").transform.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Localization.selected.NewGame;
        MainMenu.transform.Find("HostGameBtn").transform.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Localization.selected.HostGame;
        MainMenu.transform.Find("JoinGameBtn").transform.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Localization.selected.JoinGame;
        MainMenu.transform.Find("ExitBtn").transform.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Localization.selected.Exit;

        JoinServerMenu.transform.Find("IpInputField").GetComponentInChildren<UnityEngine.UI.Text>().text = Localization.selected.IpAdress;
        JoinServerMenu.transform.Find("UsernameInputField").GetComponentInChildren<UnityEngine.UI.Text>().text = Localization.selected.Username;
        JoinServerMenu.transform.Find("ConnectBtn").GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Localization.selected.Connect;
    }

    private void Update()
    {
        if(Input.GetButtonDown("Cancel"))
        {
            // Cancel resets the view to the main panel, even when it is already showing.
            OpenMainMenu();
        }
    }



    public void Exit()
    {
        Application.Quit();
    }
}
