/*
 * Runs the magnet pickup. DoMagnetOperations starts ActivateMagnet by name; it fills the on-screen
 * bar, enlarges the player's coin collider, and drains the bar each frame until it is empty.
 * DeactivateMagnet then shrinks the collider back and hides the bar. StopMagnetCoroutine only
 * halts the drain and leaves the collider and IsMagnetActive as they are, so DeactivateMagnet has
 * to be called separately to end the effect.
 */
using System.Collections;
using UnityEngine;

internal sealed class PickupControls : MonoBehaviour
{
    private static PickupControls instance;
    [SerializeField]
    private GameObject magnetProgressBar;
    [SerializeField]
    private UISprite magnetFilledSprite;
    [SerializeField]
    private float magnetMinCoinRadius;
    [SerializeField]
    private float magnetMaxCoinRadius;
    [SerializeField]
    private float magnetMinHeight;
    [SerializeField]
    private float magnetMaxHeight;
    private bool isMagnetActive;

    internal static PickupControls Instance
    {
        get
        {
            if (instance != null)
                return instance;
            instance = (FindObjectOfType(typeof(PickupControls)) as PickupControls);
            if (instance != null)
                return instance;
            instance = new GameObject("PickupControls").AddComponent<PickupControls>();
            return instance;
        }
    }

    internal GameObject MagnetProgressBar
    {
        get
        {
            return this.magnetProgressBar;
        }
        set
        {
            this.magnetProgressBar = value;
        }
    }

    internal UISprite MagnetFilledSprite
    {
        get
        {
            return this.magnetFilledSprite;
        }
        set
        {
            this.magnetFilledSprite = value;
        }
    }

    internal float MagnetMinCoinRadius
    {
        get
        {
            return this.magnetMinCoinRadius;
        }
        set
        {
            this.magnetMinCoinRadius = value;
        }
    }

    internal float MagnetMaxCoinRadius
    {
        get
        {
            return this.magnetMaxCoinRadius;
        }
        set
        {
            this.magnetMaxCoinRadius = value;
        }
    }

    internal float MagnetMinHeight
    {
        get
        {
            return this.magnetMinHeight;
        }
        set
        {
            this.magnetMinHeight = value;
        }
    }

    internal float MagnetMaxHeight
    {
        get
        {
            return this.magnetMaxHeight;
        }
        set
        {
            this.magnetMaxHeight = value;
        }
    }

    internal bool IsMagnetActive
    {
        get
        {
            return this.isMagnetActive;
        }
        set
        {
            this.isMagnetActive = value;
        }
    }

    internal void DoMagnetOperations()
    {
        // Started by name so that StopMagnetCoroutine can stop it.
        this.StartCoroutine("ActivateMagnet");
    }

    internal void StopMagnetCoroutine()
    {
        this.StopCoroutine("ActivateMagnet");
    }

    private IEnumerator ActivateMagnet()
    {
        this.MagnetFilledSprite.fillAmount = 1f;
        this.MagnetProgressBar.SetActive(true);
        // Enlarged coin pickup box, 6 wide and 25 deep, against the 1.33 by 3 box restored in
        // DeactivateMagnet.
        PlayerControls.Instance.CoinsCollider.size = new Vector3(6f, 1f, 25f);
        this.IsMagnetActive = true;
        // If the game is paused when the magnet starts, the coroutine ends here: the magnet stays
        // active with a full bar and nothing drains it.
        if (GameManager.Instance.IsGamePaused)
            yield break;
        while (this.MagnetFilledSprite.fillAmount > 0f)
        {
            // Drains 0.1 per second of scaled game time, so a full bar lasts about 10 s.
            this.MagnetFilledSprite.fillAmount -= 0.1f * Time.deltaTime;
            yield return null;
        }
        this.DeactivateMagnet();
    }

    internal void DeactivateMagnet()
    {
        PlayerControls.Instance.CoinsCollider.size = new Vector3(1.33f, 1f, 3f);
        this.IsMagnetActive = false;
        this.MagnetProgressBar.SetActive(false);
    }
}
