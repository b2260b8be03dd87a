// Stands in for the Facebook SDK's log-in and app invite dialog.
// Nobody is logged in: Login answers false unless a test sets UserId itself; the invite dialog invites nobody.
using System;

public static class FacebookLogin
{
    /// <summary>The logged-in user's id; null when nobody is logged in.</summary>
    public static string UserId { get; set; }

    public static string AccessToken { get; set; }

    public static void Login(Action<bool> onResult)
    {
        onResult(UserId != null);
    }

    public static void Logout()
    {
        UserId = null;
        AccessToken = null;
    }

    public static void ShowInviteDialog(Action<string[]> onInvited)
    {
        onInvited(new string[0]);
    }
}
