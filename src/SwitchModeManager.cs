/*
 * Switches between walking and building. GoToBuildingMode hides the player and the listed scene
 * objects, shows the building camera, the interface and the furniture at the given index, and
 * frees the cursor. ReturnToMainMode reverses this and reveals that furniture's progress object if
 * the last build succeeded. Once every furniture is finished or failed, it asks MainMenu for the
 * result screen.
 */
using UnityEngine;

public class SwitchModeManager : MonoBehaviour
{
    [SerializeField] private MainMenu mainMenu;

    [SerializeField] private GameObject[] allBuildingObjects;
    /// <summary>
    /// -1 when no build is active. ReturnToMainMode indexes arrays with it, so it must follow
    /// GoToBuildingMode.
    /// </summary>
    private int curBuildingIndex = -1;

    [SerializeField] private GameObject player;
    [SerializeField] private GameObject buildingCamera;
    [SerializeField] private GameObject buildingInterface;

    [SerializeField] private GameObject[] progressObjects;
    [SerializeField] private GameObject[] objectsToSwitchActive;

    [SerializeField] private UnityEngine.UI.Image instructionImage;
    [SerializeField] private Sprite[] furnitureImges;

    [SerializeField] private BuildingProcessManager buildManager;

    private int allFurnitureCount;

    void Awake()
    {
        // Total number of builds, used for the end-of-game check.
        allFurnitureCount = allBuildingObjects.Length;
    }
    public void GoToBuildingMode(int index)
    {
        curBuildingIndex = index;

        player.SetActive(false);
        buildingCamera.SetActive(true);

        allBuildingObjects[curBuildingIndex].SetActive(true);

        buildingInterface.SetActive(true);

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        foreach (var obj in objectsToSwitchActive)
        {
            obj.SetActive(false);
        }

        // furnitureImges is indexed in the same order as allBuildingObjects.
        instructionImage.sprite = furnitureImges[curBuildingIndex];

    }


    public void ReturnToMainMode()
    {

        player.SetActive(true);
        buildingCamera.SetActive(false);

        allBuildingObjects[curBuildingIndex].SetActive(false);

        buildingInterface.SetActive(false);
        
        foreach (var obj in objectsToSwitchActive)
        {
            obj.SetActive(true);
        }

        if(buildManager.wasLastSuccess)
        {
            progressObjects[curBuildingIndex].SetActive(true);
        }
        // Example: with 4 objects, the finish screen appears once successes plus failures reach 4,
        // and it shows success when at most one build failed.
        if (buildManager.failedFurniture + buildManager.successFurniture >= allFurnitureCount)
        {
            mainMenu.ShowFinish(buildManager.failedFurniture <= 1);
        }
        else
        {
            // The cursor is locked again only when no finish screen is shown; ShowFinish leaves it
            // free.
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        curBuildingIndex = -1;
    }
}
