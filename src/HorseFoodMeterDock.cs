/*
 * Food gauge for the horse, built on the shared stick meter. Start draws the bar at once from the
 * stored food timer, and later food-meter events animate it. The plus button feeds the horse and
 * plays a particle trail along a random spline. When the horse is dying, it raises the feather
 * popup event instead. A private action worker, ticked every frame, moves the trail.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HorseFoodMeterDock : HorseMeterBase
{
	private ZActionWorker _worker;
	private GameObject _flyEffectObj;

    #region MonoBehaviour functions

	void Awake()
	{
        EventManager.OnHorseFoodMeterChangedEvent += OnMeterChanged;
        EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
        EventManager.OnHorseFeatherPopupEvent += OnHorseFeatherPopup;
        EventManager.OnHorseAddedEvent += OnHorseAdded;
        // The worker holds the running spline moves and is advanced from Update with the frame
        // time.
        _worker = new ZActionWorker();
        _flyEffectObj = Resources.Load("Prefabs/Map/FoodTrail_particle", typeof(GameObject)) as GameObject;
	}
	
	void OnDestroy()
	{
        EventManager.OnHorseFoodMeterChangedEvent -= OnMeterChanged;
        EventManager.OnHorseStateChangedEvent -= OnHorseStateChange;
        EventManager.OnHorseFeatherPopupEvent -= OnHorseFeatherPopup;
        EventManager.OnHorseAddedEvent -= OnHorseAdded;
	}

    void Update()
    {
        _worker.UpdateActions(Time.deltaTime);
    }

    protected new void Start()
    {
        StartMeter();
        CreateSticks();
        // Timer divided by its maximum gives the fill fraction; UpdateMeterForce clamps negatives
        // to 0.
        UpdateMeterForce(GameManager.Instance.Settings.User.HorseFoodTimer / MapConsts.HORSE_FOOD_MAX_TIME);

        // No horse yet: the gauge stays hidden until the horse-added event shows it.
        if (GameManager.Instance.Settings.User.HorseType < 0)
        {
            HideMeterForce();
        }
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Call when PlusButton on click
    /// </summary>
    public override void PlusButtonOnClick()
    {
        if (!IsOpened())
        {
            //Can feed only if it's not hidden
            return;
        }

        if (GameManager.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Dying)
        {
            //Show feather popup
            _showindSomething = true;
            EventData eventData = new EventData("OnHorseFeatherPopupEvent");
            eventData.Data["state"] = 1;
            GameManager.Instance.EventManager.CallOnHorseFeatherPopupEvent(eventData);
        }
        else
        {
            // The trail plays only when FeedHorse returns true.
            if (GameManager.Instance.Settings.FeedHorse())
            {
                PlayFlyEffect();
            }
        }
    }


    public void OnHorseStateChange(EventData e)
    {
    }

    public void OnHorseFeatherPopup(EventData e)
    {
        int _state = (int)e.Data["state"];
        if (_state == 1)
        {
            _showindSomething = false;
        }
        else
        {
        }
    }

    public void OnHorseAdded(EventData e)
    {
        ShowMeter();
    }

    #endregion

    private void PlayFlyEffect()
    {
        Vector3 start = new Vector3(342, 17, 0);
        Vector3 offset = new Vector3(0, 0, 0);
        GameObject _sample = Instantiate(_flyEffectObj, Vector3.zero, Quaternion.identity) as GameObject;
        _sample.transform.SetParent(transform, false);
        _sample.transform.localPosition = start;

        // Random.Range with ints excludes the upper bound, so this picks one of chip_get_1 to
        // chip_get_3.
        var splineData = GameManager.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", UnityEngine.Random.Range(1, 4))];

        MoveSplineAction action = new MoveSplineAction(_sample, splineData, start, offset, 1f);
        _worker.AddParalelAction(action);

        // The trail object is destroyed after 2.5 seconds whatever state its move is in.
        Destroy(_sample, 2.5f);
    }
}
