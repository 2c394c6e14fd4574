// Plain stand-in for Bone2D, the skeletal renderer of the babies and the map buildings: only the members src/ uses.
// Nothing is drawn (the animation itself is the engine's Animator), so texture swaps and mesh updates do nothing.
using UnityEngine;

namespace Bone2D
{
    public class Armature : MonoBehaviour
    {
        public Color color = Color.white;
        public int sortingOrder;

        public void ChangeSpriteFrame(SpriteFrame frame, Texture texture, Material material) { }

        public void ChangeSpriteMesh(SpriteMesh mesh, Texture texture, Material material) { }
    }

    public class SpriteFrame : MonoBehaviour
    {
        public Color color = Color.white;
        public int sortingOrder;

        public void UpdateFrame() { }
    }

    public class SpriteMesh : MonoBehaviour
    {
        public int sortingOrder;

        public void Init() { }
    }

    /// <summary>2D IK on a bone chain; targetIK is the transform the chain reaches for.</summary>
    public class BoneIK : MonoBehaviour
    {
        public Transform targetIK;
    }
}
