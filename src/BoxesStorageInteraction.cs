/*
 * Does the same camera-ray prompt as for boxes, adapted for a storage scene. While isCarrying is
 * set, the first ray tests only the "carryingBoxes" layer; otherwise it tests "Boxes". If that ray
 * misses, a second ray tries the "screen" layer. The object hit becomes the current interaction:
 * its Outline is turned on if it has one, and the prompt's icon is chosen from its tag. Pressing E
 * in Update hands the current interaction to the scene manager. isCarrying is public and this
 * class never writes it.
 */
using UnityEngine;

public class BoxesStorageInteraction : MonoBehaviour
{
    [SerializeField] private MonoBehaviour sceneManagerScript;
    private ISceneManager sceneManager;

    [SerializeField] private float interactDistance = 5f; 
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject interactionUI;
    [SerializeField] private UnityEngine.UI.Image interactionImg;

    private GameObject currentInteraction;
    private float uiOffset = 1.2f;

    private LayerMask interactableBoxArea;
    private LayerMask carryingBoxArea;
    private LayerMask interactableScreen;

    /// <summary>
    /// Chooses the layer for the first ray: false uses "Boxes", true uses "carryingBoxes".
    /// </summary>
    public bool isCarrying;

    [SerializeField] private Sprite takeInteractionImg;
    [SerializeField] private Sprite placeInteractionImg;
    [SerializeField] private Sprite loadInteractionImg;
    /// <summary>
    /// Icons are chosen by tag: Shelf gets place, Truck gets load, Screen gets watch, and any other
    /// tag gets take.
    /// </summary>
    [SerializeField] private Sprite watchImg;

    private void Start()
    {
        interactableBoxArea = LayerMask.GetMask("Boxes");
        carryingBoxArea = LayerMask.GetMask("carryingBoxes");
        interactableScreen = LayerMask.GetMask("screen");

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


        if (isCarrying)
        {
            // The return value is not read. On a miss, hit stays default with a null collider,
            // which the test below treats as a miss.
            Physics.Raycast(ray, out hit, interactDistance, carryingBoxArea);
        }
        else
        {
            Physics.Raycast(ray, out hit, interactDistance, interactableBoxArea);
        }

        if (hit.collider != null)
        {
            ShowInteractionUI(hit.collider.gameObject);
            if (currentInteraction != hit.collider.gameObject)
            {
                ClearCurrentInteraction();
                NewCurrentInteraction(hit.collider.gameObject);
            }
        }
        else
        {
            // The screen is tried only after the box layer misses. So a box anywhere along the ray
            // within range wins over a screen, even one nearer the camera.
            Physics.Raycast(ray, out hit, interactDistance, interactableScreen);
            if (hit.collider != null)
            {
                ShowInteractionUI(hit.collider.gameObject);
                if (currentInteraction != hit.collider.gameObject)
                {
                    ClearCurrentInteraction();
                    NewCurrentInteraction(hit.collider.gameObject);
                }
            }
            else
            {
                ClearCurrentInteraction();
            }
        }
    }

    private void NewCurrentInteraction(GameObject hit)
    {
        currentInteraction = hit;

        Outline outline;
        // TryGetComponent lets objects without an Outline still become the current interaction;
        // they just get no highlight.
        if (hit.TryGetComponent(out outline))
        {
            outline.enabled = true;
        }
        

        // The icon is set only when a new object becomes current. While the same object stays
        // under the ray, the sprite is left as it is.
        if(hit.CompareTag("Shelf"))
        {
            interactionImg.sprite = placeInteractionImg;
        }
        else if (hit.CompareTag("Truck"))
        {
            interactionImg.sprite = loadInteractionImg;
        }
        else if (hit.CompareTag("Screen"))
        {
            interactionImg.sprite = watchImg;
        }
        else
        {
            // Any tag other than the three above, including Untagged, falls back to the take icon.
            interactionImg.sprite = takeInteractionImg;
        }
        

        Debug.Log("new");
    }

    private void ClearCurrentInteraction()
    {
        if (currentInteraction != null)
        {
            Outline outline;
            if (currentInteraction.TryGetComponent(out outline))
            {
                outline.enabled = false;
            }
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
        // Example: a target 3 units away puts the prompt 1.8 units from the camera on the line
        // between them.
        interactionUI.transform.position = targetPosition + direction * uiOffset;

        interactionUI.transform.LookAt(cam.transform);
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
