// Plain stand-in for Bone2D, the skeletal renderer of the babies and the map buildings: only the members src/ uses,
// each holding its value. Nothing is drawn (the animation itself is the engine's Animator).
using UnityEngine;

namespace Bone2D
{
    /// <summary>Skeleton root: tint and sorting order of the whole armature, texture swaps on its attachments.</summary>
    public class Armature : MonoBehaviour
    {
        public Color color = Color.white;
        public int sortingOrder;

        public void ChangeSpriteFrame(SpriteFrame frame, Texture texture, Material material)
        {
            if (frame == null) return;
            frame.texture = texture;
            frame.material = material;
        }

        public void ChangeSpriteMesh(SpriteMesh mesh, Texture texture, Material material)
        {
            if (mesh == null) return;
            mesh.texture = texture;
            mesh.material = material;
        }
    }

    /// <summary>Quad attachment. texture/material hold what Armature.ChangeSpriteFrame put on it.</summary>
    public class SpriteFrame : MonoBehaviour
    {
        public Color color = Color.white;
        public int sortingOrder;
        public Texture texture;
        public Material material;

        /// <summary>Pushes the colour into the mesh: the renderer's part, nothing to do here.</summary>
        public void UpdateFrame() { }
    }

    /// <summary>Mesh attachment. texture/material hold what Armature.ChangeSpriteMesh put on it.</summary>
    public class SpriteMesh : MonoBehaviour
    {
        public int sortingOrder;
        public Texture texture;
        public Material material;

        /// <summary>Builds the mesh: the renderer's part, nothing to do here.</summary>
        public void Init() { }
    }

    /// <summary>2D IK on a bone chain; targetIK is the transform the chain reaches for.</summary>
    public class BoneIK : MonoBehaviour
    {
        public Transform targetIK;
    }
}
