/*
 * Keeps one inert copy of the chosen part as a placement preview. SetNewGhost clones the part,
 * paints its renderers with ghostMaterial, and disables its scripts and colliders. ShowGhost and
 * HideGhost toggle the clone, and DestroyGhost removes it. showingGhost makes Show and Hide act
 * only when the state changes.
 */
using UnityEngine;

public class DrawGhost : MonoBehaviour
{
    [SerializeField] private Material ghostMaterial;
    private GameObject currentGhost;

    private bool showingGhost;


    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetNewGhost(GameObject detail)
    {
        Debug.Log("Setting up new ghost");
        // The outline is turned off before cloning so the copy carries a disabled Outline, then
        // turned back on for the original.
        detail.GetComponent<Outline>().enabled = false;
        if (currentGhost != null)
        {
            DestroyGhost();
        }

        currentGhost = Instantiate(detail, detail.transform.position, detail.transform.rotation);
        detail.GetComponent<Outline>().enabled = true;
        // The clone has no parent, so copying the original's world scale into localScale keeps the
        // two the same size.
        currentGhost.transform.localScale = detail.transform.lossyScale;
        // Stays hidden until ShowGhost.
        currentGhost.SetActive(false);

        foreach(Renderer obj in currentGhost.GetComponentsInChildren<Renderer>())
        {
            // Assigning material replaces only the first material slot of each renderer.
            obj.material = ghostMaterial;
        }
        foreach (MonoBehaviour obj in currentGhost.GetComponentsInChildren<MonoBehaviour>())
        {
            // Stops every script on the clone, including its Outline, from running.
            obj.enabled = false;
        }
        foreach (Collider obj in currentGhost.GetComponentsInChildren<Collider>())
        {
            obj.enabled = false;
        }
    }

    

    public void ShowGhost(Vector3 Position)
    {
        // While the ghost is shown, new positions are ignored. It moves only after HideGhost and a
        // later ShowGhost.
        if (showingGhost)
        {
            return;
        }

        Debug.Log("showing ghost");

        if (currentGhost == null)
        {
            Debug.LogWarning("DrawGhost не нашел сетап призрака");
            return;
        }

        showingGhost = true;
        currentGhost.transform.position = Position;
        currentGhost.SetActive(true);
    }

    public void HideGhost()
    {
        if (!showingGhost)
        {
            return;
        }
        showingGhost = false;
        if (currentGhost != null)
        {
            currentGhost.SetActive(false);
        }
    }

    public void DestroyGhost()
    {
        if (currentGhost != null)
        {
            // Destroy takes effect at the end of the frame, so the reference is cleared now and
            // later calls see no ghost.
            Destroy (currentGhost);
            currentGhost = null;
        }
        showingGhost = false;
    }

    public void UpdateRotation(GameObject detail)
    {
        // Keeps the ghost's rotation in step with the part after each rotate button.
        currentGhost.transform.rotation = detail.transform.rotation;
    }
}
