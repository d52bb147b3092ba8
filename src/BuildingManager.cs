/*
 * Runs a part-placement puzzle. Awake records each part's scene pose as its finished pose, moves
 * the part to its starting transform, hides the target hitboxes and attaches a disabled outline.
 * PlaceDetail snaps a dropped part to a hitbox's finished position and marks that slot taken. A
 * correct part then loses its BoxCollider, while a wrong one is recorded in detailColliderDict.
 * CheckNewRotation re-checks a part after it is turned, and FreePosition and ReturnDetail reopen
 * recorded slots. The inspector lists are all indexed by the same section and part positions, so
 * their arrays must line up.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingManager : MonoBehaviour
{
    /// <summary>
    /// Point GetToFreePosition animates a part to; freeScale is the uniform scale it reaches there.
    /// </summary>
    [SerializeField] private Transform freePosition;
    [SerializeField] private float freeScale = 1;
    /// <summary>
    /// Per section, the parts themselves; their transforms as found at Awake become the finished
    /// poses.
    /// </summary>
    [SerializeField] private List<helpStructure> detailsList;
    /// <summary>
    /// Per section, hitboxes matched to detailsList by index: hitbox i stands for the finished slot
    /// of part i.
    /// </summary>
    [SerializeField] private List<helpStructure> collidersList;
    /// <summary>
    /// Per section, transforms copied onto parts at Awake, Restart and ReturnDetail.
    /// </summary>
    [SerializeField] private List<helpStructure> startingPositions;
    /// <summary>
    /// Per section, groups of interchangeable parts, any of which may fill another's slot.
    /// </summary>
    [SerializeField] private List<checkingSimilarStructure> similarDetails;
    /// <summary>
    /// Per section and part, symmetry flags that loosen the rotation check.
    /// </summary>
    [SerializeField] private List<symmetryCheck> symmetryCheckingList;
    /// <summary>
    /// The similarDetails groups turned into part indexes within each section; a group member not
    /// found in that section becomes -1.
    /// </summary>
    private List<List<List<int>>> similarDetailsIndexes;

    [SerializeField] private Color outlineColor = Color.blue;
    [SerializeField] private float outlineWidth = 3f;

    private List<Vector3[]> completePositions;
    private List<Quaternion[]> completeRotations;
    private List<bool[]> isPositionAvailable;
    /// <summary>
    /// Only wrongly placed parts, mapped to the (section, slot) they occupy; correctly placed parts
    /// never appear here.
    /// </summary>
    private Dictionary<GameObject, (int, int)> detailColliderDict;

    [SerializeField] private BuildingProcessManager mainManager;

    /// <summary>
    /// Total number of parts across all sections, counted once in Awake.
    /// </summary>
    private int detailsNum = 0;

    private void Awake()
    {
        detailsNum = 0;
        completePositions = new List<Vector3[]>();
        completeRotations = new List<Quaternion[]>();
        isPositionAvailable = new List<bool[]>();
        detailColliderDict = new Dictionary<GameObject, (int, int)>();
        int count;
        // The finished pose must be read before the part is moved to its start, or the start pose
        // would be saved as the goal.
        for (int sectionIndex = 0; sectionIndex < detailsList.Count; sectionIndex++)
        {
            count = detailsList[sectionIndex].details.Length;
            completePositions.Add(new Vector3[count]);
            completeRotations.Add(new Quaternion[count]);
            isPositionAvailable.Add(new bool[count]);
            for (int i = 0; i < count; i++)
            {
                detailsNum++;
                //сохранение финального местоположения детали
                completePositions[sectionIndex][i] = detailsList[sectionIndex].details[i].transform.position;
                //сохранение финального поворота детали
                completeRotations[sectionIndex][i] = detailsList[sectionIndex].details[i].transform.rotation;
                //делаем на этом месте возможным поставить
                isPositionAvailable[sectionIndex][i] = true;
                //установить деталь на исходную позицию
                detailsList[sectionIndex].details[i].transform.position = startingPositions[sectionIndex].details[i].transform.position;
                detailsList[sectionIndex].details[i].transform.rotation = startingPositions[sectionIndex].details[i].transform.rotation;
                detailsList[sectionIndex].details[i].transform.localScale = startingPositions[sectionIndex].details[i].transform.localScale;
                //выключить выбор на данном collider
                collidersList[sectionIndex].details[i].SetActive(false);
                // Restart relies on this component being present through GetComponent.
                Outline outline = detailsList[sectionIndex].details[i].AddComponent<Outline>();
                outline.OutlineMode = Outline.Mode.OutlineAll;
                outline.OutlineColor = outlineColor;
                outline.OutlineWidth = outlineWidth;
                outline.enabled = false;
            }
        }
        //проверка на похожие детали
        similarDetailsIndexes = new List<List<List<int>>>();//floor - rotation - details
        // Entry i of similarDetails is read as section i, because its members are looked up only
        // in detailsList[i].
        for (int i = 0; i < similarDetails.Count; i++)
        {
            similarDetailsIndexes.Add(new List<List<int>>());
            for (int j = 0; j < similarDetails[i].details.Length; j++)
            {
                similarDetailsIndexes[i].Add(new List<int>());
                for (int k = 0; k < similarDetails[i].details[j].details.Length; k++)
                {
                    similarDetailsIndexes[i][j].Add(FindSecondIndexByDetail(i, similarDetails[i].details[j].details[k]));
                }
            }

        }
    }

    private void Start()
    {
        // Throws if no object is named "BuildingCamera" or it lacks the component.
        mainManager = GameObject.Find("BuildingCamera").GetComponent<BuildingProcessManager>();
        mainManager.SetManager(this);
    }

    public void Restart()
    {
        // Clears wrong-placement records and re-enables the BoxColliders that correct placements
        // switched off.
        detailColliderDict.Clear();
        for (int sectionIndex = 0; sectionIndex < detailsList.Count; sectionIndex++)
        {
            int count = detailsList[sectionIndex].details.Length;
            for (int i = 0; i < count; i++)
            {
                //делаем на этом месте возможным поставить
                isPositionAvailable[sectionIndex][i] = true;
                //установить деталь на исходную позицию
                detailsList[sectionIndex].details[i].transform.position = startingPositions[sectionIndex].details[i].transform.position;
                detailsList[sectionIndex].details[i].transform.rotation = startingPositions[sectionIndex].details[i].transform.rotation;
                detailsList[sectionIndex].details[i].transform.localScale = startingPositions[sectionIndex].details[i].transform.localScale;
                //выключить выбор на данном collider
                collidersList[sectionIndex].details[i].SetActive(false);

                detailsList[sectionIndex].details[i].GetComponent<Outline>().enabled = false;
                detailsList[sectionIndex].details[i].GetComponent<BoxCollider>().enabled = true;
            }
        }


    }

    public int GetMaxDetails()
    {
        return detailsNum;
    }

    /// <summary>
    /// Linear search over every section; -1 if the part is in none.
    /// </summary>
    public int FindSectionIndex(GameObject detail)
    {
        for (int i = 0; i < detailsList.Count; i++)
        {
            for (int j = 0; j < detailsList[i].details.Length; j++)
            {
                if (detailsList[i].details[j] == detail)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    private (int, int) FindBothIndexByDetail(GameObject detail)
    {
        for (int i = 0; i < detailsList.Count; i++)
        {
            for (int j = 0; j < detailsList[i].details.Length; j++)
            {
                if (detailsList[i].details[j] == detail)
                {
                    return (i, j);
                }
            }
        }
        return (-1, -1);
    }

    /// <summary>
    /// Search limited to section i; -1 when the object is not there.
    /// </summary>
    private int FindSecondIndexByDetail(int i, GameObject detail)
    {
        for (int j = 0; j < detailsList[i].details.Length; j++)
        {
            if (detailsList[i].details[j] == detail)
            {
                return j;
            }
        }

        return -1;
    }

    /// <summary>
    /// Shows only hitboxes whose slots are still free, so occupied slots cannot be targeted.
    /// </summary>
    public void TurnOnColliders(int Index)
    {
        GameObject[] Details = collidersList[Index].details;
        for (int i = 0; i < Details.Length; i++)
        {
            Details[i].SetActive(isPositionAvailable[Index][i]);
        }
    }

    public void TurnOffColliders(int Index)
    {
        GameObject[] Details = collidersList[Index].details;
        for (int i = 0; i < Details.Length; i++)
        {
            Details[i].SetActive(false);
        }
    }

    /// <summary>
    /// Returns the finished position of the slot the hitbox represents, not of the part being
    /// dropped.
    /// </summary>
    public Vector3 FindCompletePosition(int Index, GameObject hit)
    {
        int SecondIndex = FindSecondIndexByHitbox(Index, hit);
        if (SecondIndex == -1)
        {
            Debug.LogError("BuildingManager не имеет текущего индекса");
        }
        return completePositions[Index][SecondIndex];
    }

    public Quaternion FindCompleteRotation(GameObject detail)
    {
        var (sectionIndex, detailIndex) = FindBothIndexByDetail(detail);
        return completeRotations[sectionIndex][detailIndex];
    }

    private int FindSecondIndexByHitbox(int Index, GameObject hit)
    {
        if (Index >= collidersList.Count)
        {
            Debug.LogError("BuildingManager не имеет текущего индекса");
        }
        GameObject[] Details = collidersList[Index].details;
        for (int i = 0; i < Details.Length; i++)
        {
            if (Details[i] == hit)
            {
                return i;
            }
        }
        return -1;
    }

    //Пытается положить деталь, возвращая его результат (Правильно/Не правильно)
    public bool PlaceDetail(int Index, GameObject hitCollider, GameObject detail)
    {
        // hitDetailIndex is the slot dropped on; currentDetailIndex is the part's own index, and
        // they differ when the part is dropped elsewhere.
        int hitDetailIndex = FindSecondIndexByHitbox(Index, hitCollider);
        int currentDetailIndex = FindSecondIndexByDetail(Index, detail);
        if (!isPositionAvailable[Index][hitDetailIndex])
        {
            Debug.LogError("Хитбокс занят!");
        }
        //перемещение детали в нужную позицию
        detail.transform.position = completePositions[Index][hitDetailIndex];

        isPositionAvailable[Index][hitDetailIndex] = false;

        //выключение collider на занятом месте
        collidersList[Index].details[hitDetailIndex].SetActive(false);

        //проверка правильности детали
        if (CheckCorrectPositionByIndexes(Index, hitDetailIndex, currentDetailIndex) && CheckCorrectRotationByIndex(Index, hitDetailIndex, detail))
        {
            detail.GetComponent<BoxCollider>().enabled = false;//если правильно выключаем коллайдер, чтобы можно было узнать, где ошибка 
            return true;
        }
        else
        {
            // Dictionary.Add throws if the part is already a key, so a wrong part must be freed
            // before it can be placed wrongly again.
            detailColliderDict.Add(detail, (Index, hitDetailIndex));
            return false;
        }
    }

    /// <summary>
    /// True both for parts never placed and for parts placed correctly, since neither has a record.
    /// </summary>
    public bool IsPickingFreeDetail(GameObject detail)
    {
        if (!detailColliderDict.TryGetValue(detail, out _))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only recorded (wrong) placements reopen a slot; a correct placement keeps its slot taken.
    /// </summary>
    public void FreePosition(GameObject detail)
    {
        if (detailColliderDict.TryGetValue(detail, out (int sectionIndex, int colliderIndex) indexes))
        {
            isPositionAvailable[indexes.sectionIndex][indexes.colliderIndex] = true;
            detailColliderDict.Remove(detail);
            Debug.Log("место освободилось");
        }
    }

    public void ReturnDetail(GameObject detail)
    {
        var (sectionIndex, detailIndex) = FindBothIndexByDetail(detail);
        detail.transform.position = startingPositions[sectionIndex].details[detailIndex].transform.position;
        detail.transform.rotation = startingPositions[sectionIndex].details[detailIndex].transform.rotation;
        detail.transform.localScale = startingPositions[sectionIndex].details[detailIndex].transform.localScale;

        FreePosition(detail);
    }

    //Проверяет правильность детали после поворота
    public bool CheckNewRotation(GameObject detail, int i)
    {
        // With a record, the part is judged against the slot it occupies; without one, it is
        // judged against its own slot.
        int currentindex = FindSecondIndexByDetail(i, detail);

        if (detailColliderDict.TryGetValue(detail, out (int sectionIndex, int colliderIndex) indexes))
        {
            // Arguments match (section, detail, collider) as CheckCorrectPositionByIndexes
            // expects.
            if (!CheckCorrectPositionByIndexes(i, currentindex, indexes.colliderIndex))
            {
                return false;
            }
            if (CheckCorrectRotationByIndex(i, indexes.colliderIndex, detail))
            {
                detail.GetComponent<BoxCollider>().enabled = false;
                return true;
            }
            return false;
        }
        else
        {
            if (CheckCorrectRotationByIndex(i, currentindex, detail))
            {
                detail.GetComponent<BoxCollider>().enabled = false;
                return true;
            }
            return false;
        }
    }

    public void GetToFreePosition(GameObject detail, Action onComplete = null)
    {
        // The sequence holds only the move, so onComplete fires when the move ends; rotate and
        // scale run alongside for the same 0.5 s.
        Sequence mySeq = DOTween.Sequence();
        float duration = 0.5f;
        mySeq.Append(detail.transform.DOMove(freePosition.position, duration)).OnComplete(() => {
            onComplete?.Invoke(); });
        // Random.Range with ints excludes the upper bound, giving -2 to 1, so the turn is -180,
        // -90, 0 or 90 degrees about world up applied on top of the finished rotation.
        detail.transform.DORotateQuaternion(Quaternion.AngleAxis(UnityEngine.Random.Range(-2,2)*90, Vector3.up) * FindCompleteRotation(detail), duration);
        detail.transform.DOScale(Vector3.one * freeScale, duration);
        mySeq.Play();
    }

    //Проверяет правильность детали с помощью индексов
    public bool CheckCorrectPositionByIndexes(int sectionIndex, int detailIndex, int colliderIndex)
    {
        // A part always fits its own slot.
        if (detailIndex == colliderIndex)
        {
            return true;
        }

        bool detailInGroup = false;
        bool colliderInGroup = false;
        // Example with groups {2,5} and {7,8}: detail 2 on collider 5 sets both flags in group 0
        // and returns true. Detail 2 on collider 7 sets only one flag and returns false. The loop
        // stops at the first group containing either index. Returns false if neither is in any
        // group.
        for (int groupIndex = 0; groupIndex < similarDetailsIndexes[sectionIndex].Count; groupIndex++)
        {
            for (int i = 0; i < similarDetailsIndexes[sectionIndex][groupIndex].Count; i++)
            {
                if (similarDetailsIndexes[sectionIndex][groupIndex][i] == detailIndex)
                {
                    detailInGroup = true;
                }
                else if (similarDetailsIndexes[sectionIndex][groupIndex][i] == colliderIndex)
                {
                    colliderInGroup = true;
                }
            }
            if (detailInGroup != colliderInGroup) // одного нет в группе => не подходит
            {
                return false;
            }
            else if (colliderInGroup & detailInGroup) // все в группе => подходит
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckCorrectRotationByIndex(int sectionIndex, int detailIndex, GameObject detail)
    {
        // A fully symmetric part is accepted at any rotation.
        if (symmetryCheckingList[sectionIndex].details[detailIndex].symEvery)//правильная, если симетрична всегда
        {
            return true;
        }
        if (symmetryCheckingList[sectionIndex].details[detailIndex].symAcross) //правильная, если симетрична при повороте на 180
        {
            // Only yaw is compared here. For example, 10 and 190 degrees give a DeltaAngle of 180
            // and are accepted, as are equal yaws, within 0.1 degrees.
            float detailYRotationEuler = detail.transform.eulerAngles.y;
            float completeYRotationEuler = completeRotations[sectionIndex][detailIndex].eulerAngles.y;
            float difference = Mathf.Abs(Mathf.DeltaAngle(detailYRotationEuler, completeYRotationEuler));
            if (difference < 0.1f || Mathf.Abs(difference - 180) < 0.1f)
            {
                return true;
            }
        }
        // Otherwise the full rotation must match the slot's finished rotation within 0.1 degrees.
        if (Quaternion.Angle(detail.transform.rotation, completeRotations[sectionIndex][detailIndex]) < 0.1f)//если поворот детали совпадает с поворотом правильной детали
        {
            return true;
        }
        return false;
    }

}

/// <summary>
/// A named array of objects, used for sections of parts, hitboxes, starts and group members.
/// </summary>
[Serializable]
public class helpStructure
{
    public string name;
    public GameObject[] details;
}



//структура для специально разработанных деталей, подходящих под несколько коллайдеров
[Serializable]
public class checkingSimilarStructure
{
    public string name;
    /// <summary>
    /// Each entry is one group of interchangeable parts in this section.
    /// </summary>
    public helpStructure[] details;
}

/// <summary>
/// Per section, one flag pair per part index.
/// </summary>
[Serializable]
public class symmetryCheck
{
    public string name;
    public doubleBool[] details;
}

[Serializable]
public class doubleBool
{
    /// <summary>
    /// symAcross accepts a yaw equal to or 180 degrees from the finished one; symEvery accepts any
    /// rotation.
    /// </summary>
    public bool symAcross;
    public bool symEvery;
}
