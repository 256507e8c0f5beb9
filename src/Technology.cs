using UnityEngine;

[CreateAssetMenu(fileName = "Technology", menuName = "Custom/Technology")]
public class Technology : ScriptableObject
{
    public int cost;

    // Null when no technology of GameManager has that name.
    public static Technology ByName(string name)
    {
        foreach (Technology tech in GameManager.instance.technologies)
        {
            if (tech.name == name)
                return tech;
        }
        return null;
    }
}
