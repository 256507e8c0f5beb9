using UnityEngine;

// Fog over one tile.
public class Cloud : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(false);
    }
}
