/*
 * Shows a spinning loading overlay during scene changes and blocks input underneath it.
 * EventManager's show and hide events toggle it directly. The scene-load event also stores the
 * load's AsyncOperation and starts a transition, during which Update spins the image. Unity's
 * sceneLoaded callback ends the transition and fades the overlay out. Handlers are added in
 * OnEnable and removed in OnDisable, so they stay paired.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoaderSplash : MonoBehaviour {
    public CanvasGroup  m_CanvasGroup;
    public Image        m_Image;
    public Image        m_UIBlocker;

    public bool InTransition {
        get {return _inTransition;}
    }

    bool                _inTransition;
    /// <summary>
    /// Degrees per second around the z axis. The negative sign reverses the spin direction; at 60
    /// fps each frame turns about 1.67 degrees.
    /// </summary>
    float               Speed = -100.0f;
    Vector3             Axis = new Vector3(0, 0, 1);
    RectTransform       _imageTransform;

    AsyncOperation      loadAsync;

    void Awake()
    {
        _imageTransform = m_Image.GetComponent<RectTransform>();
    }//awake

    void OnEnable()
    {
        EventManager.OnSceneLoadEvent += OnSceneLoad;
        SceneManager.sceneLoaded      += OnSceneLoaded;
        EventManager.OnShowLoaderEvent += OnShowLoader;
        EventManager.OnHideLoaderEvent += OnHideLoader;
    }//enable

    void OnDisable()
    {
        EventManager.OnSceneLoadEvent -= OnSceneLoad;
        SceneManager.sceneLoaded      -= OnSceneLoaded;
        EventManager.OnShowLoaderEvent -= OnShowLoader;
        EventManager.OnHideLoaderEvent -= OnHideLoader;
    }//disable

    public void Start()
    {
        HideForce();
    }

    void Update()
    {
        if (_inTransition)
        {
            // Rotate the loader image.
            _imageTransform.Rotate(Axis, Time.deltaTime * Speed);

            // When the load reports 0.97 or more, only the spinner is made invisible; the overlay
            // and the blocker stay up until sceneLoaded.
            if(loadAsync != null && loadAsync.progress >= 0.97f)
               m_Image.color = Color.clear;
        }
    }//update

    void OnShowLoader(EventData eData)
    {
        Show();
    }//OnShowLoader

    void OnHideLoader(EventData eData)
    {
        Hide();
    }//OnHideLoader

    void OnSceneLoad(EventData eData)
    {
       // No overlay is shown when the active scene is build index 0. Data["loadAsync"] must hold
       // an AsyncOperation, or the cast throws.
       if (SceneManager.GetActiveScene().buildIndex != 0)
       {
            loadAsync = (AsyncOperation)eData.Data["loadAsync"];

            _inTransition = true;

            Show();
       }
    }//OnSceneLoad

    /// <summary>
    /// Fires for every scene Unity loads, so any load ends the transition.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        _inTransition = false;
        Hide();
    }

    #region PUBLIC METHODS
    /// <summary>
    /// Instant version of Hide, with no fade.
    /// </summary>
    public void HideForce()
    {
        m_CanvasGroup.alpha = 0;
        m_Image.color = Color.clear;

        EnableControls(false);
    }//HideForce

    public void Hide()
    {
        Helpers.FadeOutCanvasGroup(m_CanvasGroup.gameObject, m_CanvasGroup, 0.25f, false);

        m_Image.color = Color.clear;

        EnableControls(false);
    }//Hide

    public void Show()
    {
        // Cancels any running fade-out so it cannot pull alpha back toward zero after it is set to
        // 1 below.
        LeanTween.cancel(this.m_CanvasGroup.gameObject);

        m_CanvasGroup.alpha = 1;
        m_Image.color = Color.white;

        EnableControls(true);
    }//Show

    /// <summary>
    /// Switches the image, the blocker and raycast blocking together, so input below is blocked
    /// only while the loader is shown.
    /// </summary>
    void EnableControls(bool state)
    {
        m_Image.enabled = state;
        m_UIBlocker.enabled = state;
        m_CanvasGroup.blocksRaycasts = state;
    }//EnableControls
    #endregion
}
