namespace Data
{
    /// <summary>
    /// The Game Center account over GameCenterManager. It authenticates when created; off iOS the
    /// manager reports failure, so state becomes Failed and it is not logged in.
    /// </summary>
    public class GameCenter
    {
        public enum State
        {
            None,
            Logining,
            Logined,
            Failed,
        }

        public State state { get; private set; }
        public string uid { get; private set; }

        public bool Logined
        {
            get { return state == State.Logined; }
        }

        public GameCenter()
        {
            uid = string.Empty;
            GameCenterManager.onAuthenticateSucess += (playerID, alias) =>
            {
                uid = playerID;
                state = State.Logined;
            };
            GameCenterManager.onAuthenticateFailed += error => state = State.Failed;
            state = State.Logining;
            GameCenterManager.authenticateLocalPlayer();
        }

        public void GetFriends()
        {
            GameCenterManager.retrieveFriends();
        }
    }
}
