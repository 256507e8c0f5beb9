/*
 * Drives one button in the research tree. Awake draws an arrow from each prerequisite node, builds
 * the researched colour set, looks up the Technology by name, routes clicks through a confirmation
 * menu to Research, and subscribes to GameManager.OnResearch. Start fetches the village from the
 * ResearchMenu and runs a first refresh. Each later OnResearch event runs OnNewResearch again.
 * That method colours and enables the button once the technology is researched. Before that, it
 * enables the button only when every prerequisite is met and the village can pay.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ResearchNodeHandler : MonoBehaviour
{

    private bool start;
    public List<ResearchNodeHandler> previous;
    public string technologyName;
    Technology technology;
    public TextMeshProUGUI CostText;
    TextMeshProUGUI label;
    Button button;
    ColorBlock researchedColors;
    [SerializeField] private Color researchedColor = new Color(68 / 255f, 198 / 255f, 176 / 255f);
    private List<GameObject> arrows = new List<GameObject>();

    VillageController village;

    private void Awake()
    {
        

        button = GetComponent<Button>();

        // A node with no prerequisites is a start node. OnNewResearch returns at once for it, so
        // its button stays non-interactable as Awake leaves it, and other nodes count it as met.
        if(previous.Count == 0) start = true;
        

        for(int i = 0; i<previous.Count; i++)
        {
            //Arrows coordination

            GameObject arrow = Instantiate(GetComponentInParent<ResearchMenu>().arrowPrefab, transform);


            float distance = Vector3.Distance(transform.position, previous[i].transform.position);
            RectTransform rect = arrow.GetComponent<RectTransform>();
            // The arrow width is half the world distance between the two nodes. Nodes 200 units
            // apart give an arrow 100 wide, placed at the halfway offset toward the prerequisite.
            rect.sizeDelta = new Vector2(distance * 0.5f, rect.sizeDelta.y);
            arrow.transform.localPosition = (previous[i].transform.position - transform.position) * 0.5f;



            Vector3 delta = transform.position - previous[i].transform.position;
            // This is the angle in degrees of the vector from the prerequisite to this node. A
            // prerequisite directly to the left gives 0, and one directly below gives 90.
            float rotation = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
            arrow.transform.rotation = Quaternion.AngleAxis(rotation, Vector3.forward);


            arrows.Add(arrow);
        }

        // The button's colours are copied with every state set to researchedColor. The copy is
        // only applied in OnNewResearch, once the technology is researched.
        ColorBlock colors = button.colors;
        colors.normalColor = researchedColor;
        colors.selectedColor = researchedColor;
        colors.pressedColor = researchedColor;
        colors.highlightedColor = researchedColor;
        researchedColors = colors;

        label = GetComponentInChildren<TextMeshProUGUI>();

        technology = Technology.ByName(technologyName);

 
        // A click only opens the player's permission menu with the name and cost. Research runs
        // only if the player confirms.
        button.onClick.AddListener(() => GameManager.instance.player.OpenPermissionMenu("Research " + technology.name + " for " + technology.cost + " Production Coins?", () => Research()));


        button.interactable = false;
        // Subscribed here and removed in OnDestroy.
        GameManager.instance.OnResearch += OnNewResearch;
    }

    private void Start()
    {
        // The village is read in Start, not Awake. OnNewResearch compares its productionCoins with
        // the cost, so it must not be called before this line.
        village = transform.parent.parent.parent.GetComponentInParent<ResearchMenu>().village; 
        OnNewResearch();


        if (technology != null)
            CostText.text = technology.cost.ToString();
    }




    public void Research()
    {
        GameManager.instance.player.Research(technology, village);
    }

    public void OnNewResearch()
    {

        if (start) return;

        if (GameManager.instance.player.IsResearched(technology))
        {
            SetColorBlock(researchedColors);
            button.interactable = true;
        }
        else
        {
            bool researchable = true;
            foreach (var item in previous)
            {
                // A prerequisite counts as met when it is researched or is a start node. The first
                // prerequisite that is neither blocks research.
                if (GameManager.instance.player.IsResearched(item.technology))
                {
                    continue;
                }
                else if (!item.start)
                {
                    researchable = false;
                    break;
                }
            }


            // An unresearched node is enabled only if it is researchable and the village holds at
            // least the cost. With a cost of 5, 5 coins enable the button and 4 do not.
            button.interactable = false;
            if (researchable && village.productionCoins >= technology.cost)
                button.interactable = true;
        }

    }

    void SetColorBlock(ColorBlock colors)
    {
        button.colors = colors;
    }


    private void OnValidate()
    {
        label = GetComponentInChildren<TextMeshProUGUI>();
        // OnValidate runs in the editor. It fills an empty label with the GameObject's name so
        // each node shows something before its text is written.
        if (label.text == string.Empty)
        {
            label.text = transform.name;
        }
    }

    private void OnDestroy()
    {
        // The arrows were instantiated as children in Awake and are destroyed here one by one.
        for(int i = 0; i<arrows.Count; i++)
            Destroy(arrows[i]);
        GameManager.instance.OnResearch -= OnNewResearch;
    }
}
