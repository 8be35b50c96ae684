/*
 * Handler delegates: one takes BFEventArgs, the other an audio string and volume.
 */
namespace Scene.War.Core
{
    public delegate void BFEventHandler(BFEventArgs args);
    public delegate void BFSEEventHandler(string audio, float volume);
}
