using UnityEngine;

/// <summary>
/// Takes what the player interacts with in a scene; the interaction scripts hand it the target of E.
/// </summary>
public interface ISceneManager
{
    void OnInteract(GameObject interactObj);
}
