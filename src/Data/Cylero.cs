using UnityEngine;

namespace Data
{
    /// <summary>
    /// The Cylero account, kept in PlayerPrefs by Save(). Nothing in the client signs it in (its
    /// login window is reached only by unreachable code), so it stays in State.None.
    /// </summary>
    public class Cylero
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

        public Cylero()
        {
            uid = PlayerPrefs.GetString("cyleroUid", string.Empty);
        }

        public void Save()
        {
            PlayerPrefs.SetString("cyleroUid", uid);
            PlayerPrefs.Save();
        }
    }
}
