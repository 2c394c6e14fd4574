/*
 * Dresses the baby's hip area. ChangePart loads pants, tx or sticker images from streaming assets
 * into sprite renderers, cloning the sticker template for each new sticker and giving it a trigger
 * collider. While GameManager allows it, Update lets the player drag the pressed object with one
 * finger or the mouse, and scale and rotate it with two fingers. OnDown and OnUp set and clear the
 * selected object that Update moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class PantsAboutPart : MonoBehaviour {

    public SpriteRenderer pants;
    public SpriteRenderer txes;
    public SpriteRenderer stickers;
    public Transform ckTrans;
    public Material mat;
    private Vector3 m_vOld;
    private List<Vector2> m_offPos;
    private float lastDistance;
    private float preRadian;
    private bool isTwoFinger = false;
    private GameObject m_Selected;


    /// <summary>
    /// When mat is set, it is shared by all three renderers. The sticker template's local position
    /// is recorded as the starting point for cloned stickers.
    /// </summary>
    void Start()
    {
        if (mat != null)
        {
            if (stickers)
            {
                stickers.material = mat;
            }
            if (txes)
            {
                txes.material = mat;
            }
            if (pants)
            {
                pants.material = mat;
            }
        }
        if (null != stickers)
        {
            m_vOld = stickers.transform.localPosition;
            m_offPos = new List<Vector2>();
            m_offPos.Clear();
            m_offPos.Add(new Vector2(0.58f, 0.18f));
            m_offPos.Add(new Vector2(0.21f, 0.17f));
            m_offPos.Add(new Vector2(-0.51f, 0.21f));
            m_offPos.Add(new Vector2(-0.56f, 0.21f));
            m_offPos.Add(new Vector2(0.19f, 0.08f));
            m_offPos.Add(new Vector2(0.55f, 0.09f));
            m_offPos.Add(new Vector2(-0.16f, 0.16f));
            m_offPos.Add(new Vector2(0.22f, 0f));
        }
        else
        {
            m_vOld = Vector3.zero;
        }
    }

    /// <summary>
    /// Z step for stacking stickers. It grows by 0.001 after each sticker.
    /// </summary>
    private float m_base = 0.001f;
    /// <summary>
    /// Picks the renderer and image path from the list name. An unknown list name leaves url empty,
    /// and nothing loads.
    /// </summary>
    public void ChangePart(string i, string partName)
    {
        string url = string.Empty;

        bool isStickers = false;
        SpriteRenderer sr = null;
        if (partName.Equals("pantsList"))
        {
            ckTrans.gameObject.SetActive(false);
            url = "Care/pants/pants" + i + ".png";
            sr = pants;
        }
        if (partName.Equals("txList"))
        {
            url = "Care/tx/tx" + i + ".png";
            sr = txes;
        }
        if (partName.Equals("StickerList"))
        {
            isStickers = true;
            url = "Care/sticker/sticker" + i + ".png";
            // Each sticker is a new clone of the template, so earlier stickers stay on the baby.
            GameObject go = Instantiate(stickers.gameObject) as GameObject;
            go.transform.parent = stickers.transform.parent;
            go.transform.eulerAngles = Vector3.zero;
            go.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            sr = go.GetComponent<SpriteRenderer>();
            // m_vOld.z is incremented in place, so offsets add up. From template z0, the first
            // sticker lands at z0+0.001, the second at z0+0.003 and the third at z0+0.006, giving
            // each its own depth.
            sr.transform.localPosition = new Vector3(m_vOld.x, m_vOld.y, m_vOld.z += m_base);
            m_base += 0.001f;
        }

        if (url != string.Empty)
        {
            StartCoroutine(LoadTextureAndReplace(url, sr, t =>
                {
                    // The collider is replaced after the sprite is set, so the new BoxCollider2D
                    // sizes itself to the loaded image. This also runs when the load failed and t
                    // is null.
                    if (isStickers)
                    {
                        BoxCollider2D tempCollider2D = sr.transform.GetComponent<BoxCollider2D>();
                        if (tempCollider2D != null)
                        {
                            DestroyImmediate(tempCollider2D);
                            tempCollider2D = null;
                        }
                        tempCollider2D = sr.transform.gameObject.AddComponent<BoxCollider2D>();
                        sr.transform.gameObject.AddComponent<CareCollider>();
                        tempCollider2D.isTrigger = true;
                    }
                }));
        }
    }

    void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
        if (evt.pressObject != null)
        {
            m_Selected = evt.pressObject;
        }
    }

    /// <summary>
    /// A release over nothing leaves the selection set. On phones, Update clears it once no fingers
    /// remain.
    /// </summary>
    void OnUp(SpriteLayerInputManager.TouchEvent evt)
    {
        if (evt.pressObject != null)
        {
            m_Selected = null;
        }
    }

    /// <summary>
    /// Nothing moves unless an object is selected and GameManager.m_isCanDoit is true.
    /// ChangeBabyPart sets that flag and ChangePenColor clears it.
    /// </summary>
    void Update()
    {
        if (m_Selected && GameManager.Instance.m_isCanDoit)
        {
            if (Input.touchCount < 2)
            {
                // After a pinch, the object does not follow the remaining finger until every touch
                // has ended and isTwoFinger is reset.
                if (!isTwoFinger)
                {
                    Vector3 temp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    temp.z = m_Selected.transform.position.z;
                    m_Selected.transform.position = temp;
                }

            }
            else
            {
                Touch finger0 = Input.touches[0];
                Touch finger1 = Input.touches[1];

                float xMove = finger0.position.x - finger1.position.x;
                float yMove = finger0.position.y - finger1.position.y;
                float distance = Mathf.Sqrt(xMove * xMove + yMove * yMove);

                // On the first two-finger frame, the stored distance and angle are seeded so scale
                // and rotation start with no jump.
                if (!isTwoFinger)
                {
                    lastDistance = distance;
                }

                // Scale changes by 0.1 per pixel of spread, e.g. fingers moving from 100 to 105 px
                // apart add 0.5. The x scale is then clamped to 0.7 through 2.
                float temp = (distance - lastDistance) * 0.1f;
                m_Selected.transform.localScale += new Vector3(temp, temp, 0);

                if (m_Selected.transform.localScale.x < 0.7f)
                {
                    m_Selected.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                }
                else if (m_Selected.transform.localScale.x > 2f)
                {
                    m_Selected.transform.localScale = new Vector3(2f, 2f, 1f);
                }
                lastDistance = distance;

                float curRadian = Mathf.Atan2(finger0.position.y - finger1.position.y, finger0.position.x - finger1.position.x);
                if (!isTwoFinger)
                {
                    preRadian = curRadian;
                }
                // Rotates by the change in angle of the line between the two fingers, converted to
                // degrees.
                float da = Mathf.Rad2Deg * (curRadian - preRadian);

                m_Selected.transform.Rotate(0, 0, da);

                preRadian = curRadian;

                isTwoFinger = true;

            }
        }

        // Selection and pinch state are reset only on phones, and only when no fingers remain.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount == 0)
            {
                isTwoFinger = false;
                if (m_Selected)
                {
                    m_Selected = null;
                }
            }
        }
    }

    /// <summary>
    /// Copies the sprite, the parent renderer's enabled state and the active state from src to
    /// dest. The active state is copied even when src has no sprite.
    /// </summary>
    void SetSpriteFromSaved(SpriteRenderer dest, SpriteRenderer src)
    {
        if (dest && src && src.sprite)
        {
            dest.sprite = src.sprite;
            Renderer d = dest.transform.parent.GetComponent<Renderer>();
            Renderer s = src.transform.parent.GetComponent<Renderer>();
            if (d && s)
            {
                d.enabled = s.enabled;
            }
        }
        if (dest && src)
        {
            dest.gameObject.SetActive(src.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Frees only sprites built at runtime. Packed atlas sprites are left as they are.
    /// </summary>
    void DestorySprite(SpriteRenderer sr)
    {
        if (sr.sprite && sr.sprite.texture && !sr.sprite.packed)
        {
            DestroyImmediate(sr.sprite.texture, false);
            DestroyImmediate(sr.sprite, false);
            sr.sprite = null;
        }
    }

    /// <summary>
    /// Works like the view controller's loader but always uses a centred pivot. On error, the old
    /// sprite stays cleared and the callback gets null.
    /// </summary>
    private IEnumerator LoadTextureAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            // 先清除掉原来的生成好的纹理sprite,除非有原纹理
            if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
            {
                DestroyImmediate(sr.sprite.texture, false);
                DestroyImmediate(sr.sprite, false);
            }
            else
            {
                sr.sprite = null;
            }
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D t = www.textureNonReadable;
                t.wrapMode = TextureWrapMode.Clamp;
                sr.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100f);//创建sprite
                t.name = url;
                if (callBack != null)
                {
                    callBack(t);
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack(null);
                }
            }
        }
        www.Dispose();
    }
}
