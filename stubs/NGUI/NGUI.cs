// Stand-in for NGUI, the UI library the menus and HUD are built with: widgets, button colours,
// tweens, the UI camera's touch delivery, checkboxes, popup lists and localization. Only the
// members the game's scripts, the start and the tests call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled }

    public float fillAmount = 1f;

    public virtual Type type { get { return Type.Simple; } }
}

public class UISlicedSprite : UISprite
{
    public override Type type { get { return Type.Sliced; } }
}

/// <summary>Tweens the target widget's colour when the button is hovered, pressed or let go.</summary>
public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color hover = new Color(0.9f, 0.9f, 0.6f);
    public Color pressed = Color.grey;
    public float duration = 0.2f;
    protected bool mStarted;

    public Color defaultColor { get; set; }

    private void Start()
    {
        if (!mStarted)
        {
            mStarted = true;
            Init();
        }
    }

    protected void Init()
    {
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget widget = tweenTarget.GetComponent<UIWidget>();
        defaultColor = widget != null ? widget.color : Color.white;
    }

    protected virtual void OnEnable()
    {
        if (mStarted && tweenTarget != null) TweenColor.Begin(tweenTarget, duration, defaultColor);
    }

    public virtual void OnHover(bool isOver)
    {
        if (mStarted && tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isOver ? hover : defaultColor);
    }

    public virtual void OnPress(bool isPressed)
    {
        if (mStarted && tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : defaultColor);
    }
}

/// <summary>Moves the widget's colour to the target colour over the duration while enabled.</summary>
public class TweenColor : MonoBehaviour
{
    public Color from = Color.white;
    public Color to = Color.white;
    public float duration = 1f;
    private float factor;

    public Color color
    {
        get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : to; }
        set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tween = go.GetComponent<TweenColor>() ?? go.AddComponent<TweenColor>();
        tween.from = tween.color;
        tween.to = color;
        tween.duration = duration;
        tween.factor = 0;
        tween.enabled = true;
        return tween;
    }

    private void Update()
    {
        factor = duration > 0 ? factor + Time.deltaTime / duration : 1f;
        color = Color.Lerp(from, to, factor);
        if (factor >= 1f) enabled = false;
    }
}

/// <summary>Scales its transform back and forth between its two scales while enabled.</summary>
public class TweenScale : MonoBehaviour
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one * 1.2f;
    public float duration = 0.25f;
    private float factor;

    private void Update()
    {
        factor += Time.deltaTime / duration;
        float t = factor % 2f;
        transform.localScale = Vector3.Lerp(from, to, t <= 1f ? t : 2f - t);
    }
}

/// <summary>Delivers the player's taps to the UI, while it takes touches.</summary>
public class UICamera : MonoBehaviour
{
    public bool useTouch = true;
    public bool useMouse = true;
    public static bool inputHasFocus;

    /// <summary>A tap on an object: OnPress(true), OnPress(false) and OnClick, or a refusal that says why.</summary>
    public static bool Tap(GameObject target)
    {
        var cam = FindObjectOfType(typeof(UICamera)) as UICamera;
        if (cam == null || !cam.useTouch)
        {
            Debug.Log("Tap on " + target.name + " refused: the UI takes no touches now");
            return false;
        }
        if (!target.collider || !target.collider.enabled)
        {
            Debug.Log("Tap on " + target.name + " refused: the button is disabled");
            return false;
        }
        target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return true;
    }
}

/// <summary>A checkbox: a tap flips it and sends OnActivate(checked) to its object.</summary>
public class UICheckbox : MonoBehaviour
{
    public bool startsChecked;
    private bool mChecked;

    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (mChecked == value) return;
            mChecked = value;
            SendMessage("OnActivate", value, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Start() { mChecked = startsChecked; }

    private void OnClick() { isChecked = !isChecked; }
}

/// <summary>A list to choose from: choosing sends functionName with the item to eventReceiver.</summary>
public class UIPopupList : MonoBehaviour
{
    private string mSelection;
    public List<string> items = new List<string>();
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";

    public string selection
    {
        get { return mSelection; }
        set
        {
            if (mSelection == value) return;
            mSelection = value;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}

/// <summary>The game's texts in each language: one TextAsset a language, with key = value lines.</summary>
public class Localization : MonoBehaviour
{
    private static Localization mInstance;
    private string mLanguage;
    public TextAsset[] languages;

    public static Localization instance
    {
        get { return mInstance != null ? mInstance : mInstance = FindObjectOfType(typeof(Localization)) as Localization; }
    }

    public string currentLanguage
    {
        get
        {
            if (mLanguage == null && languages != null && languages.Length > 0)
            {
                currentLanguage = PlayerPrefs.GetString("Language", languages[0].name);
                if (mLanguage == null) currentLanguage = languages[0].name;
            }
            return mLanguage;
        }
        set
        {
            TextAsset asset = languages == null ? null : languages.FirstOrDefault(l => l != null && l.name == value);
            if (asset == null) return;
            mLanguage = value;
            PlayerPrefs.SetString("Language", value);
        }
    }
}
