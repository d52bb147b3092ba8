/*
 * Scales the object in proportion to its distance from the camera each frame, so it keeps about
 * the same size on screen. Example: baseScale 0.1 at 5 units gives a scale of 0.5.
 */
using UnityEngine;

public class SimpleConstantSize : MonoBehaviour
{
    [SerializeField] private float baseScale = 0.1f;
    [SerializeField] private Camera cam;

    void Update()
    {
        float distance = Vector3.Distance(transform.position, cam.transform.position);
        transform.localScale = Vector3.one * baseScale * distance;
    }
}
