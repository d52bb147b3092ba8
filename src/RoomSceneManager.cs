/*
 * Handles interactions in the room scene. Before CanLeave, the object must be in allBoxes, and its
 * index chooses the furniture SwitchModeManager builds. After CanLeave, any interaction loads
 * nextScene, or, when it is "final", shows the final panel and frees the cursor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

public class RoomSceneManager : MonoBehaviour, ISceneManager
{
    /// <summary>
    /// The same index is passed to SwitchModeManager, which uses it for allBuildingObjects and
    /// furnitureImges, so the orders must line up.
    /// </summary>
    [SerializeField] private GameObject[] allBoxes;
    [SerializeField] private string nextScene = "Storage";

    [SerializeField] private SwitchModeManager switchModeManager;
    [SerializeField] private GameObject door;

    [SerializeField] private Image interactText;
    [SerializeField] private Sprite doorText;

    private bool canLeave;

    [SerializeField] private GameObject final;


    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void OnInteract(GameObject interactObj)
    {
        // Before CanLeave, any object not in allBoxes logs an error and is ignored.
        if(!canLeave)
        {
            int curObjIndex = Array.IndexOf(allBoxes, interactObj);
            if (curObjIndex == -1)
            {
                Debug.LogError("No object in boxes array");
                Debug.Log(interactObj.name);
                return;
            }
            // Hiding the box takes it out of later interactions.
            interactObj.SetActive(false);
            switchModeManager.GoToBuildingMode(curObjIndex);
        }
        else
        {
            // After CanLeave, every interaction target, not just the door, leads to NextScene.
            NextScene();
        }

    }

    public void CanLeave()
    {
        canLeave = true;
        // Enabling the door's BoxCollider lets raycasts hit it from now on.
        door.GetComponent<BoxCollider>().enabled = true;
        interactText.sprite = doorText;
    }

    public void NextScene()
    {
        if (nextScene == "final")
        {
            final.SetActive(true);
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            // Loads the scene asynchronously in the default single mode, which replaces the
            // current scene.
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(nextScene);
        }
    }
}
