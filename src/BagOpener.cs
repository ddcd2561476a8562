/*
 * Plays a bag opening and closing animation frame by frame by showing one image of Frames at a
 * time. Add-item events open the bag and set how long it stays open; Update counts that time down
 * only once the bag is fully open and then plays the frames back to the first. Opening and closing
 * each advance one frame per Speed seconds through chained Invoke calls, and ButtonsGroup is
 * visible only while the bag is closed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagOpener : MonoBehaviour
{
    /// <summary>
    /// Seconds per frame step; with 10 frames a full opening takes 9 steps, 0.225 seconds.
    /// </summary>
    public float Speed = 0.025f;
    public List<Image> Frames;
    public CanvasGroup ButtonsGroup;
    public CanvasGroup Group;

    private int _currentFrame;
    private BagState _state;
    private float _timeToClose;
    
    void Awake()
    {
        EventManager.OnNeedAddItemToBagEvent += OnNeedAddItemToBag;

        CloseBagForce();
    }
    
    void OnDestroy()
    {
        EventManager.OnNeedAddItemToBagEvent -= OnNeedAddItemToBag;
    }

    void OnNeedAddItemToBag(EventData e)
    {
        float time = (float) e.Data["time"];

        // A bag that is closed or closing is opened again from its current frame; one that is
        // opening or open just keeps running.
        if (_state == BagState.Closed || _state == BagState.Closing)
        {
            OpenBag();
        }

        // Keeps the longer of the remaining and the requested time: 1 second left and a request
        // for 2.5 gives 2.5, while 3 left and 1 requested keeps 3.
        _timeToClose = Mathf.Max(time, _timeToClose);
    }
    
    void Update ()
    {
        if (_state == BagState.Opened)
        {
            _timeToClose -= Time.deltaTime;

            if (_timeToClose <= 0)
            {
                CloseBag();
            }
            
        }
        
        // Pressing T opens the bag too.
        if (Input.GetKeyDown(KeyCode.T))
        {
            OpenBag();
        }
    }

    void CloseBagForce()
    {
        _state = BagState.Closed;

        LeanTween.cancel(ButtonsGroup.gameObject);

        ButtonsGroup.alpha = 0;
        SetFrameForce(0);
        _timeToClose = 0;

        ButtonsGroup.alpha = 1;
        Group.alpha = 0;
    }

    void CloseBag()
    {
        _state = BagState.Closing;
        // CancelInvoke stops a pending opening step, so the frames reverse from the frame
        // currently shown.
        CancelInvoke();
        _timeToClose = 0;
        PlayingClosing();
    }

    void OpenBag()
    {
        _state = BagState.Opening;
        _timeToClose = 0;
        CancelInvoke();
        PlayingOpening();
        ButtonsGroup.alpha = 0;
        Group.alpha = 1;
    }

    void SetFrameForce(int f)
    {
        _currentFrame = f;

        for (int i = 0; i < Frames.Count; i++)
        {
            LeanTween.cancel(Frames[i].gameObject);

            Color color = Frames[i].color;

            // Only frame f stays visible; every other frame is hidden and its tweens cancelled.
            if (f == i)
            {
                color.a = 1;
            }
            else
            {
                color.a = 0;
            }

            Frames[i].color = color;
        }
    }
    
    void PlayingClosing()
    {
        // Reaching frame 0 ends the closing: the bag is hidden and the buttons shown again.
        if (_currentFrame == 0)
        {
            _state = BagState.Closed;
            ButtonsGroup.alpha = 1;
            Group.alpha = 0;
            return;
        }

        Helpers.SetImageAlpha(Frames[_currentFrame], 0);
        _currentFrame--;
        Helpers.SetImageAlpha(Frames[_currentFrame], 1);

        Invoke("PlayingClosing", Speed);
    }

    void PlayingOpening()
    {
        // Reaching the last frame marks the bag as open, which starts the countdown in Update.
        if (_currentFrame == Frames.Count - 1)
        {
            _state = BagState.Opened;
            return;
        }

        Helpers.SetImageAlpha(Frames[_currentFrame], 0);
        _currentFrame++;
        Helpers.SetImageAlpha(Frames[_currentFrame], 1);

        Invoke("PlayingOpening", Speed);
    }
}
