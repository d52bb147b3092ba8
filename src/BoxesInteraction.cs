/*
 * Casts a ray from the camera each frame against the "Boxes" layer. It outlines the box it hits,
 * floats a prompt between that box and the camera, and passes the box to the scene manager when E
 * is pressed. Update runs CheckInteraction before reading the key, so a press acts on the box hit
 * in that same frame.
 */
using UnityEngine;

public class BoxesInteraction : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector as a plain MonoBehaviour and cast to ISceneManager in Start. If the
    /// component does not implement the interface, only an error is logged.
    /// </summary>
    [SerializeField] private MonoBehaviour sceneManagerScript;
    private ISceneManager sceneManager;

    [SerializeField] private float interactDistance = 5f; 
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject interactionUI;
    private GameObject currentInteraction;
    /// <summary>
    /// Distance in world units from the box toward the camera at which the prompt is placed.
    /// </summary>
    private float uiOffset = 1.2f;

    private LayerMask interactableArea;

    private void Start()
    {
        interactableArea = LayerMask.GetMask("Boxes");

        sceneManager = sceneManagerScript as ISceneManager;
        if (sceneManager == null && sceneManagerScript != null)
        {
            Debug.LogError("Does not implement ISceneManager!");
        }
    }

    private void Update()
    {
        CheckInteraction();

        if (Input.GetKeyDown(KeyCode.E) && currentInteraction != null)
        {
            sceneManager.OnInteract(currentInteraction);
        }
    }

    private void CheckInteraction()
    {
        Ray ray = new Ray(cam.transform.position, cam.transform.forward);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, interactDistance, interactableArea))
        {
            ShowInteractionUI(hit.collider.gameObject);
            // The outline and the current box change only when the ray hits a different object.
            // The prompt is repositioned on every hit, so it follows the camera.
            if (currentInteraction != hit.collider.gameObject)
            {
                // ShowInteractionUI has already run for this hit, so when the ray moves straight
                // from one box to another, clearing hides the prompt until the next frame's hit
                // shows it again.
                ClearCurrentInteraction();
                NewCurrentInteraction(hit.collider.gameObject);
            }
        }
        else
        {
            ClearCurrentInteraction();
        }
    }

    private void NewCurrentInteraction(GameObject hit)
    {
        currentInteraction = hit;
        // Requires an Outline component on each object the Boxes ray can hit.
        hit.GetComponent<Outline>().enabled = true;
        Debug.Log("new");
    }

    private void ClearCurrentInteraction()
    {
        if (currentInteraction != null)
        {
            currentInteraction.GetComponent<Outline>().enabled = false;
            currentInteraction = null;
            Debug.Log("clear");
            HideInteractionUI();
        }
    }

    private void ShowInteractionUI(GameObject target)
    {
        if (interactionUI == null) return;

        Vector3 targetPosition = target.transform.position;
        Vector3 cameraPosition = cam.transform.position;

        Vector3 direction = (cameraPosition - targetPosition).normalized;
        // Example: a box 3 units from the camera gets the prompt 1.2 units along the line toward
        // the camera, 1.8 units from it.
        interactionUI.transform.position = targetPosition + direction * uiOffset;

        interactionUI.transform.LookAt(cam.transform);
        // LookAt aims the prompt's forward axis at the camera, and the half turn about Y then
        // points that axis directly away from it.
        interactionUI.transform.Rotate(0, 180f, 0);

        interactionUI.SetActive(true);
    }

    private void HideInteractionUI()
    {
        if (interactionUI != null)
        {
            interactionUI.SetActive(false);
        }
    }

}
