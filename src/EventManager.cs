/*
 * Keeps many static events that share one delegate type, each paired with an instance method that
 * raises it. Systems subscribe with += on the static event and raise it through any EventManager
 * instance. The constructor stores nothing, so every instance reaches the same handlers. A raise
 * hands one optional EventData, null by default, to every current handler in turn, and does
 * nothing when no handler is attached. Handlers stay registered until removed, and the static
 * events outlive every instance.
 */
using UnityEngine;

public class EventManager
{
    /// <summary>
    /// Holds no state, so any number of instances can exist and each one raises the same static
    /// events; creating one per caller costs only the allocation.
    /// </summary>
    public EventManager() {}

    #region Leaderboard Events
    /// <summary>
    /// Subscribers attach with EventManager.OnSceneLoadEvent += handler; C# lets only the declaring
    /// class invoke an event, which is why each event has a public Call method beside it.
    /// </summary>
    public static event EventController.MethodContainer OnSceneLoadEvent;
    /// <summary>
    /// The parameter defaults to null, so a caller that writes CallOnSceneLoadEvent() hands every
    /// handler a null EventData; handlers must test ob before reading ob.Data.
    /// </summary>
    public void CallOnSceneLoadEvent(EventData ob = null)
    {
        // Invoking an event with no subscribers would throw NullReferenceException, since the
        // field is null until the first += and becomes null again once the last handler is
        // removed; this check turns that case into a no-op.
        if (OnSceneLoadEvent != null)
        {
            // Handlers run one after another on the calling thread, in the order they subscribed,
            // and this call returns only after the last one; an exception from one handler skips
            // the remaining handlers and propagates to the caller.
            OnSceneLoadEvent(ob);
        }
    }

    /// <summary>
    /// Adding the same handler twice makes it run twice per raise, and -= removes one occurrence,
    /// so a subscriber that registers on every enable must unregister just as often.
    /// </summary>
    public static event EventController.MethodContainer OnLeaderboardEvent;
    public void CallOnLeaderboardEvent(EventData ob = null)
    {
        if (OnLeaderboardEvent != null)
        {
            OnLeaderboardEvent(ob);
        }
    }

