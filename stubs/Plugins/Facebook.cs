// Stand-in for the Facebook plugin (the sign-in service): a session that login opens and logout
// closes, and a wall post that is printed.
using System;

public static class FacebookManager
{
    public static event Action loginSucceededEvent;

    internal static void LoggedIn() { loginSucceededEvent?.Invoke(); }
}

public static class FacebookAndroid
{
    private static bool session;

    public static void login()
    {
        session = true;
        UnityEngine.Debug.Log("Facebook: logged in");
        FacebookManager.LoggedIn();
    }

    public static void logout()
    {
        session = false;
        UnityEngine.Debug.Log("Facebook: logged out");
    }

    public static bool isSessionValid() { return session; }

    public static void postMessage(string message) { UnityEngine.Debug.Log("Facebook: posted \"" + message + "\""); }

    internal static void Reset() { session = false; }
}
