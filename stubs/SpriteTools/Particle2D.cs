// Replacement for the sprite-tool library's Particle2D emitter: only its EmitterType, used by Particle2DConfig.
using UnityEngine;

public class Particle2D : MonoBehaviour
{
    public enum EmitterType { Gravity, Radial }
}
