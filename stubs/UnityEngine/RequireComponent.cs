// Stand-in for the Unity engine: [RequireComponent], honoured by GameObject.AddComponent.
using System;

namespace UnityEngine
{
    public sealed class RequireComponentAttribute : Attribute
    {
        public Type m_Type0;
        public RequireComponentAttribute(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
