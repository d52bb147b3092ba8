using UnityEngine;

/// <summary>
/// Holds a start time and a paused flag as private state.
/// </summary>
public class Stopwatch : MonoBehaviour
{
    private float startTime;
    private bool isPaused;



    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
