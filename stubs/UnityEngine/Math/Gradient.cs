// Stand-in for Unity's Gradient (the engine is not rebuilt): a blank gradient, handed to particle colours but never evaluated.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
    }
}
