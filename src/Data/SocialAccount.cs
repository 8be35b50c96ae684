using System;

namespace Data
{
    /// <summary>
    /// A Facebook or Twitter account over its manager's static API. Login calls the manager's login
    /// and calls back when the manager reports success; off iOS the managers report failure, so the
    /// account stays logged out.
    /// </summary>
    public class SocialAccount
    {
        private Action login;
        private Action logout;
        private Action getFriends;
        private GlobalEventHandler callback;

        public bool Logined { get; private set; }

        public SocialAccount(Action login, Action logout, Action getFriends)
        {
            this.login = login;
            this.logout = logout;
            this.getFriends = getFriends;
        }

        public void Login(GlobalEventHandler callback)
        {
            this.callback = callback;
            login();
        }

        public void Logout()
        {
            Logined = false;
            logout();
        }

        public void GetFriends()
        {
            getFriends();
        }

        /// <summary>
        /// The manager's login result; a success logs in and calls back the waiting Login.
        /// </summary>
        public void LoginResult(bool success)
        {
            Logined = success;
            GlobalEventHandler c = callback;
            callback = null;
            if (success && c != null)
                c();
        }
    }
}
