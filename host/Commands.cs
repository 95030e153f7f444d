using System;
using System.Globalization;
using System.Linq;
using System.Text;
using GameCenter;
using UnityEngine;

/// <summary>
/// The start's part of the engine and the device: registers the scenes, loads the main menu, and
/// turns typed commands into the player's touches, keys and tilt.
/// </summary>
internal static class Commands
{
    internal static GameCenterServer Server { get; private set; }

    /// <summary>Starts the game-center stand-in, points the game's addresses at it and loads the main menu.</summary>
    internal static void Launch()
    {
        Server ??= new GameCenterServer();
        Setting.advertiseURL = Server.Address + "advertise/advertise.php";
        Setting.advertiseIMG = Server.Address + "advertise/img/";
        Setting.topListURL = Server.Address + "toplist";
        Engine.RegisterScene("MainMenu", Scenes.MainMenu);
        Engine.RegisterScene("Endless", Scenes.Endless);
        Engine.LoadScene("MainMenu");
    }

    /// <summary>Runs one typed command; returns what it prints.</summary>
    internal static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "click":
            case "toggle":
                Click(arg);
                return null;
            case "type":
                Type(arg, words.Length > 2 ? words[2] : string.Empty);
                return null;
            case "select":
                Select(arg, words.Length > 2 ? words[2] : string.Empty);
                return null;
            case "tilt":
                Input.acceleration = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), 0, 0);
                Engine.Frame();
                return null;
            case "hold":
            case "release":
                Input.SetMouseButton(words[0] == "hold");
                Engine.Frame();
                return null;
            case "key":
                Key(Enum.Parse<KeyCode>(arg, true));
                return null;
            case "wait":
                Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                return null;
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return null;
            default:
                return "unknown command: " + words[0] + "\n";
        }
    }

    private static GameObject Find(string name)
    {
        GameObject go = name == null ? null : GameObject.Find(name);
        if (go == null) Debug.Log("No active object named " + name);
        return go;
    }

    /// <summary>A tap: on the house-ad popup through its camera and the finger, elsewhere through the UI camera.</summary>
    internal static bool Click(string name)
    {
        GameObject go = Find(name);
        if (go == null) return false;
        var popup = UnityEngine.Object.FindObjectOfType(typeof(Popup)) as Popup;
        if (popup != null && go.transform.IsChildOf(popup.transform))
        {
            Input.mousePosition = popup.camera.WorldToScreenPoint(go.transform.position);
            Input.SetMouseButton(true);
            Engine.Frame();
            Input.SetMouseButton(false);
            Engine.Frame();
            return true;
        }
        bool tapped = UICamera.Tap(go);
        Engine.Frame();
        return tapped;
    }

    internal static void Type(string name, string text)
    {
        GameObject go = Find(name);
        if (go != null && UICamera.Tap(go)) go.SendMessage("OnSubmit", text, SendMessageOptions.DontRequireReceiver);
        Engine.Frame();
    }

    internal static void Select(string name, string item)
    {
        GameObject go = Find(name);
        if (go != null && UICamera.Tap(go)) go.GetComponent<UIPopupList>().selection = item;
        Engine.Frame();
    }

    internal static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Frame();
        Input.SetKey(key, false);
        Engine.Frame();
    }

    internal static string Show()
    {
        var text = new StringBuilder("scene: " + Application.loadedLevelName + "\n");
        GameObject ui = GameObject.Find("UI Root");
        if (ui != null)
            text.Append("panels: " + string.Join(", ", ui.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)) + "\n");
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().Where(l => l.enabled))
            text.Append("  " + label.name + ": " + label.text + "\n");
        foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>())
            text.Append("  " + mesh.name + ": " + mesh.text + "\n");
        var player = UnityEngine.Object.FindObjectOfType(typeof(PlayerControls)) as PlayerControls;
        if (player != null)
            text.Append("player: speed " + player.CurrentSpeed + ", lives " + player.GetComponent<VehicleProperties>().lifeCount
                + ", score " + ScoreManager.Instance.Score + ", coins " + PurchaseControls.Instance.CollectedCoins + "\n");
        return text.ToString();
    }
}
