/*
 * Drives the main-menu camera, garage door and menu panel transitions by playing named clips on
 * legacy Animation components wired in through serialized fields. Each transition pairs a camera
 * move with turning menu GameObjects on or off, so the panel for the current screen is shown and
 * the one being left is hidden. The private methods have no caller in this class; Unity can reach
 * private methods by name through its message system, such as animation events. Some steps hand
 * control on to GameManager, ShopManager or TopListScript when a transition runs.
 */
using UnityEngine;

internal sealed class AnimationEvents : MonoBehaviour
{
    [SerializeField]
    private Animation cameraAnim;

    [SerializeField]
    private Animation garageDoor;

    [SerializeField]
    private Animation playMenuAnim;

    [SerializeField]
    private Animation optionsMenuAnim;

    [SerializeField]
    private Animation shopMenuAnim;

    [SerializeField]
    private Animation highscoreMenuAnim;

    [SerializeField]
    private Animation itemsMenuAnim;

    [SerializeField]
    private Animation moreCoinsMenuAnim;

    [SerializeField]
    private GameObject pauseMenu;

    /// <summary>
    /// Returns the Animation attached to this same GameObject through MonoBehaviour's legacy
    /// animation shortcut, unlike the other properties, which return serialized references.
    /// </summary>
    internal Animation Anim
    {
        get
        {
            return this.animation;
        }
    }

    internal Animation CameraAnim
    {
        get
        {
            return cameraAnim;
        }
        set
        {
            cameraAnim = value;
        }
    }

    internal Animation GarageDoor
    {
        get
        {
            return garageDoor;
        }
        set
        {
            garageDoor = value;
        }
    }

    internal Animation PlayMenuAnim
    {
        get
        {
            return playMenuAnim;
        }
        set
        {
            playMenuAnim = value;
        }
    }

    internal Animation OptionsMenuAnim
    {
        get
        {
            return optionsMenuAnim;
        }
        set
        {
            optionsMenuAnim = value;
        }
    }

    internal Animation ShopMenuAnim
    {
        get
        {
            return shopMenuAnim;
        }
        set
        {
            shopMenuAnim = value;
        }
    }

    internal Animation HighscoreMenuAnim
    {
        get
        {
            return highscoreMenuAnim;
        }
        set
        {
            highscoreMenuAnim = value;
        }
    }

    internal Animation ItemsMenuAnim
    {
        get
        {
            return itemsMenuAnim;
        }
        set
        {
            itemsMenuAnim = value;
        }
    }

    internal Animation MoreCoinsMenuAnim
    {
        get
        {
            return moreCoinsMenuAnim;
        }
        set
        {
            moreCoinsMenuAnim = value;
        }
    }

    internal GameObject PauseMenu
    {
        get
        {
            return pauseMenu;
        }
        set
        {
            pauseMenu = value;
        }
    }

    /// <summary>
    /// Speed is set on the clip state before Play, so the start move runs at 1.5 times normal and
    /// the door at 2 times; the door calls Play with no name, which plays the default clip, so the
    /// speed only applies if animDoor is that default.
    /// </summary>
    private void CameraInitial()
    {
        CameraAnim["animCameraStart"].speed = 1.5f;
        CameraAnim.Play("animCameraStart");

        GarageDoor["animDoor"].speed = 2;
        GarageDoor.Play();
    }

    internal void CameraBringInOptions()
    {
        // Indexing an Animation by a clip name it lacks gives null, so renaming a clip makes the
        // speed assignment throw before Play runs; every camera transition below follows this same
        // set-speed-then-play order.
        CameraAnim["animBringInToOptions"].speed = 1.5f;
        CameraAnim.Play("animBringInToOptions");
		PlayMenuAnim.gameObject.SetActive(false);
    }

    private void CameraDismissToOptions()
    {
        CameraAnim["animDismissToOptions"].speed = 1.5f;
        CameraAnim.Play("animDismissToOptions");
		OptionsMenuAnim.gameObject.SetActive(false);
    }

    private void CameraBringInToShop()
    {
        CameraAnim["animBringInToShop"].speed = 1.5f;
        CameraAnim.Play("animBringInToShop");
		PlayMenuAnim.gameObject.SetActive(false);
    }

