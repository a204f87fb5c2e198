// Stand-in for the Unity engine: UnityEngine.Serialization (src imports the namespace; a namespace needs a type to exist).
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public partial class FormerlySerializedAsAttribute : Attribute { }
}
