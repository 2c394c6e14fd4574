/*
 * Swaps sprites on the baby's clothing renderers. Each public change builds a streaming-asset path
 * with Url and starts LoadSprite, which downloads the image and makes a centred sprite at 100
 * pixels per unit. It assigns that sprite to the given renderers, shows them, then runs a
 * follow-up. The follow-up of a top or pants change hides the one-piece, and that of a one-piece
 * change hides top and pants. No follow-up runs when the download reports an error.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The baby's clothes renderers (on the prefab's "DressUpInfo" child). Each change loads
/// "Dressup/&lt;Boy|Girl&gt;/&lt;Part&gt;/&lt;part&gt;_&lt;index&gt;.png" from the streaming assets into that part;
/// a missing image keeps the current sprite. A one-piece hides the top and pants, and a new top or
/// pants takes the one-piece off (for the girl only when takeOffOnepiece).
/// </summary>
public class BodyPart : MonoBehaviour
{
    public SpriteRenderer cloth;
    public SpriteRenderer hip;
    public SpriteRenderer onepiece;
    /// <summary>
    /// Every renderer in the array receives the same shoe sprite.
    /// </summary>
    public SpriteRenderer[] shoes;

    public void ChangeBoyCloth(string index)
    {
        ChangePart("Boy", "Cloth", index, cloth, true);
    }

    public void ChangeBoyShoe(string index)
    {
        StartCoroutine(LoadSprite(Url("Boy", "Shoe", index), shoes, null));
    }

    public void ChangeBoyOnepiece(string index)
    {
        ChangeOnepiece("Boy", index);
    }

    public void ChangeBoyHip(string index)
    {
        ChangePart("Boy", "Hip", index, hip, true);
    }

    public void ChangeGirlCloth(string index, bool takeOffOnepiece)
    {
        ChangePart("Girl", "Cloth", index, cloth, takeOffOnepiece);
    }

    public void ChangeGirlShoe(string index)
    {
        StartCoroutine(LoadSprite(Url("Girl", "Shoe", index), shoes, null));
    }

    public void ChangeGirlOnepiece(string index)
    {
        ChangeOnepiece("Girl", index);
    }

    public void ChangeGirlHip(string index, bool takeOffOnepiece)
    {
        ChangePart("Girl", "Hip", index, hip, takeOffOnepiece);
    }

    void ChangePart(string who, string part, string index, SpriteRenderer sr, bool takeOffOnepiece)
    {
        StartCoroutine(LoadSprite(Url(who, part, index), new SpriteRenderer[] { sr }, () =>
        {
            if (takeOffOnepiece) Show(onepiece, false);
        }));
    }

    void ChangeOnepiece(string who, string index)
    {
        StartCoroutine(LoadSprite(Url(who, "Onepiece", index), new SpriteRenderer[] { onepiece }, () =>
        {
            Show(cloth, false);
            Show(hip, false);
        }));
    }

    static string Url(string who, string part, string index)
    {
        // Url("Girl", "Hip", "3") gives "Dressup/Girl/Hip/hip_3.png", with the file name using the
        // lower-cased part.
        return "Dressup/" + who + "/" + part + "/" + part.ToLower() + "_" + index + ".png";
    }

    static void Show(SpriteRenderer sr, bool show)
    {
        // Unity's object truth test also skips a renderer that has been destroyed.
        if (sr) sr.gameObject.SetActive(show);
    }

    IEnumerator LoadSprite(string url, SpriteRenderer[] renderers, System.Action done)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        // When the download has already finished there is no yield, so the sprite is applied in
        // the same frame.
        if (!www.isDone) yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D t = www.textureNonReadable;
            t.name = url;
            // The sprite covers the whole texture and pivots at its centre. At 100 pixels per
            // unit, a 200-pixel-wide image spans 2 world units.
            var sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * .5f, 100);
            foreach (var sr in renderers)
            {
                if (!sr) continue;
                sr.sprite = sprite;
                Show(sr, true);
            }
            // done runs only after a successful load, so a failed image leaves the other garments
            // showing as they were.
            if (done != null) done();
        }
        else
        {
            print(www.error);
        }
        // Disposed on both the success and the error path, after the texture has been taken.
        www.Dispose();
    }
}