    private void CameraDismissToShop()
    {
        CameraAnim["animDismissToShop"].speed = 1.5f;
        CameraAnim.Play("animDismissToShop");
		ShopMenuAnim.gameObject.SetActive(false);
    }

    private void CameraBringInToItems()
    {
        CameraAnim["animBringInToItems"].speed = 1.5f;
        CameraAnim.Play("animBringInToItems");
        PlayMenuAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the items panel before starting the camera move, the reverse of the other dismiss
    /// steps; both happen within the same call, so the frame result is the same.
    /// </summary>
    private void CameraDismissToItems()
    {
		ItemsMenuAnim.gameObject.SetActive(false);
        CameraAnim["animDismissToItems"].speed = 1.5f;
        CameraAnim.Play("animDismissToItems");
    }

    private void PlayMenuBringIn()
    {
        // Hides the highscore panel first so that coming back from highscores leaves only the play
        // panel active.
        HighscoreMenuAnim.gameObject.SetActive(false);
        PlayMenuAnim.gameObject.SetActive(true);
        PlayMenuAnim.Play("animPlayBringIn");
    }

    private void PlayMenuDismissForOptions()
    {
        PlayMenuAnim.Play("animPlayMenuDismissForOptions");
    }

    private void PlayMenuDismissForShop()
    {
        PlayMenuAnim.Play("animPlayMenuDismissForOptions");
    }

    private void OptionsMenuBringIn()
    {
        OptionsMenuAnim.gameObject.SetActive(true);
        OptionsMenuAnim.Play("animOptionsBringIn");
    }

    private void OptionsMenuDismiss()
    {
        OptionsMenuAnim.Play("animOptionsDismiss");
    }

    private void ShopMenuBringIn()
    {
        ShopMenuAnim.gameObject.SetActive(true);
        ShopMenuAnim.Play("animShopBringIn");
    }

    private void ShopMenuDismiss()
    {
        ShopMenuAnim.Play("animShopDismiss");
    }

    private void HighscoreMenuBringIn()
    {
        // Swaps the play panel for the highscore panel and asks TopListScript for scores while the
        // panel's clip plays.
        PlayMenuAnim.gameObject.SetActive(false);
        HighscoreMenuAnim.gameObject.SetActive(true);
        HighscoreMenuAnim.Play("animHighScoreBringIn");
        TopListScript.instance.GetScore(0);
    }

    private void HighscoreMenuDismiss()
    {
        HighscoreMenuAnim.Play("animHighScoreDismiss");
    }

    private void ItemsMenuBringIn()
    {
        ItemsMenuAnim.gameObject.SetActive(true);
        MoreCoinsMenuAnim.gameObject.SetActive(false);
        ItemsMenuAnim.Play("animItemsBringIn");
    }

    private void ItemsMenuBringInFromMoreCoins()
    {
        // Unlike ItemsMenuBringIn this plays no clip; it swaps the panels back and re-enables
        // input with GameManager.OpenedMenu.Items as the current menu.
        ItemsMenuAnim.gameObject.SetActive(true);
        MoreCoinsMenuAnim.gameObject.SetActive(false);
        GameManager.Instance.SetInputControls(true, GameManager.OpenedMenu.Items);
    }

    private void ItemsMenuDismiss()
    {
        ItemsMenuAnim.Play("animItemsDismiss");
    }

    private void DisableMoreCoinsMenu()
    {
        MoreCoinsMenuAnim.gameObject.SetActive(false);
    }

    private void MoreCoinsMenuBringIn()
    {
		ShopMenuAnim.gameObject.SetActive(false);
        MoreCoinsMenuAnim.gameObject.SetActive(true);
        MoreCoinsMenuAnim.Play("animMoreCoinsBringIn");
    }

    private void MoreCoinsMenuDismiss()
    {
        MoreCoinsMenuAnim.Play("animMoreCoinsDismiss");
    }

    private void PauseMenuBringIn()
    {
        // Shows the pause panel and sets Time.timeScale to 0, which halts time-scaled updates and
        // physics until timeScale is changed again.
        PauseMenu.gameObject.SetActive(true);
        Time.timeScale = 0;
    }

    private void SetInputAvailable()
    {
        GameManager.Instance.SetInputControls(true);
    }

    private void SetLockedSprite()
    {
        ShopManager.Instance.SetLockedSprite();
    }
}
