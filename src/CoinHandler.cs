/*
 * Tweens the coin to targetPos over duration seconds, then destroys it.
 */
using UnityEngine;

public class CoinHandler : MonoBehaviour
{
    public float duration = 0.5f;
    [HideInInspector] public Vector3 targetPos;

    public void StartMoving()
    {
        LeanTween.move(gameObject, targetPos, duration).setOnComplete(() => Destroy(gameObject));
    }
}
