using System;

namespace Scene.War.Core
{
    /// <summary>
    /// Arguments of a battlefield event (BFEventHandler).
    /// </summary>
    public class BFEventArgs : EventArgs
    {
    }
}
