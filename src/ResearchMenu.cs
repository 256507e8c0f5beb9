/*
 * Holds arrowPrefab and, in Awake, finds the VillageController on this object or one of its
 * parents.
 */
using UnityEngine;

public class ResearchMenu : MonoBehaviour
{
    public GameObject arrowPrefab;
    [HideInInspector] public VillageController village;

    private void Awake()
    {
        village = GetComponentInParent<VillageController>();
    }
}
