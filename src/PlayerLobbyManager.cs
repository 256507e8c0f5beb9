/*
 * Shows one lobby player. Setting ID or Username rewrites the label as "ID. name", the colour is
 * stored only in the image, and Ready either shows the localized ready text or clears the label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// One entry of the lobby list.
public class PlayerLobbyManager : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI usernameLabel = null;
    [SerializeField] Image colorImage = null;
    [SerializeField] TextMeshProUGUI readyLabel = null;

    int _id;
    string _username;
    bool _ready;

    public int ID
    {
        get { return _id; }
        set { _id = value; ShowName(); }
    }

    public string Username
    {
        get { return _username; }
        set { _username = value; ShowName(); }
    }

    // Kept in the image, so the prefab's colour is the default.
    public Color Color
    {
        get { return colorImage.color; }
        set { colorImage.color = value; }
    }

    public bool Ready
    {
        get { return _ready; }
        set
        {
            _ready = value;
            readyLabel.text = value ? Localization.selected.Ready : "";
        }
    }

    void ShowName()
    {
        // Both setters call this, so while only one value is set the other shows its default; for
        // example, ID 2 with no name yet gives "2. ".
        usernameLabel.text = _id + ". " + _username;
    }
}
