/*
 * Animates the first child of this object as a floating sign: it bobs from -verticalOffset to
 * +verticalOffset and back and spins continuously around the world up axis. Each speed is
 * converted to a duration as 1/speed seconds, so 0.5 gives 2 seconds.
 */
using UnityEngine;

public class InfoSignHandler : MonoBehaviour
{
    public float verticalSpeed;
    public float verticalOffset;
    public float rotationSpeed;

    Transform parent;

    private void Start()
    {
        parent = transform.GetChild(0);
        parent.localPosition = new Vector3(0, -verticalOffset, 0);
        
        LeanTween.moveLocalY(parent.gameObject, verticalOffset, 1/verticalSpeed).setEaseInOutCubic().setLoopPingPong();
        LeanTween.rotateAround(parent.gameObject, Vector3.up, 360, 1/rotationSpeed).setLoopClamp(); //rotate
    }
}
