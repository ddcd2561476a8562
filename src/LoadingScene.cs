/*
 * Loads the scene named in GameFlow.SceneToTransit asynchronously and mirrors its progress on a
 * slider and a percentage text each frame until loading finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    public Slider Progress;
    public Text ProgressText;

    private AsyncOperation async;

    void Start()
    {
        StartCoroutine(LoadAsynk());
    }

    public IEnumerator LoadAsynk()
    {
        string level = GameFlow.SceneToTransit;
        Progress.value = 0;
        ProgressText.text = "0%";

        async = SceneManager.LoadSceneAsync(level);
        while (!async.isDone)
        {
            // The cast truncates, so progress 0.456 shows 45%.
            int loadProgress = (int)(async.progress * 100);
            ProgressText.text = loadProgress.ToString() + "%";
            Progress.value = async.progress;
            yield return null;
        }
    }

    private void TransitEnable()
    {
        async.allowSceneActivation = true;
    }
}
