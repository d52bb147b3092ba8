/*
 * Drives furniture assembly with the mouse. A click picks a part, a click on a position collider
 * places it, and hovering shows a ghost copy where that collider would put it. Three flags track
 * the selection: detailIsMoving while a free part travels to its free spot, detailIsChosen once a
 * part is selected, and curDetailIsFree for whether the manager reported the part as free.
 * BuildingManager answers placement questions and moves parts, DrawGhost owns the preview, and
 * BuildingUIManager shows progress. Each correct placement or rotation adds one to score, and
 * reaching the manager's part count finishes the build and updates the public success and failure
 * totals.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

public class BuildingProcessManager : MonoBehaviour
{
    [SerializeField] private Camera cam;
    private bool detailIsChosen;
    private bool detailIsMoving;
    /// <summary>
    /// PlacingDetail sets this false after any attempt. A part that failed to fit is then handled
    /// like a placed one: its position is freed before the next try, and rotating it rechecks the
    /// fit.
    /// </summary>
    private bool curDetailIsFree = true;
    private GameObject currentDetail;
    /// <summary>
    /// Index the manager returns for the chosen part, or -1. The collider calls are skipped at -1.
    /// </summary>
    private int currentSectionIndex;
    [SerializeField] private BuildingManager currentManager;

    private BuildingUIManager uiManager;

    private LayerMask detailsArea, collidersArea;
    private DrawGhost drawGhost;

    private int score;

    [SerializeField] private GameObject navButtons;

    /// <summary>
    /// Running totals across builds; neither SetManager nor Reset clears them.
    /// </summary>
    public int failedFurniture;
    public int successFurniture;
    public bool wasLastSuccess;
    

    void Awake()
    {
        failedFurniture = 0;
        successFurniture = 0;
        navButtons.SetActive(false);
        score = 0;
        detailsArea = LayerMask.GetMask("Details");
        // "Details" holds 3D part colliders hit by Physics.Raycast. "CurrentPositions" holds 2D
        // target colliders hit by Physics2D.GetRayIntersection.
        collidersArea = LayerMask.GetMask("CurrentPositions");

        drawGhost = GetComponent<DrawGhost>();
        uiManager = GetComponent<BuildingUIManager>();
    }


    void Update()
    {
        MouseEvents();
    }

    /// <summary>
    /// Switching manager clears the selection, ghost and score but keeps the success and failure
    /// totals.
    /// </summary>
    public void SetManager(BuildingManager mng)
    {
        currentManager = mng;
        Reset();
    }

    public void ResetCurBuild()
    {
        currentManager.Restart();
        Reset();
    }

    /// <summary>
    /// Shared by SetManager and ResetCurBuild after the manager has been swapped or restarted.
    /// </summary>
    private void Reset()
    {
        detailIsChosen = false;
        curDetailIsFree = true;
        uiManager.ResetAll();
        drawGhost.DestroyGhost();
        score = 0;
        navButtons.SetActive(false);
    }


    private void MouseEvents()
    {
        if (Mouse.current.leftButton.wasPressedThisFrame)
        {
            // Clicks that land on UI, including navButtons, are left to the UI handlers and do not
            // pick or place parts.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            Vector2 mousePos = Mouse.current.position.ReadValue();
            Ray ray = cam.ScreenPointToRay(mousePos);

            // With a part chosen, a click is tried in order. First, a position collider places the
            // part. Otherwise, a part that was not free is deselected and the same click may pick
            // another part. A free part is deselected and handed back to the manager.
            if (detailIsChosen)
            {
                RaycastHit2D hit2D = Physics2D.GetRayIntersection(ray, Mathf.Infinity, collidersArea);

                if (hit2D.collider != null)
                {
                    PlacingDetail(hit2D.collider.gameObject);
                    return;
                }

                if (!curDetailIsFree)
                {
                    // Deselecting first clears detailIsChosen, which PickingDetail checks, so this
                    // same click can select a different part.
                    StopChosingDetail();

                    RaycastHit hit;
                    Physics.Raycast(ray, out hit, Mathf.Infinity, detailsArea);

                    if (hit.collider != null)
                    {
                        PickingDetail(hit.collider.gameObject);
                        return;
                    }
                }
                else
                {
                    StopChosingDetail();
                    // currentDetail still refers to the part after StopChosingDetail, so it can be
                    // returned here.
                    currentManager.ReturnDetail(currentDetail);
                    return;
                }
            }
            else
            {
                RaycastHit hit;
                Physics.Raycast(ray, out hit, Mathf.Infinity, detailsArea);

                if (hit.collider != null)
                {
                    PickingDetail(hit.collider.gameObject);
                    return;
                }
            }
        }
        else
        {
            // The ghost is updated only on frames without a left-button press.
            CheckingGhost();
        }
    }


    private void CheckingGhost()
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            drawGhost.HideGhost();
            return;
        }

        if (detailIsChosen == false)
        {
            return;
        }

        Vector2 mousePos = Mouse.current.position.ReadValue();
        Ray ray = cam.ScreenPointToRay(mousePos);
        RaycastHit2D hit2D = Physics2D.GetRayIntersection(ray, Mathf.Infinity, collidersArea);

        if (hit2D.collider != null)
        {
            // The ghost's position comes from the manager, based on the section and the hovered
            // collider, not from the collider's own position.
            Vector3 completePos = currentManager.FindCompletePosition(currentSectionIndex, hit2D.collider.gameObject);
            drawGhost.ShowGhost(completePos);
            return;
        }

        drawGhost.HideGhost();
    }


    private void PickingDetail(GameObject detail)
    {
        // Ignored while a part is chosen or still moving. MouseEvents clears detailIsChosen before
        // calling here when switching parts.
        if (detailIsChosen || detailIsMoving)
        {
            return;
        }

        // A free part first moves to a free position. PickedDetail runs only in the callback, so
        // detailIsChosen stays false until the move completes, and no other part is picked meanwhile.
        if (currentManager.IsPickingFreeDetail(detail))
        {
            PickFreeDetail(detail);
        }
        else
        {
            PickNotFreeDetail(detail);
        }
    }


    private void PickFreeDetail(GameObject detail)
    {
        curDetailIsFree = true;
        detailIsMoving = true;
        // The manager calls back when the move ends, and only then is the pick completed.
        currentManager.GetToFreePosition(detail, () => PickedDetail(detail));
    }


    private void PickNotFreeDetail(GameObject detail)
    {
        curDetailIsFree = false;
        PickedDetail(detail);
    }


    private void PickedDetail(GameObject detail)
    {
        detailIsMoving = false;
        detailIsChosen = true;
        currentDetail = detail;
        // Requires an Outline on every part that can be picked.
        currentDetail.GetComponent<Outline>().enabled = true;

        currentSectionIndex = currentManager.FindSectionIndex(detail);
        
        if (currentSectionIndex != -1)
        {
            currentManager.TurnOnColliders(currentSectionIndex);
        }
        else
        {
            Debug.LogWarning("BuildingManager не нашёл деталь в списке");
        }

        drawGhost.SetNewGhost(detail);
        Debug.Log("Picking detail " + detail.name);

        // Places the rotate and return buttons at the part's position on screen.
        navButtons.GetComponent<RectTransform>().position = cam.WorldToScreenPoint(currentDetail.transform.position);
        navButtons.SetActive(true);
    }


    private void PlacingDetail(GameObject place)
    {
        if (!detailIsChosen)
        {
            return;
        }

        // A part already sitting in a position has that position released before the manager tries
        // the new one.
        if (!curDetailIsFree)
        {
            currentManager.FreePosition(currentDetail);
        }

        // From here on the part counts as not free, whether or not the placement succeeds.
        curDetailIsFree = false;

        if (currentManager.PlaceDetail(currentSectionIndex, place, currentDetail))
        {
            UpdateScorePlusOne();
            StopChosingDetail();
        }
        else
        {
            // On a failed placement the part stays chosen, and the buttons follow it to wherever
            // the manager left it.
            navButtons.GetComponent<RectTransform>().position = cam.WorldToScreenPoint(currentDetail.transform.position);
        }

        Debug.Log("Placing detail on " + place.name);
    }
    
    private void UpdateScorePlusOne()
    {
        score++;
        // Progress is passed as a fraction. Example: 3 of 8 parts gives 0.375; the float cast
        // keeps integer division from giving 0.
        uiManager.UpdateScore((float)score / currentManager.GetMaxDetails());

        if (score == currentManager.GetMaxDetails())
        {
            FinishBuild();
        }
    }
    /// <summary>
    /// Public. When called with score below the part count, it records a failure and shows the
    /// failure screen.
    /// </summary>
    public void FinishBuild()
    {
        if(score == currentManager.GetMaxDetails())
        {
            successFurniture++;
            wasLastSuccess =true;
            uiManager.FinishScreen(true);
        }
        else
        {
            failedFurniture++;
            wasLastSuccess = false;
            uiManager.FinishScreen(false);
        }
    }
    

    private void StopChosingDetail()
    {
        if (currentSectionIndex != -1)
        {
            currentManager.TurnOffColliders(currentSectionIndex);
        }
        else
        {
            Debug.LogWarning("BuildingManager не нашёл деталь в списке");
        }
        detailIsChosen = false;
        // currentDetail is not cleared here. ReturnDetail in MouseEvents uses it after this call.
        currentDetail.GetComponent<Outline>().enabled = false;

        drawGhost.DestroyGhost();
        navButtons.SetActive(false);
    }

    public void ButtonRotateRight()
    {
        if(detailIsChosen)
        {
            // Right is -90° about Y. The ghost copies the part's new rotation.
            currentDetail.transform.Rotate(Vector3.up, -90);
            drawGhost.UpdateRotation(currentDetail);

            // Only a part that was not free can complete by rotation. If the manager accepts the
            // new rotation for its section, the part scores and is deselected.
            if(!curDetailIsFree)
            {
                if(currentManager.CheckNewRotation(currentDetail, currentSectionIndex))
                {
                    UpdateScorePlusOne();
                    StopChosingDetail();
                }
            }
        }
    }

    public void ButtonRotateLeft()
    {
        if (detailIsChosen)
        {
            currentDetail.transform.Rotate(Vector3.up, 90);
            drawGhost.UpdateRotation(currentDetail);

            if (!curDetailIsFree)
            {
                if (currentManager.CheckNewRotation(currentDetail, currentSectionIndex))
                {
                    UpdateScorePlusOne();
                    StopChosingDetail();
                }
            }
        }
    }

    public void ReturnToBox()
    {
        if (detailIsChosen)
        {
            // For a part that was not free, ReturnDetail runs before its position is freed.
            currentManager.ReturnDetail(currentDetail);
            if (!curDetailIsFree)
            {
                currentManager.FreePosition(currentDetail);
            }
            StopChosingDetail();
        }
    }
}
