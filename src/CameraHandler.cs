using UnityEngine;

// On the main camera: follows the target, keeping the starting position as offset.
public class CameraHandler : MonoBehaviour
{
    public Transform target;
    Vector3 offset;

    private void Start()
    {
        offset = transform.position;
    }

    private void Update()
    {
        if (target != null)
            transform.position = target.position + offset;
    }
}
