namespace Data
{
    /// <summary>
    /// The accounts of the player. username / userkey are the uid and Game Center id that EnterGame
    /// last entered with, so CreateUserRole creates the role for that account.
    /// </summary>
    public static class AccountData
    {
        public static Cylero cylero = new Cylero();
        public static GameCenter gameCenter = new GameCenter();
        public static SocialAccount facebook = new SocialAccount(FacebookManager.login, FacebookManager.logout, FacebookManager.getFriends);
        public static SocialAccount twitter = new SocialAccount(TwitterManager.login, TwitterManager.logout, () => TwitterManager.getFriendIds());
        public static string username;
        public static string userkey;

        static AccountData()
        {
            FacebookManager.onLoginSucess += () => facebook.LoginResult(true);
            FacebookManager.onLoginFailed += error => facebook.LoginResult(false);
            TwitterManager.onLoginSucess += result => twitter.LoginResult(true);
            TwitterManager.onLoginFailed += error => twitter.LoginResult(false);
        }
    }
}
