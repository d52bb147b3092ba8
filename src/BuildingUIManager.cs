using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The building interface's progress bar and finish screens. Each finish screen holds the button that
/// takes the player back to the room.
/// </summary>
public class BuildingUIManager : MonoBehaviour
{
    [SerializeField] private Image progressImage;
    [SerializeField] private GameObject successScreen;
    [SerializeField] private GameObject failureScreen;

    public void ResetAll()
    {
        progressImage.fillAmount = 0;
        successScreen.SetActive(false);
        failureScreen.SetActive(false);
    }

    /// <summary>
    /// The fraction of the parts placed, from 0 to 1.
    /// </summary>
    public void UpdateScore(float fraction)
    {
        progressImage.fillAmount = fraction;
    }

    public void FinishScreen(bool success)
    {
        if (success)
        {
            successScreen.SetActive(true);
        }
        else
        {
            failureScreen.SetActive(true);
        }
    }
}
