// Stand-in for the Unity engine: inspector and script attributes (no editor here, so they only mark code).
using System;

namespace UnityEngine
{
    /// <summary>Serialize a private field (Instantiate copies it).</summary>
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8f) { } }
}
