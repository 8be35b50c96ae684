/*
 * Scene contract: a name, Init with any argument, Release, and Logic, Render and OnGUI calls.
 */
namespace Scene
{
    public interface IScene
    {
        string SceneName { get; }

        void Init(object args);
        void Release();

        void Logic(bool enabled);
        void Render();

        void OnGUI(bool enabled);
    }
}
