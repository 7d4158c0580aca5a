// Stand-in for BepInEx, the plug-in loader: only the types the two plug-ins use. It loads nothing
// itself; the example and the tests start each plug-in as Unity would (see UnityEngine.cs).
using System;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
        }

        public BepInDependency(string guid, DependencyFlags flags)
        {
        }
    }
}
