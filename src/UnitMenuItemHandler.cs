/*
 * Shows one unit entry in a village's build menu. Assigning unit fills the icon, name and cost. It
 * also wires the button to buy that unit from the enclosing VillageController and then hide the
 * build menu. interactable copies its value into the Button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UnitMenuItemHandler : MonoBehaviour
{
    bool _interactable;
    public bool interactable
    {
        get
        {
            return _interactable;
        }
        set
        {
            _interactable = value;
            button.interactable = _interactable;
        }
    }

    LocalUnit _unit;
    public LocalUnit unit
    {
        get
        {
            return _unit;
        }
        set
        {
            // The button is only fetched here, so unit must be assigned before interactable is
            // set. Each assignment adds two more listeners.
            button = GetComponent<Button>();
            village = transform.parent.parent.parent.parent.parent.GetComponentInParent<VillageController>();

            _unit = value;
            icon.sprite = _unit.icon;
            label.text = _unit.name;
            coinLabel.text = _unit.stats.cost.ToString();

            button.onClick.AddListener(() => village.BuyUnit(_unit));
            button.onClick.AddListener(() => village.BuildMenu.gameObject.SetActive(false));
        }
    }

    public Image icon;
    public TextMeshProUGUI label;
    public TextMeshProUGUI coinLabel;

    VillageController village;
    Button button;


}
