/* Stand-in for UnityEngine.HideInInspector (Unity engine attribute): a serialized field the inspector hides. */
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