    /// <summary>
    /// Show and hide loader are two independent events; nothing here counts or pairs them, so two
    /// shows followed by one hide reach the handlers as exactly those three separate calls.
    /// </summary>
    public static event EventController.MethodContainer OnShowLoaderEvent;
    public void CallOnShowLoaderEvent(EventData ob = null)
    {
        if (OnShowLoaderEvent != null)
        {
            OnShowLoaderEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideLoaderEvent;
    public void CallOnHideLoaderEvent(EventData ob = null)
    {
        if (OnHideLoaderEvent != null)
        {
            OnHideLoaderEvent(ob);
        }
    }

    /// <summary>
    /// Every event here follows one shape, so adding an event means adding both an event field of
    /// this delegate type and a Call method that checks for null before invoking it.
    /// </summary>
    public static event EventController.MethodContainer OnLeaderboardRefilledEvent;
    public void CallOnLeaderboardRefilledEvent(EventData ob = null)
    {
        if (OnLeaderboardRefilledEvent != null)
        {
            OnLeaderboardRefilledEvent(ob);
        }
    }


    #endregion

    #region Cursor System Events

    /// <summary>
    /// If a handler raises another event from inside its call, that event's handlers run to
    /// completion first, and only then do the remaining handlers of this event run.
    /// </summary>
    public static event EventController.MethodContainer OnChangeCursorSystemCustom;
    public void CallOnChangeCursorSystemCustom(EventData ob = null)
    {
        if (OnChangeCursorSystemCustom != null)
        {
            OnChangeCursorSystemCustom(ob);
        }
    }
    #endregion


    #region Start Level Animation Events

    /// <summary>
    /// A static event keeps a reference to each subscriber's target object, so an object that
    /// subscribes and never unsubscribes stays reachable and keeps receiving raises after it is no
    /// longer in use; Unity objects need to remove their handlers when disabled or destroyed.
    /// </summary>
    public static event EventController.MethodContainer OnStartLevelAnimationFinishedEvent;
    public void CallOnStartLevelAnimationFinishedEvent(EventData ob = null)
    {
        if (OnStartLevelAnimationFinishedEvent != null)
        {
            OnStartLevelAnimationFinishedEvent(ob);
        }
    }
    #endregion


    #region  Amedeus Dialogues Events

    /// <summary>
    /// A handler that removes itself or others during a raise does not change the current raise:
    /// the delegate read here is immutable, so removed handlers still run this time, and handlers
    /// added during the raise wait for the next one.
    /// </summary>
    public static event EventController.MethodContainer OnEventToAmadeusDialog;
    public void CallOnEventToAmadeusDialog(EventData ob = null)
    {
        if (OnEventToAmadeusDialog != null)
        {
            OnEventToAmadeusDialog(ob);
        }
    }
    #endregion

    #region  Teleports Events

    /// <summary>
    /// The raise method carries an Event suffix that the event name lacks:
    /// CallOnTeleportToMainMenuEvent raises OnTeleportToMainMenu.
    /// </summary>
    public static event EventController.MethodContainer OnTeleportToMainMenu;
    public void CallOnTeleportToMainMenuEvent(EventData ob = null)
    {
        if (OnTeleportToMainMenu != null)
        {
            OnTeleportToMainMenu(ob);
        }
    }
    #endregion

    #region Main Menu Windows Events

    /// <summary>
    /// The same EventData reference goes to every handler, so if an earlier handler adds or changes
    /// a key in Data, handlers subscribed later see that change.
    /// </summary>
    public static event EventController.MethodContainer OnShowWindowEvent;
    /// <summary>
    /// A single method subscribed to several events can tell the raises apart only through
    /// ob.Data["EventId"], which exists when the caller built ob with EventData's constructor; a
    /// null ob carries nothing.
    /// </summary>
    public void CallOnShowWindowEvent(EventData ob = null)
    {
        if (OnShowWindowEvent != null)
        {
            OnShowWindowEvent(ob);
        }
    }

    /// <summary>
    /// A hide raise reaches the handlers even if no show was raised before it; any record of which
    /// window is open lives in the handlers, not here.
    /// </summary>
    public static event EventController.MethodContainer OnHideWindowEvent;
    public void CallOnHideWindowEvent(EventData ob = null)
    {
        if (OnHideWindowEvent != null)
        {
            OnHideWindowEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowPopUpEvent;
    public void CallOnShowPopUpEvent(EventData ob = null)
    {
        if (OnShowPopUpEvent != null)
        {
            OnShowPopUpEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHidePopUpEvent;
    public void CallOnHidePopUpEvent(EventData ob = null)
    {
        if (OnHidePopUpEvent != null)
        {
            OnHidePopUpEvent(ob);
        }
    }
    #endregion


    #region  Ingame Items Events

    /// <summary>
    /// The name is spelled OnItemCollectedShowAnimaion, and every += and -= site must use that
    /// exact spelling, so renaming it means changing all of them together.
    /// </summary>
    public static event EventController.MethodContainer OnItemCollectedShowAnimaion;
    public void CallOnItemCollectedShowAnimaion(EventData ob = null)
    {
        if (OnItemCollectedShowAnimaion != null)
        {
            OnItemCollectedShowAnimaion(ob);
        }
    }

    public static event EventController.MethodContainer OnInvenoryItemCollectedEvent;
    public void CallOnInvenoryItemCollectedEvent(EventData ob = null)
    {
        if (OnInvenoryItemCollectedEvent != null)
        {
            OnInvenoryItemCollectedEvent(ob);
        }
    }

    /// <summary>
    /// A handler that should react to every kind of collectible must subscribe to each of these
    /// collected events separately; raising one never raises the others.
    /// </summary>
    public static event EventController.MethodContainer OnGoldBarCollectedEvent;
    public void CallOnGoldBarCollectedEvent(EventData ob = null)
    {
        if (OnGoldBarCollectedEvent != null)
        {
            OnGoldBarCollectedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnInstaChargeCollectedEvent;
    public void CallOnInstaChargeCollectedEvent(EventData ob = null)
    {
        if (OnInstaChargeCollectedEvent != null)
        {
            OnInstaChargeCollectedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnResourcePotCollectedEvent;
    public void CallOnResourcePotCollectedEvent(EventData ob = null)
    {
        if (OnResourcePotCollectedEvent != null)
        {
            OnResourcePotCollectedEvent(ob);
        }
    }

    #endregion

    #region Scores Point events
    /// <summary>
    /// Values in Data are stored as object, so value types are boxed and handlers must unbox with
    /// the exact type; a boxed int 120 read with (long) throws InvalidCastException, while (int)
    /// returns 120.
    /// </summary>
    public static event EventController.MethodContainer OnMatchSwapEvent;
    public void CallOnMatchSwapEvent(EventData ob = null)
    {
        if (OnMatchSwapEvent != null)
        {
            OnMatchSwapEvent(ob);
        }
    }

    /// <summary>
    /// Whatever EventData the caller built is passed through untouched; no count is computed or
    /// checked here, so handlers see exactly the value the raiser stored.
    /// </summary>
    public static event EventController.MethodContainer OnPointsCountChangedEvent;
    public void CallOnPointsCountChangedEvent(EventData ob = null)
    {
        if (OnPointsCountChangedEvent != null)
        {
            OnPointsCountChangedEvent(ob);
        }
    }

    /// <summary>
    /// If one handler adds points and another redraws text from them, the order between the two
    /// comes only from the order in which they subscribed to this event.
    /// </summary>
    public static event EventController.MethodContainer OnAddScorePoints;
    public void CallOnAddScorePoints(EventData ob = null)
    {
        if (OnAddScorePoints != null)
        {
            OnAddScorePoints(ob);
        }
    }

    /// <summary>
    /// A handler that raises this same event again recurses, and nothing here stops the loop, so
    /// such a handler needs its own exit condition before the stack overflows.
    /// </summary>
    public static event EventController.MethodContainer OnScoreTextUpdatedEvent;
    public void CallOnScoreTextUpdatedEvent(EventData ob = null)
    {
        if (OnScoreTextUpdatedEvent != null)
        {
            OnScoreTextUpdatedEvent(ob);
        }
    }

    #endregion

    #region  Level Tiles Cleared Notify Events
    public static event EventController.MethodContainer OnShowLevelTilesClearedNotify;
    public void CallOnShowLevelTilesClearedNotify(EventData ob = null)
    {
        if (OnShowLevelTilesClearedNotify != null)
        {
            OnShowLevelTilesClearedNotify(ob);
        }
    }

    public static event EventController.MethodContainer OnHideLevelTilesClearedNotify;
    public void CallOnHideLevelTilesClearedNotify(EventData ob = null)
    {
        if (OnHideLevelTilesClearedNotify != null)
        {
            OnHideLevelTilesClearedNotify(ob);
        }
    }

    /// <summary>
    /// There is no queue, so a popup raised before its handler subscribes is lost rather than
    /// delivered later.
    /// </summary>
    public static event EventController.MethodContainer OnShowGoalAchievedPopup;
    public void CallOnShowGoalAchievedPopup(EventData ob = null)
    {
        if (OnShowGoalAchievedPopup != null)
        {
            OnShowGoalAchievedPopup(ob);
        }
    }
    #endregion

    #region StatisticManager Events


    public static event EventController.MethodContainer OnStatisticSendOk;
    public void CallOnStatisticSendOk(EventData ob = null)
    {
        if (OnStatisticSendOk != null)
        {
            OnStatisticSendOk(ob);
        }
    }

    /// <summary>
    /// Success and failure are separate events, so code waiting for the result of a send must
    /// subscribe to both to hear either outcome; nothing here links them.
    /// </summary>
    public static event EventController.MethodContainer OnStatisticSendFail;
    public void CallOnStatisticSendFail(EventData ob = null)
    {
        if (OnStatisticSendFail != null)
        {
            OnStatisticSendFail(ob);
        }
    }

    public static event EventController.MethodContainer OnSettingsSendOk;
    public void CallOnSettingsSendOk(EventData ob = null)
    {
        if (OnSettingsSendOk != null)
        {
            OnSettingsSendOk(ob);
        }
    }

    public static event EventController.MethodContainer OnSettingsSendFail;
    public void CallOnSettingsSendFail(EventData ob = null)
    {
        if (OnSettingsSendFail != null)
        {
            OnSettingsSendFail(ob);
        }
    }


    #endregion


    #region PowerUpManager Events

    /// <summary>
    /// Raising from a worker thread runs the handlers on that thread, because the delegate is
    /// called directly; handlers that touch Unity objects need the raise to come from the main
    /// thread.
    /// </summary>
    public static event EventController.MethodContainer OnObstacleItemSaveLoadEvent;
    public void CallOnObstacleItemSaveLoadEvent(EventData ob = null)
    {
        if (OnObstacleItemSaveLoadEvent != null)
        {
            OnObstacleItemSaveLoadEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnObstacleItemCollectedEvent;
    public void CallOnObstacleItemCollectedEvent(EventData ob = null)
    {
        if (OnObstacleItemCollectedEvent != null)
        {
            OnObstacleItemCollectedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPlayObstacleUnlockAnimEvent;
    public void CallOnPlayObstacleUnlockAnimEvent(EventData ob = null)
    {
        if (OnPlayObstacleUnlockAnimEvent != null)
        {
            OnPlayObstacleUnlockAnimEvent(ob);
        }
    }

    /// <summary>
    /// The delegate returns void, so a handler that must report back has to write into ob.Data,
    /// which needs a non-null ob, or raise another event.
    /// </summary>
    public static event EventController.MethodContainer OnObstacleItemUsedEvent;
    public void CallOnObstacleItemUsedEvent(EventData ob = null)
    {
        if (OnObstacleItemUsedEvent != null)
        {
            OnObstacleItemUsedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowObstaclePopupEvent;
    public void CallOnShowObstaclePopupEvent(EventData ob = null)
    {
        if (OnShowObstaclePopupEvent != null)
        {
            OnShowObstaclePopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideObstaclePopupEvent;
    public void CallOnHideObstaclePopupEvent(EventData ob = null)
    {
        if (OnHideObstaclePopupEvent != null)
        {
            OnHideObstaclePopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowObstacleMoveButtonEvent;
    public void CallOnShowObstacleMoveButtonEvent(EventData ob = null)
    {
        if (OnShowObstacleMoveButtonEvent != null)
        {
            OnShowObstacleMoveButtonEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideObstacleMoveButtonEvent;
    public void CallOnHideObstacleMoveButtonEvent(EventData ob = null)
    {
        if (OnHideObstacleMoveButtonEvent != null)
        {
            OnHideObstacleMoveButtonEvent(ob);
        }
    }

    /// <summary>
    /// A click raised before any handler subscribes is dropped by the null check, so a button wired
    /// to this before its handler attaches does nothing.
    /// </summary>
    public static event EventController.MethodContainer OnObstacleMoveButtonClickedEvent;
    public void CallOnObstacleMoveButtonClickedEvent(EventData ob = null)
    {
        if (OnObstacleMoveButtonClickedEvent != null)
        {
            OnObstacleMoveButtonClickedEvent(ob);
        }
    }
    #endregion

    #region Treasure chest items
    public static event EventController.MethodContainer OnShowTreasureChestPopupEvent;
    public void CallOnShowTreasureChestPopupEvent(EventData ob = null)
    {
        if (OnShowTreasureChestPopupEvent != null)
        {
            OnShowTreasureChestPopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideTreasureChestPopupEvent;
    public void CallOnHideTreasureChestPopupEvent(EventData ob = null)
    {
        if (OnHideTreasureChestPopupEvent != null)
        {
            OnHideTreasureChestPopupEvent(ob);
        }
    }

    /// <summary>
    /// One raise makes a single pass over the handlers, but a handler subscribed twice acts on the
    /// same key use twice.
    /// </summary>
    public static event EventController.MethodContainer OnChestKeyUsedEvent;
    public void CallOnChestKeyUsedEvent(EventData ob = null)
    {
        if (OnChestKeyUsedEvent != null)
        {
            OnChestKeyUsedEvent(ob);
        }
    }
    #endregion

    #region Resource Vein Events
    public static event EventController.MethodContainer OnResourceVeinGiveResource;
    public void CallOnResourceVeinGiveResource(EventData ob = null)
    {
        if (OnResourceVeinGiveResource != null)
        {
            OnResourceVeinGiveResource(ob);
        }
    }

    /// <summary>
    /// Give and depleted are independent raises; nothing here orders them, so a handler cannot
    /// assume a give never arrives after a depleted.
    /// </summary>
    public static event EventController.MethodContainer OnResourceVeinDepleted;
    public void CallOnResourceVeinDepleted(EventData ob = null)
    {
        if (OnResourceVeinDepleted != null)
        {
            OnResourceVeinDepleted(ob);
        }
    }
    #endregion

    #region  PowerUps Events

    public static event EventController.MethodContainer OnFreePowerUpClickedEvent;
    public void CallOnFreePowerUpClickedEvent(EventData ob = null)
    {
        if (OnFreePowerUpClickedEvent != null)
        {
            OnFreePowerUpClickedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnEventFromResurrectWindowEvent;
    public void CallOnEventFromResurrectWindowEvent(EventData ob = null)
    {
        if (OnEventFromResurrectWindowEvent != null)
        {
            OnEventFromResurrectWindowEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnAddPowerUpFromMeterEvent;
    public void CallOnAddPowerUpFromMeterEvent(EventData ob = null)
    {
        if (OnAddPowerUpFromMeterEvent != null)
        {
            OnAddPowerUpFromMeterEvent(ob);
        }
    }

    /// <summary>
    /// Clicked, selected and used are three separate events; raising one never raises the others,
    /// so a flow through all three needs each one raised explicitly by its caller.
    /// </summary>
    public static event EventController.MethodContainer OnPowerUpClickedEvent;
    public void CallOnPowerUpClickedEvent(EventData ob = null)
    {
        if (OnPowerUpClickedEvent != null)
        {
            OnPowerUpClickedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpSelectedEvent;
    public void CallOnPowerUpSelectedEvent(EventData ob = null)
    {
        if (OnPowerUpSelectedEvent != null)
        {
            OnPowerUpSelectedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnPowerUpUsedEvent;
    public void CallOnPowerUpUsedEvent(EventData ob = null)
    {
        if (OnPowerUpUsedEvent != null)
        {
            OnPowerUpUsedEvent(ob);
        }
    }

    /// <summary>
    /// The name OnPowerUpDropedOnFieldEvent is used as it stands by both the event and its raise
    /// method.
    /// </summary>
    public static event EventController.MethodContainer OnPowerUpDropedOnFieldEvent;
    public void CallOnPowerUpDropedOnFieldEvent(EventData ob = null)
    {
        if (OnPowerUpDropedOnFieldEvent != null)
        {
            OnPowerUpDropedOnFieldEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMorningstarCounterShowEvent;
    public void CallOnMorningstarCounterShowEvent(EventData ob = null)
    {
        if (OnMorningstarCounterShowEvent != null)
        {
            OnMorningstarCounterShowEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnMorningstarCounterHideEvent;
    public void CallOnMorningstarCounterHideEvent(EventData ob = null)
    {
        if (OnMorningstarCounterHideEvent != null)
        {
            OnMorningstarCounterHideEvent(ob);
        }
    }

    /// <summary>
    /// An update can be raised without any show before it, so handlers that draw the counter should
    /// cope with an update that arrives first or alone.
    /// </summary>
    public static event EventController.MethodContainer OnMorningstarCounterUpdateEvent;
    public void CallOnMorningstarCounterUpdateEvent(EventData ob = null)
    {
        if (OnMorningstarCounterUpdateEvent != null)
        {
            OnMorningstarCounterUpdateEvent(ob);
        }
    }
    #endregion

    #region  Popup Window Events
    public static event EventController.MethodContainer OnPlaySmashAnim;
    public void CallOnPlaySmashAnim(EventData ob = null)
    {
        if (OnPlaySmashAnim != null)
        {
            OnPlaySmashAnim(ob);
        }
    }
    #endregion



    #region System Reset Manager
    public static event EventController.MethodContainer OnDownsonRodEvent;
    public void CallOnDownsonRodEvent(EventData ob = null)
    {
        if (OnDownsonRodEvent != null)
        {
            OnDownsonRodEvent(ob);
        }
    }
    #endregion


    #region Game Field manager

    public static event EventController.MethodContainer OnUpdateMatch3Cursor;
    public void CallOnUpdateMatch3Cursor(EventData ob = null)
    {
        if (OnUpdateMatch3Cursor != null)
        {
            OnUpdateMatch3Cursor(ob);
        }
    }

    public static event EventController.MethodContainer OnSetMatch3Cursor;
    public void CallOnSetMatch3Cursor(EventData ob = null)
    {
        if (OnSetMatch3Cursor != null)
        {
            OnSetMatch3Cursor(ob);
        }
    }

    /// <summary>
    /// A remove may be raised when no cursor was set; the raise behaves the same either way, so
    /// handlers must treat a second remove as harmless.
    /// </summary>
    public static event EventController.MethodContainer OnRemoveMatch3Cursor;
    public void CallOnRemoveMatch3Cursor(EventData ob = null)
    {
        if (OnRemoveMatch3Cursor != null)
        {
            OnRemoveMatch3Cursor(ob);
        }
    }

    public static event EventController.MethodContainer OnFinishLevelButtonPressed;
    public void CallOnFinishLevelButtonPressed(EventData ob = null)
    {
        if (OnFinishLevelButtonPressed != null)
        {
            OnFinishLevelButtonPressed(ob);
        }
    }

    /// <summary>
    /// This raise method drops the On prefix the others use, while the event keeps it:
    /// CallStopUpdateBoard raises OnStopUpdateBoard.
    /// </summary>
    public static event EventController.MethodContainer OnStopUpdateBoard;
    public void CallStopUpdateBoard(EventData ob = null)
    {
        if (OnStopUpdateBoard != null)
        {
            OnStopUpdateBoard(ob);
        }
    }
    

    /// <summary>
    /// Handlers run before this method returns, so code after a CallOnQuickRestartLevelPressed call
    /// already sees whatever the handlers changed.
    /// </summary>
    public static event EventController.MethodContainer OnQuickRestartLevelPressed;
    public void CallOnQuickRestartLevelPressed(EventData ob = null)
    {
        if (OnQuickRestartLevelPressed != null)
        {
            OnQuickRestartLevelPressed(ob);
        }
    }

    public static event EventController.MethodContainer OnPlayFinalCaveAnimation;
    public void CallOnPlayFinalCaveAnimation(EventData ob = null)
    {
        if (OnPlayFinalCaveAnimation != null)
        {
            OnPlayFinalCaveAnimation(ob);
        }
    }

    /// <summary>
    /// Callers may omit ob; a handler that reads ob.Data without checking ob throws
    /// NullReferenceException, which also ends the raise for the handlers after it.
    /// </summary>
    public static event EventController.MethodContainer OnShowOutOfMovesWindow;
    public void CallOnShowOutOfMovesWindow(EventData ob = null)
    {
        if (OnShowOutOfMovesWindow != null)
        {
            OnShowOutOfMovesWindow(ob);
        }
    }
    
    /// <summary>
    /// A change in moves reaches handlers only as what the caller stored in Data, so a handler
    /// cannot know the previous value unless the raiser put it there too.
    /// </summary>
    public static event EventController.MethodContainer OnChangeMovesEvent;
    public void CallOnChangeMovesEvent(EventData ob = null)
    {
        if (OnChangeMovesEvent != null)
        {
            OnChangeMovesEvent(ob);
        }
    }
    #endregion
 

    #region Resource Manager
    public static event EventController.MethodContainer OnResourceCollectedEvent;
    public void CallOnResourceCollectedEvent(EventData ob = null)
    {
        if (OnResourceCollectedEvent != null)
        {
            OnResourceCollectedEvent(ob);
        }
    }
    #endregion

    #region  Commit Resources Events

    public static event EventController.MethodContainer OnShowAddResourceEffect;
    public void CallOnShowAddResourceEffect(EventData ob = null)
    {
        if (OnShowAddResourceEffect != null)
        {
            OnShowAddResourceEffect(ob);
        }
    }
    #endregion

    #region Stats Parameters Events

    public static event EventController.MethodContainer OnLivesCountChangedEvent;
    public void CallOnLivesCountChangedEvent(EventData ob = null)
    {
        if (OnLivesCountChangedEvent != null)
        {
            OnLivesCountChangedEvent(ob);
        }
    }

    /// <summary>
    /// A handler that needs both lives and gold must subscribe to OnLivesCountChangedEvent and
    /// OnGoldCountChangedEvent separately; neither raise carries the other value unless the caller
    /// added it to Data.
    /// </summary>
    public static event EventController.MethodContainer OnGoldCountChangedEvent;
    public void CallOnGoldCountChangedEvent(EventData ob = null)
    {
        if (OnGoldCountChangedEvent != null)
        {
            OnGoldCountChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHorseFoodMeterChangedEvent;
    public void CallOnHorseFoodMeterChangedEvent(EventData ob = null)
    {
        if (OnHorseFoodMeterChangedEvent != null)
        {
            OnHorseFoodMeterChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHorseStaminaMeterChangedEvent;
    public void CallOnHorseStaminaMeterChangedEvent(EventData ob = null)
    {
        if (OnHorseStaminaMeterChangedEvent != null)
        {
            OnHorseStaminaMeterChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHorseStateChangedEvent;
    public void CallOnHorseStateChangedEvent(EventData ob = null)
    {
        if (OnHorseStateChangedEvent != null)
        {
            OnHorseStateChangedEvent(ob);
        }
    }

    /// <summary>
    /// OnPowerUpChangedEvent is a different event from those in the PowerUps region; subscribing to
    /// one does not hear raises of the others.
    /// </summary>
    public static event EventController.MethodContainer OnPowerUpChangedEvent;
    public void CallOnPowerUpChangedEvent(EventData ob = null)
    {
        if (OnPowerUpChangedEvent != null)
        {
            OnPowerUpChangedEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHorseFeatherPopupEvent;
    public void CallOnHorseFeatherPopupEvent(EventData ob = null)
    {
        if (OnHorseFeatherPopupEvent != null)
        {
            OnHorseFeatherPopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnUpgradeUnlockedEvent;
    public void CallOnUpgradeUnlockedEvent(EventData ob = null)
    {
        if (OnUpgradeUnlockedEvent != null)
        {
            OnUpgradeUnlockedEvent(ob);
        }
    }
    #endregion

    #region Widget Manager

    public static event EventController.MethodContainer OnShowGatePopupEvent;
    public void CallOnShowGatePopupEvent(EventData ob = null)
    {
        if (OnShowGatePopupEvent != null)
        {
            OnShowGatePopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideGatePopupEvent;
    public void CallOnHideGatePopupEvent(EventData ob = null)
    {
        if (OnHideGatePopupEvent != null)
        {
            OnHideGatePopupEvent(ob);
        }
    }
    #endregion

    #region Quest Events
    public static event EventController.MethodContainer OnQuestRewardNeededEvent;
    public void CallOnQuestRewardNeededEvent(EventData ob = null)
    {
        if (OnQuestRewardNeededEvent != null)
        {
            OnQuestRewardNeededEvent(ob);
        }
    }

    /// <summary>
    /// Reward-needed and completed are separate raises with no order enforced here; a handler that
    /// expects one before the other depends on the order in which the raiser calls them.
    /// </summary>
    public static event EventController.MethodContainer OnQuestCompletedEvent;
    public void CallOnQuestCompletedEvent(EventData ob = null)
    {
        if (OnQuestCompletedEvent != null)
        {
            OnQuestCompletedEvent(ob);
        }
    }
    #endregion





    #region  Horse Manager Events
    public static event EventController.MethodContainer OnHorseAddedEvent;
    public void CallOnHorseAddedEvent(EventData ob = null)
    {
        if (OnHorseAddedEvent != null)
        {
            OnHorseAddedEvent(ob);
        }
    }
    #endregion

    #region App42 Manager Events
    /// <summary>
    /// If one handler reloads state that later handlers read, subscription order decides whether
    /// those later handlers see the old state or the new one.
    /// </summary>
    public static event EventController.MethodContainer OnUserChangedEvent;
    public void CallOnUserChangedEvent(EventData ob = null)
    {
        if (OnUserChangedEvent != null)
        {
            OnUserChangedEvent(ob);
        }
    }
    #endregion

    #region  Global Events
    public static event EventController.MethodContainer OnTutorialNeededEvent;
    public void CallOnTutorialNeededEvent(EventData ob = null)
    {
        if (OnTutorialNeededEvent != null)
        {
            OnTutorialNeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnTutorialCloseNeededEvent;
    public void CallOnTutorialCloseNeededEvent(EventData ob = null)
    {
        if (OnTutorialCloseNeededEvent != null)
        {
            OnTutorialCloseNeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnOpenFormNeededEvent;
    public void CallOnOpenFormNeededEvent(EventData ob = null)
    {
        if (OnOpenFormNeededEvent != null)
        {
            OnOpenFormNeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnIntroCompleteEvent;
    public void CallOnIntroCompleteEvent(EventData ob = null)
    {
        if (OnIntroCompleteEvent != null)
        {
            OnIntroCompleteEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowUINeededEvent;
    public void CallOnShowUINeededEvent(EventData ob = null)
    {
        if (OnShowUINeededEvent != null)
        {
            OnShowUINeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnShowCautionPopupEvent;
    public void CallOnShowCautionPopupEvent(EventData ob = null)
    {
        if (OnShowCautionPopupEvent != null)
        {
            OnShowCautionPopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnHideCautionPopupEvent;
    public void CallOnHideCautionPopupEvent(EventData ob = null)
    {
        if (OnHideCautionPopupEvent != null)
        {
            OnHideCautionPopupEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnToggleMapUINeededEvent;
    public void CallOnToggleMapUINeededEvent(EventData ob = null)
    {
        if (OnToggleMapUINeededEvent != null)
        {
            OnToggleMapUINeededEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedPlusCommedationAnimEvent;
    public void CallOnNeedPlusCommedationAnimEvent(EventData ob = null)
    {
        if (OnNeedPlusCommedationAnimEvent != null)
        {
            OnNeedPlusCommedationAnimEvent(ob);
        }
    }

    /// <summary>
    /// Each raise is one synchronous call, so raising this twice in a row runs every handler twice;
    /// nothing merges the two calls.
    /// </summary>
    public static event EventController.MethodContainer OnCommitResourcesEvent;
    public void CallOnCommitResourcesEvent(EventData ob = null)
    {
        if (OnCommitResourcesEvent != null)
        {
            OnCommitResourcesEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedSaveLevelEvent;
    public void CallOnNeedSaveLevelEvent(EventData ob = null)
    {
        if (OnNeedSaveLevelEvent != null)
        {
            OnNeedSaveLevelEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedUpdateBlacksmithBubbleEvent;
    public void CallOnNeedUpdateBlacksmithBubbleEvent(EventData ob = null)
    {
        if (OnNeedUpdateBlacksmithBubbleEvent != null)
        {
            OnNeedUpdateBlacksmithBubbleEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedUpdateSlotMachineBubbleEvent;
    public void CallOnNeedUpdateSlotMachineBubbleEvent(EventData ob = null)
    {
        if (OnNeedUpdateSlotMachineBubbleEvent != null)
        {
            OnNeedUpdateSlotMachineBubbleEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnCaveMarkerPositionChangedEvent;
    public void CallOnCaveMarkerPositionChangedEvent(EventData ob = null)
    {
        if (OnCaveMarkerPositionChangedEvent != null)
        {
            OnCaveMarkerPositionChangedEvent(ob);
        }
    }

    /// <summary>
    /// Nothing in this class watches the screen, so handlers hear a resolution change only when
    /// some caller invokes this method.
    /// </summary>
    public static event EventController.MethodContainer OnScreenResolutionChangedEvent;
    public void CallOnScreenResolutionChangedEvent(EventData ob = null)
    {
        if (OnScreenResolutionChangedEvent != null)
        {
            OnScreenResolutionChangedEvent(ob);
        }
    }

    /// <summary>
    /// If a handler throws while adding to the bag, the handlers after it do not run, and the
    /// caller of CallOnNeedAddItemToBagEvent receives that exception.
    /// </summary>
    public static event EventController.MethodContainer OnNeedAddItemToBagEvent;
    public void CallOnNeedAddItemToBagEvent(EventData ob = null)
    {
        if (OnNeedAddItemToBagEvent != null)
        {
            OnNeedAddItemToBagEvent(ob);
        }
    }
    #endregion

    #region Tutorial Hints Events
    public static event EventController.MethodContainer OnNeedTutor8Event;
    public void CallOnNeedTutor8Event(EventData ob = null)
    {
        if (OnNeedTutor8Event != null)
        {
            OnNeedTutor8Event(ob);
        }
    }

    public static event EventController.MethodContainer OnNeedTutor37Event;
    public void CallOnNeedTutor37Event(EventData ob = null)
    {
        if (OnNeedTutor37Event != null)
        {
            OnNeedTutor37Event(ob);
        }
    }

    /// <summary>
    /// This event has no On prefix, and its raise method is CallTutor8HintEvent.
    /// </summary>
    public static event EventController.MethodContainer Tutor8HintEvent;
    public void CallTutor8HintEvent(EventData ob = null)
    {
        if (Tutor8HintEvent != null)
        {
            Tutor8HintEvent(ob);
        }
    }

    public static event EventController.MethodContainer OnTutor35Event;
    public void CallOnTutor35Event(EventData ob = null)
    {
        if (OnTutor35Event != null)
        {
            OnTutor35Event(ob);
        }
    }
    #endregion

    #region Slot machine
    public static event EventController.MethodContainer OnOneSlotMachineClosed;
    public void CallOnOneSlotMachineClosed(EventData ob = null)
    {
        if (OnOneSlotMachineClosed != null)
        {
            OnOneSlotMachineClosed(ob);
        }
    }

    #endregion

    #region Facebook Manager

    public static event EventController.MethodContainer OnFacebookLoginClosed;
    public void CallOnFacebookLoginClosed(EventData ob = null)
    {
        if (OnFacebookLoginClosed != null)
        {
            OnFacebookLoginClosed(ob);
        }
    }

    /// <summary>
    /// Closed and login are separate events, so a window waiting for either outcome must subscribe
    /// to both.
    /// </summary>
    public static event EventController.MethodContainer OnFacebookLoginEvent;
    public void CallOnFacebookLoginEvent(EventData ob = null)
    {
        if (OnFacebookLoginEvent != null)
        {
            OnFacebookLoginEvent(ob);
        }
    }
    #endregion

    #region Main Login Window Events

    public static event EventController.MethodContainer OnMainLoginTypeWindowClosed;
    public void CallOnMainLoginTypeWindowClosed(EventData ob = null)
    {
        if (OnMainLoginTypeWindowClosed != null)
        {
            OnMainLoginTypeWindowClosed(ob);
        }
    }
    #endregion

    #region  Inapp Purchases Events
    /// <summary>
    /// The fader is hidden only if a handler is attached when this is raised; a raise with no
    /// subscriber is dropped and nothing retries it.
    /// </summary>
    public static event EventController.MethodContainer OnHidePurchaseFaderEvent;
    public void CallOnHidePurchaseFaderEvent(EventData ob = null)
    {
        if (OnHidePurchaseFaderEvent != null)
        {
            OnHidePurchaseFaderEvent(ob);
        }
    }
    #endregion


    #region  AmadeusDialogManager Events
    /// <summary>
    /// The EventData is passed by reference and never copied, so a handler that keeps ob after the
    /// call will see later edits made by other handlers.
    /// </summary>
    public static event EventController.MethodContainer OnRenamePlayerEvent;
    public void CallOnRenamePlayerEvent(EventData ob = null)
    {
        if (OnRenamePlayerEvent != null)
        {
            OnRenamePlayerEvent(ob);
        }
    }
    #endregion
}
