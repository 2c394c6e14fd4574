/*
 * These tests cover the dressup page's camera button. The test registers a PhotoPopUp prefab
 * assembled in code and opens the page with that registration. The baby must react from a breath
 * state, and the popup must appear under the canvas. During capture the canvas planeDistance is
 * raised to 10000 and then restored. The capture must be shown at screen width and written to
 * screenshot.png. The test then checks saving, sharing to Twitter, closing, and that the baby is
 * left alone outside breath states.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The pages' camera button: the baby reacts and PhotoPopUp captures, saves and shares.</summary>
public class PhotoTests
{
    /// <summary>
    /// The camera may put the baby into any one of these states, and the test accepts each of them.
    /// </summary>
    static readonly string[] Reactions = { "home_surprise", "home_play", "select_unhappy", "select_happy", "sr_play" };

    /// <summary>
    /// This wires the fields PhotoPopUp uses: a mask Image, and a container holding the pic
    /// RawImage and the bg object, each with an AspectRatioFitter, plus an empty logo prefab.
    /// </summary>
    static void RegisterPhotoPopUp()
    {
        EngineHost.RegisterResource("PhotoPopUp", MapScene.Prefab("PhotoPopUp", go =>
        {
            var photo = go.AddComponent<PhotoPopUp>();
            photo.mask = MapScene.Child(go.transform, "mask").AddComponent<Image>();
            photo.container = MapScene.Child(go.transform, "container").transform;
            photo.pic = MapScene.Child(photo.container, "pic").AddComponent<RawImage>();
            photo.pic.gameObject.AddComponent<AspectRatioFitter>();
            photo.bgObj = MapScene.Child(photo.container, "bg");
            photo.bgObj.AddComponent<AspectRatioFitter>();
            photo.logoPrefab = MapScene.Prefab("logo", logo => { });
        }));
    }

    [Fact]
    public void CameraButtonMakesTheBabyReactAndThePhotoIsSavedSharedAndClosed()
    {
        DressupPageTests.Open(1, RegisterPhotoPopUp);
        var baby = DressupPageTests.view.boyTrans.GetChild(0).GetComponent<Animator>();
        // The baby reacts only from an idle breath state, which its animator controller enters.
        baby.Play("dress_breath");
        var canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
        // A distinct value set here lets the test check that the capture puts back whatever was
        // there before.
        canvas.planeDistance = 100f;

        DressupPageTests.dress.OnClickCamera();
        Assert.Contains(Reactions, r => baby.GetCurrentAnimatorStateInfo(0).IsName(r));
        var photo = Object.FindObjectOfType<PhotoPopUp>();
        Assert.Same(canvas.transform, photo.transform.parent);
        // One frame after the click, the popup is still at scale zero and the canvas is pushed out
        // to 10000.
        EngineHost.Step();
        Assert.Equal(10000f, canvas.planeDistance);
        Assert.Equal(Vector3.zero, photo.transform.localScale);
        World.Until(() => photo.pic.texture != null, 2f, "capture shown");
        Assert.Equal(100f, canvas.planeDistance);
        Assert.Equal(Screen.width, photo.pic.texture.width);
        var shot = Path.Combine(Application.persistentDataPath, "screenshot.png");
        World.Until(() => File.Exists(shot), 1f, "capture written");

        // Saving asks for permission once and writes a copy whose bytes match the screenshot.
        photo.OnClickDown();
        Assert.Equal(1, PluginManager.Instance.permissionCount);
        Assert.True(File.Exists(PluginManager.Instance.sharePlugin.lastSavedPath));
        Assert.Equal(File.ReadAllBytes(shot), File.ReadAllBytes(PluginManager.Instance.sharePlugin.lastSavedPath));
        photo.OnClickTwitter();
        // The Twitter share text must begin with "Twitter: " and end with "| " followed by the
        // screenshot path.
        Assert.EndsWith("| " + shot, PluginManager.Instance.sharePlugin.lastShared);
        Assert.StartsWith("Twitter: ", PluginManager.Instance.sharePlugin.lastShared);

        photo.OnClickClose();
        // An email tap after Close shares nothing, so the last share is still the Twitter one.
        photo.OnClickEmail();
        Assert.StartsWith("Twitter: ", PluginManager.Instance.sharePlugin.lastShared);
        World.Until(() => photo == null, 2f, "popup closed");
        // The flash Image named "__temp" must be gone within a second of closing.
        World.Until(() => !System.Array.Exists(Object.FindObjectsOfType<Image>(), i => i.name == "__temp"), 1f, "flash gone");

        // Away from the breath states the camera leaves the baby alone.
        baby.Play("dressup_happy");
        DressupPageTests.dress.OnClickCamera();
        Assert.True(baby.GetCurrentAnimatorStateInfo(0).IsName("dressup_happy"));
        World.NoExceptions();
    }
}
