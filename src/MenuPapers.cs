using UnityEngine;

/// <summary>
/// Shows and hides the papers of the pause menu: the menu itself, about and settings.
/// </summary>
public class MenuPapers : MonoBehaviour
{
    [SerializeField] private GameObject menuMain;
    [SerializeField] private GameObject aboutUs;
    [SerializeField] private GameObject settings;

    public void MenuMainShow()
    {
        menuMain.SetActive(true);
    }

    public void MenuMainHide()
    {
        menuMain.SetActive(false);
    }

    public void ShowAboutUs()
    {
        aboutUs.SetActive(true);
    }

    public void HideAboutUs()
    {
        aboutUs.SetActive(false);
    }

    public void ShowSettings()
    {
        settings.SetActive(true);
    }

    public void HideSettings()
    {
        settings.SetActive(false);
    }
}
