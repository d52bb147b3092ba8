/*
 * Routes Escape and UI buttons among overlay states: the pause menu with its settings and about
 * pages, the in-world screen, the current-order view and the finish message. Most of these set the
 * cursor to locked and hidden or to free and visible, and turn PlayerMovement on or off. Escape is
 * handled by priority: the order view blocks it, then an open screen closes, then the settings or
 * about page, then the menu. Dismissing the finish message tells RoomSceneManager the player may
 * leave.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private MenuPapers menuPapers;
    [SerializeField] private GameObject success;
    [SerializeField] private GameObject defeat;
    [SerializeField] private GameObject buttonOK;
    [SerializeField] private RoomSceneManager roomMng;

    [SerializeField] private GameObject screen;
    public bool isScreenOpen;
    [SerializeField] private GameObject noScreen;

    [SerializeField] private GameObject currentOrder;

    private bool isMenuOpen;
    private bool isSettingsOpen;
    private bool isAboutOpen;
    /// <summary>
    /// Found on this same GameObject.
    /// </summary>
    private PlayerMovement playerMove;

    private bool isShowingOrder;

    void Start()
    {
        playerMove = GetComponent<PlayerMovement>();
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape does nothing while the order is shown; only HideCurrentOrder leaves that
            // state.
            if(isShowingOrder)
            {
                return;
            }
            if (isScreenOpen)
            {
                // Closing through Escape also locks the cursor and restores movement, unlike a
                // plain ScreenClose() call.
                ScreenClose(true);
                return;
            }

            if (isMenuOpen)
            {
                if (isSettingsOpen)
                {
                    HideSettings();
                }
                else if (isAboutOpen)
                {
                    HideAbout();
                }
                else
                {
                    CloseMenu();
                }
            }
            else
            {
                OpenMenu();
            }
        }
    }

    /// <summary>
    /// The default false leaves the cursor free and movement off, for callers that open another
    /// view straight after.
    /// </summary>
    public void ScreenClose(bool lockCursor = false)
    {
        noScreen.SetActive(true);
        screen.SetActive(false);
        isScreenOpen = false;

        if (lockCursor)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

            playerMove.enabled = true;
        }
    }

    public void ScreenOpen()
    {
        noScreen.SetActive(false);
        screen.SetActive(true);
        isScreenOpen = true;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        playerMove.enabled = false;
    }

    public void ShowCurrentOrder()
    {
        ScreenClose();

        // noScreen is hidden again right after ScreenClose turned it on, and the cursor stays free
        // while the order is shown.
        noScreen.SetActive(false);
        currentOrder.SetActive(true);

        isShowingOrder = true;
    }

    public void HideCurrentOrder()
    {
        currentOrder.SetActive(false);

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        playerMove.enabled = true;
        noScreen.SetActive(true);

        isShowingOrder = false;
    }


    public void CloseMenu()
    {
        menuPapers.MenuMainHide();

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
            
        playerMove.enabled = true;

        isMenuOpen = false;
    }

        /// <summary>
        /// Frees the cursor but does not disable PlayerMovement.
        /// </summary>
        public void OpenMenu()
    {
        menuPapers.MenuMainShow();

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        isMenuOpen = true;
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void ShowAbout()
    {
        isAboutOpen = true;
        menuPapers.ShowAboutUs();
    }
    public void HideAbout()
    {
        isAboutOpen = false;
        menuPapers.HideAboutUs();
    }

    public void ShowSettings()
    {
        isSettingsOpen = true;
        menuPapers.ShowSettings();
    }

    /// <summary>
    /// With the screen closed, a later Escape goes down the menu path: first hiding settings, then
    /// closing the menu and locking the cursor.
    /// </summary>
    public void ShowSettingsFromScreen()
    {
        ScreenClose();
        OpenMenu();
        ShowSettings();
    }

    public void HideSettings()
    {
        isSettingsOpen = false;
        menuPapers.HideSettings();
    }

    public void ShowFinish(bool isGood)
    {
        if (isGood)
        {
            success.SetActive(true);
        }   
        else
        {
            defeat.SetActive(true);
        }
        buttonOK.SetActive(true);

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        playerMove.enabled = false;
    }

    /// <summary>
    /// Hides both results whichever one was shown, then lets the room be left.
    /// </summary>
    public void HideFinish()
    {
        success.SetActive(false);
        defeat.SetActive(false);
        buttonOK.SetActive(false);

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        playerMove.enabled = true;

        roomMng.CanLeave();
    }
}
