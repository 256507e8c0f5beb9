/*
 * Animates scale: ScaleInOut pulses to a fraction of the scale recorded in Start and back, and
 * SetScale eases to a uniform scale.
 */
using UnityEngine;

public class TweanHandler : MonoBehaviour
{
    Vector3 initialScale;

    void Start()
    {
        initialScale = transform.localScale;
    }

    public void ScaleInOut(float factor = 0.95f)
    {
        // A factor of 0.95 on scale (1,1,1) shrinks the object to 0.95 over 0.1 s, then returns it
        // over 0.1 s.
        Vector3 scale = initialScale * factor;
        LeanTween.scale(gameObject, scale, 0.1f).setOnComplete(()=>LeanTween.scale(gameObject, initialScale, 0.1f));
    }

    public void SetScale(float scale)
    {
        LeanTween.scale(gameObject, Vector3.one * scale, 0.1f).setEaseInQuint();
    }
}
