/*
 * Spins the object endlessly around its local x axis, making one full turn every 60/rpm seconds.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    
    public float rpm;

    void Start()
    {
        LeanTween.rotateAroundLocal(gameObject, Vector3.right, -360f, 60f/rpm ).setLoopClamp();
    }

    
}
