// Replacement for the sprite-tool library's Particle2D emitter: only its EmitterType, the type of
// Particle2DConfig.emitterType (a .pex-style config: gravity or radial emitter).
using UnityEngine;

public class Particle2D : MonoBehaviour
{
    public enum EmitterType { Gravity, Radial }
}
