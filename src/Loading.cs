using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Screen cover (prefab "Loading") that survives the scene change: after its delay it loads
/// nextScene, waits for the new page to finish Init, then removes itself and tells that page.
/// </summary>
public class Loading : MonoBehaviour
{
    const float MAX_WAIT = 10f;

    public string nextScene;
    float m_delay = 0.5f;

    public static Loading Create(string scene, float delay)
    {
        var loading = Instantiate(Resources.Load<Loading>("Loading"));
        loading.nextScene = scene;
        loading.m_delay = delay;
        return loading;
    }

    IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);
        yield return new WaitForSeconds(m_delay);

        var oldPage = GamePageManager.gamePageInstance;
        SceneManager.LoadScene(nextScene);

        // A scene that brings no new page (say, one that cannot be loaded) just removes the cover.
        GamePageManager page = null;
        for (float t = 0f; t < MAX_WAIT; t += Time.deltaTime)
        {
            page = GamePageManager.gamePageInstance;
            if (page != null && !ReferenceEquals(page, oldPage) && page.IsReady) break;
            page = null;
            yield return null;
        }

        Destroy(gameObject);
        if (page != null) page.LoadingRemoved();
    }
}
