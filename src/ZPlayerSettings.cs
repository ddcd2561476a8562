/*
 * Holds the player's saved profile data: user records keyed by name, cached per-level map info and
 * a fixed cursor table. It moves that data to and from PlayerPrefs as GZip-compressed JSON, and
 * can also send it through the Facebook component on GameManager. Loading decompresses and parses
 * the saved string, raises its structure version, installs users and level info, and selects the
 * current user. A missing or unreadable save triggers ResetSettings and then a Save whose callback
 * runs the load again. The active User record is the shared state for volumes, upgrade progress,
 * quest and item shortfalls, and a horse simulation whose draining food and stamina timers drive a
 * four-state health value announced through EventManager. Apart from UpdateHorseMeters, methods
 * read User without a null check, so ChangeUser must have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System;

public sealed class ZPlayerSettings
{
    #region VARIABLES

    /// <summary>
    /// Named closed subclasses of SerializableDictionary, giving each key/value pairing its own
    /// [Serializable] type for the fields below and for the saved data.
    /// </summary>
    [Serializable]
    public class DictUsers : SerializableDictionary<string, UserData>
    {
    }

    [Serializable]
    public class DictLevelsInfo : SerializableDictionary<int, MatchLevelInfo>
    {
    }

    [Serializable]
    public class DictAvailableCursors : SerializableDictionary<string, CursorData>
    {
    }

    public static int SettingsVersion = Consts.APP_VERSION;

    /// <summary>
    /// The active profile, taken from Users by ChangeUser, so edits made through User also change
    /// that dictionary entry and are what Save writes.
    /// </summary>
    public UserData User;
    /// <summary>
    /// Keyed by user name; AddUser and RenameUser keep each key equal to the record's Name.
    /// </summary>
    public DictUsers Users;
    /// <summary>
    /// Keyed by 1-based level number, filled by OnMapLoadComplete and saved along with the users.
    /// </summary>
    public DictLevelsInfo LevelsInfo;
    public DictAvailableCursors AvailableCursors;

    /// <summary>
    /// Saved as two separate floats, UserSelectionNormX and UserSelectionNormY, and rebuilt into a
    /// Vector2 on load.
    /// </summary>
    public Vector2 UserSelectionNorm;

    #endregion

    #region METHODS

    /// <summary>
    /// Starts with no current user and empty collections; User stays null until a load or
    /// ResetSettings calls ChangeUser. The cursor table is built only here, so each texture is
    /// loaded from Resources once, at construction.
    /// </summary>
    public ZPlayerSettings()
    {
        User = null;
        Users = new DictUsers();
        LevelsInfo = new DictLevelsInfo();
        UserSelectionNorm = new Vector2(0f, 0f);

        AvailableCursors = new DictAvailableCursors();

        // Every cursor is drawn in software; HotSpot is the texture pixel that acts as the click
        // point, shared by the three plain cursors while the zoom and move cursors each have their
        // own.
        AvailableCursors.Add("custom_cursor_0",
            new CursorData
            {
                Texture = Resources.Load("art/common/custom_cursor_0", typeof(Texture2D)) as Texture2D,
                CursorMode = CursorMode.ForceSoftware,
                HotSpot = new Vector2(0f, 64f)
            });
        AvailableCursors.Add("custom_cursor_1",
            new CursorData
            {
                Texture = Resources.Load("art/common/custom_cursor_1", typeof(Texture2D)) as Texture2D,
                CursorMode = CursorMode.ForceSoftware,
                HotSpot = new Vector2(0f, 64f)
            });
        AvailableCursors.Add("custom_cursor_2",
            new CursorData
            {
                Texture = Resources.Load("art/common/custom_cursor_2", typeof(Texture2D)) as Texture2D,
                CursorMode = CursorMode.ForceSoftware,
                HotSpot = new Vector2(0f, 64f)
            });
        AvailableCursors.Add("custom_cursor_zoom",
            new CursorData
            {
                Texture = Resources.Load("art/common/custom_cursor_zoom", typeof(Texture2D)) as Texture2D,
                CursorMode = CursorMode.ForceSoftware,
                HotSpot = new Vector2(32f, 32f)
            });
        AvailableCursors.Add("custom_cursor_move",
            new CursorData
            {
                Texture = Resources.Load("art/common/custom_cursor_move", typeof(Texture2D)) as Texture2D,
                CursorMode = CursorMode.ForceSoftware,
                HotSpot = new Vector2(64f, 64f)
            });
        // The "empty" entry has no texture, and Cursor.SetCursor with a null texture shows the
        // default system cursor.
        AvailableCursors.Add("empty",
            new CursorData
            {
                Texture = null,
                CursorMode = CursorMode.ForceSoftware,
                HotSpot = new Vector2(0f, 0f)
            });
    }

    /// <summary>
    /// Reads the save only from PlayerPrefs and sets GameManager.LocalSettingsLoaded once saved
    /// data or reset defaults are installed.
    /// </summary>
    public void LoadLocal()
    {
        if (PlayerPrefs.HasKey("SilverTale"))
        {
            string sData = PlayerPrefs.GetString("SilverTale");
            StandaloneSavedData savedData = null;
            // A decompression or JSON failure is only logged and leaves savedData null, which
            // LoadSettingsFromSavedData turns into a reset instead of stopping the load.
            try
            {
                string deCompressedSavedData = GZipHelper.Decompress(sData);
                savedData = JsonUtility.FromJson<StandaloneSavedData>(deCompressedSavedData);
            }
            catch (Exception EE)
            {
                Debug.Log("SETTING: Error parsing local saved settings object.\n" + EE.Message);
            }

            LoadSettingsFromSavedData(savedData);

            GameManager.Instance.LocalSettingsLoaded = true;
            return;
        }

        Debug.Log("SETTINGS: No saved settings found. Creating new settings.");

        // With no save present, defaults are built and written, and on success LoadLocal runs
        // again; that second pass finds the key Save just wrote and takes the branch above, so the
        // recursion stops after one round.
        ResetSettings();

        Save((success) =>
        {
            if (success)
            {
                LoadLocal();
            }
            else
            {
                Debug.LogError("Success=false");
            }
        });
    }

    /// <summary>
    /// Unlike LoadLocal, when the online account is logged in the raw compressed string goes to
    /// Facebook.InitUserDataFB and this method installs nothing itself; LocalSettingsLoaded is
    /// never set here.
    /// </summary>
    public void Load()
    {
        Debug.Log("PlayerSettings.Load");

        Debug.Log("SETTINGS: Start Loading");

        if (PlayerPrefs.HasKey("SilverTale"))
        {
            if (GameManager.Instance.Facebook.IsLoggedIn())
            {
                Debug.Log("SETTINGS: Recieving from Facebook...");
                GameManager.Instance.Facebook.InitUserDataFB(PlayerPrefs.GetString("SilverTale"));
            }
            else
            {
                Debug.Log("\tSETTINGS: Loading from local device...");
                string sData = PlayerPrefs.GetString("SilverTale");
                StandaloneSavedData savedData = null;
                try
                {
                    string deCompressedSavedData = GZipHelper.Decompress(sData);
                    savedData = JsonUtility.FromJson<StandaloneSavedData>(deCompressedSavedData);
                }
                catch (Exception EE)
                {
                    Debug.Log("SETTING: Error parsing local saved settings object.\n" + EE.Message);
                }

                LoadSettingsFromSavedData(savedData);
            }

            return;
        }

        Debug.Log("SETTINGS: No saved settings found. Creating new settings.");

        ResetSettings();
        // Same reset, save and reload round as LoadLocal; on the second pass the key exists, so
        // either the logged-in branch or the local branch runs.
        Save(success =>
        {
            if (success)
            {
                Load();
            }
            else
            {
                Debug.LogError("Success=false");
            }
        });
    }

    /// <summary>
    /// Installs a parsed save; a null argument, meaning a missing or unparsable save, resets to
    /// defaults instead. On both paths a logged-in session then tags the current user with the
    /// account ID, writes locally and sends the login event.
    /// </summary>
    public void LoadSettingsFromSavedData(StandaloneSavedData sData)
    {
        if (sData == null)
        {
            ResetSettings();
            Debug.Log("SETTINGS: Error loading StandaloneSavedData, creating new settings.");
        }
        else
        {
            // A save from a newer app version is only logged; loading continues with it.
            if (sData.ApplicationVersion > Consts.APP_VERSION)
            {
                Debug.LogError("New version avialable. Please update the application.");
            }

            // Each UpgradeSavedData call advances StructureVersion by one step, for example 80
            // becomes 83 and then 83 becomes 84, until it reaches
            // Consts.SETTINGS_STRUCTURE_VERSION.
            while (sData.StructureVersion < Consts.SETTINGS_STRUCTURE_VERSION)
            {
                UpgradeSavedData(ref sData);
            }

            // The saved dictionary replaces the in-memory one outright; users added before loading
            // are not merged into it.
            Users = sData.Users;

            foreach (KeyValuePair<string, UserData> u in Users)
            {
                // HorseLastTime is rebuilt from HorseLastTimeTicks, which AddHorse and
                // UpdateHorseMeters keep in step with it.
                u.Value.HorseLastTime = new DateTime(u.Value.HorseLastTimeTicks);
            }

            LevelsInfo = sData.LevelsInfo;
            // The saved CurrentUser must exist in the Users just assigned; ChangeUser also
            // reapplies that user's stored volumes.
            ChangeUser(sData.CurrentUser);
            UserSelectionNorm = new Vector2(sData.UserSelectionNormX, sData.UserSelectionNormY);

            // GetUpgradeProgress returns -1 when the upgrade has no entry, so >= 0 means Casino
            // has one; in that case the loaded reminder flag is inverted and copied to
            // GameManager.isNeedReminder, otherwise both are forced off.
            if (GameManager.Instance.Settings.GetUpgradeProgress("Casino") >= 0)
            {
                GameManager.Instance.Settings.User.ShowReminderOnExit = !GameManager.Instance.Settings.User.ShowReminderOnExit;
                GameManager.Instance.isNeedReminder = GameManager.Instance.Settings.User.ShowReminderOnExit;
            }
            else
            {
                GameManager.Instance.Settings.User.ShowReminderOnExit = false;
                GameManager.Instance.isNeedReminder = false;
            }
        }

        // Runs after both the reset path and the loaded path; SaveTimeStamp is copied only when a
        // save was actually parsed.
        if (GameManager.Instance.Facebook.IsLoggedIn())
        {
            if (sData != null)
            {
                GameManager.Instance.Player.LastOnlineSaveTimeStamp = sData.SaveTimeStamp;
            }
            GameManager.Instance.Settings.User.FacebookID = GameManager.Instance.Facebook.GetMyID();
            SaveLocal();
            GameManager.Instance.Facebook.SendEventAfterLogin("Succesfull");
        }

        // Clears only the local parameter; the caller's reference is unaffected.
        sData = null;
    }

    /// <summary>
    /// One migration step: versions below 83 jump straight to 83, 83 moves to 84, and any other
    /// version is left unchanged. Only the version number changes; user and level data are
    /// untouched.
    /// </summary>
    private void UpgradeSavedData(ref StandaloneSavedData data)
    {
        if (data.StructureVersion < 83)
        {
            Debug.Log("XX->83");
            data.StructureVersion = 83;
        }
        else if (data.StructureVersion == 83)
        {
            Debug.Log("83->84");
            data.StructureVersion = 84;
        }
    }

    /// <summary>
    /// Always writes the payload to PlayerPrefs first, then completes through callback: through the
    /// online save when logged in and isExitSave is false, with force choosing SaveUserDataFBForce,
    /// otherwise at once with true. callback is invoked directly, so it must not be null, and User
    /// must be set to supply CurrentUser.
    /// </summary>
    public void Save(UnityAction<bool> callback, bool isExitSave = false, bool force = false)
    {
        StandaloneSavedData sData = new StandaloneSavedData();

        if (GameManager.Instance.Facebook.IsLoggedIn())
        {
            // Set only for logged-in saves; the next logged-in load copies it into
            // Player.LastOnlineSaveTimeStamp.
            sData.SaveTimeStamp = DateTime.Now.Ticks;
        }

        sData.Users = Users;
        sData.LevelsInfo = LevelsInfo;
        sData.CurrentUser = User.Name;
        sData.UserSelectionNormX = UserSelectionNorm.x;
        sData.UserSelectionNormY = UserSelectionNorm.y;
        sData.ApplicationVersion = Consts.APP_VERSION;
        sData.StructureVersion = Consts.SETTINGS_STRUCTURE_VERSION;

        // JsonUtility output is GZip-compressed into a string; the load paths undo these two steps
        // in reverse order.
        string sData_compressed = GZipHelper.Compress(JsonUtility.ToJson(sData));

        PlayerPrefs.SetString("SilverTale", sData_compressed);
        // A separate integer key records the app version of the last write, apart from the copy
        // inside the payload.
        PlayerPrefs.SetInt("SettingsVersion", Consts.APP_VERSION);
        PlayerPrefs.Save();

        if (GameManager.Instance.Facebook.IsLoggedIn() && !isExitSave)
        {
            if (force)
            {
                GameManager.Instance.Facebook.SaveUserDataFBForce(sData_compressed, callback);
            }
            else
            {
                GameManager.Instance.Facebook.SaveUserDataFB(sData_compressed, callback);
            }

            Debug.Log("SETTINGS: Saving to Facebook.");
        }
        else
        {
            callback.Invoke(true);
        }
    }

    /// <summary>
    /// Writes the same payload as Save, but without the timestamp, the online copy or a callback;
    /// LoadSettingsFromSavedData calls it after an online login.
    /// </summary>
    public void SaveLocal()
    {
        Debug.Log("PlayerSettings.SaveLocal");
        StandaloneSavedData sData = new StandaloneSavedData();

        sData.Users = Users;
        sData.LevelsInfo = LevelsInfo;
        sData.CurrentUser = User.Name;
        sData.UserSelectionNormX = UserSelectionNorm.x;
        sData.UserSelectionNormY = UserSelectionNorm.y;
        sData.ApplicationVersion = Consts.APP_VERSION;
        sData.StructureVersion = Consts.SETTINGS_STRUCTURE_VERSION;

        string sData_compressed = GZipHelper.Compress(JsonUtility.ToJson(sData));

        PlayerPrefs.SetString("SilverTale", sData_compressed);
        PlayerPrefs.SetInt("SettingsVersion", Consts.APP_VERSION);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// PlayerPrefs.DeleteAll wipes every key, not only the settings key. The steps then rebuild a
    /// minimal state: level 1 info is requested, and a "default" user is created before being made
    /// current, because ChangeUser indexes Users by name.
    /// </summary>
    public void ResetSettings()
    {
        PlayerPrefs.DeleteAll();

        Users.Clear();
        LevelsInfo.Clear();

        PreloadLevel(1);

        AddUser("default");
        ChangeUser("default");

        GameManager.Instance.Facebook.GetFBUserName();
    }

    /// <summary>
    /// Levels are 1-based, so level n reads XMLmapData.Items[n - 1]. Numbers past the item count
    /// are ignored, and a level already in LevelsInfo is not loaded again.
    /// </summary>
    public void PreloadLevel(int level)
    {
        if (level > GameManager.Instance.GameData.XMLmapData.Items.Count)
        {
            return;
        }

        MatchLevelInfo matchLevelInfo = null;

        LevelsInfo.TryGetValue(level, out matchLevelInfo);

        if (matchLevelInfo == null)
        {
            // The loader object is not kept; its results reach LevelsInfo only through the
            // OnMapLoadComplete callback.
            new MatchMapDataLoader(GameManager.Instance.GameData.XMLmapData.Items[level - 1].Level, OnMapLoadComplete, level);
        }
    }

    /// <summary>
    /// Copies the loader's counts and flags into a new MatchLevelInfo and stores it under the
    /// loader's own LevelNumber, replacing any entry already there.
    /// </summary>
    private void OnMapLoadComplete(MatchMapDataLoader mapData)
    {
        MatchLevelInfo matchLevelInfo = new MatchLevelInfo();
        matchLevelInfo.ResourseVeinsCount = mapData.ResourseVeinsCount;
        matchLevelInfo.RocksCount = mapData.RocksCount;
        matchLevelInfo.GroundTilesCount = mapData.GroundTilesCount;
        matchLevelInfo.TreasureChestsCount = mapData.TreasureChestsCount;
        matchLevelInfo.CratesAndDirts = mapData.CratesAndDirts;
        matchLevelInfo.LevelType = mapData.LevelType;
        matchLevelInfo.Scores = mapData.Scores;
        matchLevelInfo.LevelNumber = mapData.LevelNumber;
        matchLevelInfo.FewestMoves = mapData.FewestMoves;
        matchLevelInfo.IsGoldChest = mapData.IsGoldChest;
        LevelsInfo[mapData.LevelNumber] = matchLevelInfo;
    }

    /// <summary>
    /// Duplicates are found by each record's Name, not by key, and an existing name makes this a
    /// no-op, so an existing user's data is never reset. A new user gets SetDefaults before being
    /// stored under its name.
    /// </summary>
    public void AddUser(string name)
    {
        foreach (KeyValuePair<string, UserData> u in Users)
        {
            if (u.Value.Name == name)
            {
                return;
            }
        }

        UserData newUserData = new UserData();
        newUserData.Name = name;
        newUserData.SetDefaults();
        Users[name] = newUserData;
    }

    public void RemoveUser(string name)
    {
        Users.Remove(name);
    }

    /// <summary>
    /// Users[name] must hold the name. Passing the stored volumes through the setters writes the
    /// same values back and pushes music and sound volume to MusicManager. A last-login time in the
    /// future, for example after the device clock moved back, is pulled back to now.
    /// </summary>
    public void ChangeUser(string name)
    {
        User = Users[name];

        SetMusicVolume(User.MusicVolume);
        SetSoundVolume(User.SoundVolume);
        SetVoiceVolume(User.VoiceVolume);

        if (User.lastLoginDateTicks > System.DateTime.Now.Ticks)
        {
            Debug.LogWarning("Last login time > current time");
            User.lastLoginDateTicks = System.DateTime.Now.Ticks;
        }

        GameManager.Instance.Facebook.GetFBUserName();
    }

    /// <summary>
    /// Re-keys the current user. Another user already holding newName is dropped first, and the
    /// record is stored under the new key before the old key is removed; because the names differ,
    /// that removal cannot touch the new entry. Does nothing without a current user or when the
    /// name is unchanged.
    /// </summary>
    public void RenameUser(string newName)
    {
        if (User != null && User.Name != newName)
        {
            string oldName = User.Name;

            if (Users.ContainsKey(newName))
            {
                RemoveUser(newName);
            }

            User.Name = newName;
            Users[newName] = User;
            RemoveUser(oldName);
            GameManager.Instance.EventManager.CallOnRenamePlayerEvent(null);
        }
    }

    public void EnableCraftItemSlot(GameData.CraftItemType atype)
    {
        if (User.CraftItemsProgress.ContainsKey(atype))
        {
            return;
        }

        // Only the first call for a type creates the progress entry; later calls return early, so
        // existing progress is kept.
        User.CraftItemsProgress[atype] = new SerVect2i(GameManager.Instance.GameData.XMLcraftItemsData[atype].Count, 1);
    }

    public int GetUpgradeProgress(string id)
    {
        if (User.UpgradesProgress.ContainsKey(id))
        {
            return User.UpgradesProgress[id];
        }
        return -1;
    }

    public void SetUpgradeProgress(string id, int state)
    {
        User.UpgradesProgress[id] = state;

        // Any non-negative Casino state turns the exit reminder on, both on the user record and in
        // GameManager.
        if (id == "Casino" && state >= 0)
        {
            GameManager.Instance.isNeedReminder = true;
            User.ShowReminderOnExit = true;
        }
    }

    /// <summary>
    /// Brings both horse timers up to date with real time elapsed since HorseLastTime; for example,
    /// 300 seconds away subtracts 300 from each. A negative gap, such as after a clock change,
    /// empties both. UpdateHorseMeters then stamps HorseLastTime with now, so the same gap is never
    /// subtracted twice. A negative HorseType skips all of this.
    /// </summary>
    public void UpdateHorse()
    {
        if (User.HorseType < 0)
        {
            return;
        }

        float updateValue = (float)(DateTime.UtcNow - User.HorseLastTime).TotalSeconds;
        if (updateValue < 0)
        {
            User.HorseFoodTimer = 0;
            User.HorseStaminaTimer = 0;
        }
        else
        {
            User.HorseFoodTimer -= updateValue;
            User.HorseStaminaTimer -= updateValue;
        }

        UpdateHorseMeters();
    }

    /// <summary>
    /// Takes the fixed MapConsts.HORSE_DEPLETE_PER_LEVEL from both timers; if that constant were
    /// negative, both timers would be emptied instead.
    /// </summary>
    public void UpdateHorseBeforeLevel()
    {
        if (User.HorseType < 0)
        {
            return;
        }

        float updateValue = MapConsts.HORSE_DEPLETE_PER_LEVEL;

        if (updateValue < 0)
        {
            User.HorseFoodTimer = 0;
            User.HorseStaminaTimer = 0;
        }
        else
        {
            User.HorseFoodTimer -= updateValue;
            User.HorseStaminaTimer -= updateValue;
        }

        UpdateHorseMeters();
    }

    /// <summary>
    /// Starts a horse with full timers and a fresh timestamp. UpdateHorseMeters then recomputes the
    /// Dying state set here from the timers, and UpdateHorseState raises OnHorseStateChangedEvent
    /// if the result differs.
    /// </summary>
    public void AddHorse(int atype)
    {
        User.HorseType = atype;
        User.HorseLastTime = DateTime.UtcNow;
        User.HorseLastTimeTicks = User.HorseLastTime.Ticks;
        User.HorseCurrentState = GameData.HorseState.Dying;
        User.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME;
        User.HorseStaminaTimer = MapConsts.HORSE_STAMINA_MAX_TIME;
        UpdateHorseMeters();
    }

    /// <summary>
    /// Per-frame drain: the step is deltaTime divided by HORSE_FOOD_MAX_TIME and multiplied by
    /// coef, and the same step comes off both timers; deltaTime 0.02, a maximum of 100 and coef 1
    /// give 0.0002. Each timer is floored at 0, and its meter event, with a 0–1 "norm", fires only
    /// while that timer was above 0.
    /// </summary>
    public void UpdateHorseMeters(float coef = 1)
    {
        if (User == null)
        {
            return;
        }

        if (User.HorseType < 0)
        {
            return;
        }

        User.HorseLastTime = DateTime.UtcNow;
        User.HorseLastTimeTicks = User.HorseLastTime.Ticks;

        float step = UnityEngine.Time.deltaTime / MapConsts.HORSE_FOOD_MAX_TIME * coef;

        if (User.HorseFoodTimer > 0)
        {
            User.HorseFoodTimer -= step;
            if (User.HorseFoodTimer < 0)
            {
                User.HorseFoodTimer = 0;
            }

            EventData eventData = new EventData("OnHorseFoodMeterChangedEvent");
            eventData.Data["norm"] = User.HorseFoodTimer / MapConsts.HORSE_FOOD_MAX_TIME;
            GameManager.Instance.EventManager.CallOnHorseFoodMeterChangedEvent(eventData);
        }

        if (User.HorseStaminaTimer > 0)
        {
            User.HorseStaminaTimer -= step;
            if (User.HorseStaminaTimer < 0)
            {
                User.HorseStaminaTimer = 0;
            }

            EventData eventData = new EventData("OnHorseStaminaMeterChangedEvent");
            eventData.Data["norm"] = User.HorseStaminaTimer / MapConsts.HORSE_STAMINA_MAX_TIME;
            GameManager.Instance.EventManager.CallOnHorseStaminaMeterChangedEvent(eventData);
        }

        UpdateHorseState();
    }

    /// <summary>
    /// Either meter at or below a limit is enough to pick a state. The branches are tested in the
    /// order written and the first match wins, so one low meter decides the result; above every
    /// limit the horse stays Healthy. The state event fires only when the state actually changes.
    /// </summary>
    public void UpdateHorseState()
    {
        float foodNorm = User.HorseFoodTimer / MapConsts.HORSE_FOOD_MAX_TIME;
        float staminaNorm = User.HorseStaminaTimer / MapConsts.HORSE_STAMINA_MAX_TIME;

        GameData.HorseState state = GameData.HorseState.Healthy;

        if (foodNorm <= MapConsts.HORSE_MALNOURISHED_STATE_LIMIT || staminaNorm <= MapConsts.HORSE_MALNOURISHED_STATE_LIMIT)
        {
            state = GameData.HorseState.Dying;
        }
        else if (foodNorm <= MapConsts.HORSE_NORMAL_STATE_LIMIT || staminaNorm <= MapConsts.HORSE_NORMAL_STATE_LIMIT)
        {
            state = GameData.HorseState.Malnourished;
        }
        else if (foodNorm <= MapConsts.HORSE_HEALTHY_STATE_LIMIT || staminaNorm <= MapConsts.HORSE_HEALTHY_STATE_LIMIT)
        {
            state = GameData.HorseState.Normal;
        }

        if (state != User.HorseCurrentState)
        {
            User.HorseCurrentState = state;

            EventData eventData = new EventData("OnHorseStateChangedEvent");
            GameManager.Instance.EventManager.CallOnHorseStateChangedEvent(eventData);
        }
    }

    /// <summary>
    /// Spends the smallest of three amounts: food in stock, MAX_FOOD_TO_FEED_HORSE, and foodToFeed,
    /// the whole units needed to fill the missing time. Each unit restores HORSE_FOOD_MAX_TIME *
    /// HORSE_FEED_SPEED / MAX_FOOD_TO_FEED_HORSE. With values 100, 0.5 and 10, one unit is 5; 23
    /// missing gives 4 units after truncation, stock 7 keeps it at 4, and 20 is added. Returns
    /// false without spending when the horse is dying, there is no food, or less than one unit is
    /// missing.
    /// </summary>
    public bool FeedHorse()
    {
        if (User.HorseCurrentState == GameData.HorseState.Dying)
        {
            return false;
        }

        if (User.Resources[ResourceType.Food] == 0)
        {
            return false;
        }

        float i = MapConsts.MAX_FOOD_TO_FEED_HORSE;

        if (User.Resources[ResourceType.Food] < i)
        {
            i = User.Resources[ResourceType.Food];
        }

        float timeToFeed = MapConsts.HORSE_FOOD_MAX_TIME - User.HorseFoodTimer;

        int foodToFeed = (int)((timeToFeed) / (MapConsts.HORSE_FOOD_MAX_TIME * MapConsts.HORSE_FEED_SPEED / MapConsts.MAX_FOOD_TO_FEED_HORSE));

        if (i > foodToFeed)
        {
            i = foodToFeed;
        }

        if (i <= 0)
        {
            return false;
        }

        MusicManager.playSound("horse");

        User.Resources[ResourceType.Food] -= (int)i;
        User.HorseFoodTimer += MapConsts.HORSE_FEED_SPEED * MapConsts.HORSE_FOOD_MAX_TIME * (i / MapConsts.MAX_FOOD_TO_FEED_HORSE);

        if (User.HorseFoodTimer > MapConsts.HORSE_FOOD_MAX_TIME)
        {
            User.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME;
        }

        EventData eventData = new EventData("OnHorseFoodMeterChangedEvent");
        eventData.Data["norm"] = User.HorseFoodTimer / MapConsts.HORSE_FOOD_MAX_TIME;
        GameManager.Instance.EventManager.CallOnHorseFoodMeterChangedEvent(eventData);

        // This resource event carries only update_food_force, not the type and amount that
        // RemoveItemsForQuest sends.
        EventData eventData2 = new EventData("OnResourceCollectedEvent");
        eventData2.Data["update_food_force"] = true;
        GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData2);

        UpdateHorseState();
        return true;
    }

    /// <summary>
    /// Uses one item to add that type's share of HORSE_STAMINA_MAX_TIME to stamina, capped at the
    /// maximum. Stamina is rounded to fifteenths, and the item is refused once that rounds to 15;
    /// 0.97 gives 15 * 0.97 + 0.5 = 15.05, cast to 15. A dying horse or zero stock also refuses. A
    /// type outside the four listed is still used up but adds nothing.
    /// </summary>
    public void UseHorseItem(GameData.CraftItemType atype)
    {
        if (User.HorseCurrentState == GameData.HorseState.Dying)
        {
            return;
        }

        if (User.HorseItems[atype] < 1)
        {
            return;
        }

        float horseStamina = User.HorseStaminaTimer / MapConsts.HORSE_STAMINA_MAX_TIME;
        int hintsNumberForHorseStaminaToBeFull = (int)(15 * horseStamina + 0.5f);

        if (hintsNumberForHorseStaminaToBeFull >= 15)
        {
            return;
        }

        User.HorseItems[atype]--;

        MusicManager.playSound("horse");

        if (atype == GameData.CraftItemType.Horseshoe)
        {
            User.HorseStaminaTimer += MapConsts.HORSE_STAMINA_SPEED_HORSESHOE * MapConsts.HORSE_STAMINA_MAX_TIME;
        }
        else if (atype == GameData.CraftItemType.Saddle)
        {
            User.HorseStaminaTimer += MapConsts.HORSE_STAMINA_SPEED_SADDLE * MapConsts.HORSE_STAMINA_MAX_TIME;
        }
        else if (atype == GameData.CraftItemType.Reins)
        {
            User.HorseStaminaTimer += MapConsts.HORSE_STAMINA_SPEED_REINS * MapConsts.HORSE_STAMINA_MAX_TIME;
        }
        else if (atype == GameData.CraftItemType.Brush)
        {
            User.HorseStaminaTimer += MapConsts.HORSE_STAMINA_SPEED_BRUSH * MapConsts.HORSE_STAMINA_MAX_TIME;
        }

        User.HorseStaminaTimer = Mathf.Min(User.HorseStaminaTimer, MapConsts.HORSE_STAMINA_MAX_TIME);

        if (User.HorseStaminaTimer > MapConsts.HORSE_STAMINA_MAX_TIME)
        {
            User.HorseFoodTimer = MapConsts.HORSE_STAMINA_MAX_TIME;
        }

        EventData eventData = new EventData("OnHorseStaminaMeterChangedEvent");
        eventData.Data["norm"] = User.HorseStaminaTimer / MapConsts.HORSE_STAMINA_MAX_TIME;
        GameManager.Instance.EventManager.CallOnHorseStaminaMeterChangedEvent(eventData);

        UpdateHorseState();
    }

    /// <summary>
    /// Restores full timers and the Healthy state with no conditions and announces it;
    /// UpdateHorseMeters then applies one frame's drain and refreshes the timestamp and both
    /// meters.
    /// </summary>
    public void ReviveHorse()
    {
        User.HorseCurrentState = GameData.HorseState.Healthy;
        User.HorseFoodTimer = MapConsts.HORSE_FOOD_MAX_TIME;
        User.HorseStaminaTimer = MapConsts.HORSE_STAMINA_MAX_TIME;

        EventData eventData = new EventData("OnHorseStateChangedEvent");
        GameManager.Instance.EventManager.CallOnHorseStateChangedEvent(eventData);
        UpdateHorseMeters();
    }

    /// <summary>
    /// Switches to the system default cursor, as RefreshCursor also does; table entries are applied
    /// only through SetCustomCursorForce.
    /// </summary>
    public void SetCustomCursor()
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    /// <summary>
    /// cursorName must be one of the keys added in the constructor.
    /// </summary>
    public void SetCustomCursorForce(string cursorName)
    {
        CursorData data = AvailableCursors[cursorName];
        Cursor.SetCursor(data.Texture, data.HotSpot, data.CursorMode);
    }

    public void RefreshCursor()
    {
        SetCustomCursor();
    }

    /// <summary>
    /// Music and sound volume are stored on User and also sent to MusicManager, while voice volume
    /// is only stored.
    /// </summary>
    public void SetMusicVolume(float fVolume)
    {
        User.MusicVolume = fVolume;
        MusicManager.setMusicVolume(fVolume);
    }

    public void SetSoundVolume(float fVolume)
    {
        User.SoundVolume = fVolume;
        MusicManager.setSoundVolume(fVolume);
    }

    public void SetVoiceVolume(float fVolume)
    {
        User.VoiceVolume = fVolume;
    }

    public void SetAutoDialogs(bool isAutoDialogs)
    {
        User.AutoDialogs = isAutoDialogs;
    }

    public void SetTutorials(bool isTutorials)
    {
        User.Tutorials = isTutorials;
    }

    /// <summary>
    /// Wood, stone and food are checked against User.Resources and every other type through
    /// GetItemsCount. Returns false at the first shortfall, and a quest with no requirements
    /// passes.
    /// </summary>
    public bool IsCanCompleteQuest(string id)
    {
        QuestData questData = GameManager.Instance.GameData.XMLquestsData[id];

        for (int i = 0; i < questData.RequiredItems.Count; i++)
        {
            GameData.ItemType type = questData.RequiredItems[i].Id;
            int count = questData.RequiredItems[i].Count;

            if (type == GameData.ItemType.Wood)
            {
                if (User.Resources[ResourceType.Wood] < count)
                {
                    return false;
                }
            }
            else if (type == GameData.ItemType.Stone)
            {
                if (User.Resources[ResourceType.Stone] < count)
                {
                    return false;
                }
            }
            else if (type == GameData.ItemType.Food)
            {
                if (User.Resources[ResourceType.Food] < count)
                {
                    return false;
                }
            }
            else if (User.GetItemsCount(type) < count)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Deducts every requirement without a stock check of its own; IsCanCompleteQuest is the
    /// matching check. Each base-resource deduction sends the new total with a type code of 0 for
    /// food, 1 for wood and 2 for stone, while other items go through User.RemoveItem.
    /// </summary>
    public void RemoveItemsForQuest(string id)
    {
        QuestData questData = GameManager.Instance.GameData.XMLquestsData[id];

        for (int i = 0; i < questData.RequiredItems.Count; i++)
        {
            GameData.ItemType type = questData.RequiredItems[i].Id;
            int count = questData.RequiredItems[i].Count;

            if (type == GameData.ItemType.Wood)
            {
                User.Resources[ResourceType.Wood] -= count;

                EventData eventData = new EventData("OnResourceCollectedEvent");
                eventData.Data["type"] = 1;
                eventData.Data["amount"] = (int)User.Resources[ResourceType.Wood];
                GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
            }
            else if (type == GameData.ItemType.Stone)
            {
                User.Resources[ResourceType.Stone] -= count;

                EventData eventData = new EventData("OnResourceCollectedEvent");
                eventData.Data["type"] = 2;
                eventData.Data["amount"] = (int)User.Resources[ResourceType.Stone];
                GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
            }
            else if (type == GameData.ItemType.Food)
            {
                User.Resources[ResourceType.Food] -= count;

                EventData eventData = new EventData("OnResourceCollectedEvent");
                eventData.Data["type"] = 0;
                eventData.Data["amount"] = (int)User.Resources[ResourceType.Food];
                GameManager.Instance.EventManager.CallOnResourceCollectedEvent(eventData);
            }
            else
            {
                User.RemoveItem(type, count);
            }
        }
    }

    /// <summary>
    /// Builds a map from item type to how many more are needed. Bomb ingredients count while the
    /// "killian" tutorial is unshown. Every Dynamite requirement of a current quest adds its
    /// missing ingredients, and requirement types at or after HouseWinderfall add raw counts. For
    /// example, two quests each needing 2 of such a type, with 1 owned, give 2 + 2 - 1 = 3.
    /// </summary>
    public Dictionary<GameData.ItemType, int> GetItemsNeeded()
    {
        Dictionary<GameData.ItemType, int> result = new Dictionary<GameData.ItemType, int>();

        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("killian"))
        {
            CraftItemData craftItemData = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[GameData.CraftItemType.Bomb];
            int craftItemDataCount = craftItemData.RequiredItems.Count;

            for (int i = 0; i < craftItemDataCount; i++)
            {
                int missing = GetMissingItemsCount(craftItemData.RequiredItems[i].Id, craftItemData.RequiredItems[i].Count);

                if (missing > 0)
                {
                    result[craftItemData.RequiredItems[i].Id] = missing;
                }
            }
        }

        for (int i = 0; i < User.CurrentQuests.Count; i++)
        {
            string id = User.CurrentQuests[i];
            QuestData questData = GameManager.Instance.GameData.XMLquestsData[id];

            for (int j = 0; j < questData.RequiredItems.Count; j++)
            {
                GameData.ItemType type = questData.RequiredItems[j].Id;

                if (type == GameData.ItemType.Dynamite)
                {
                    CraftItemData craftItemData = Singleton<GameManager>.Instance.GameData.XMLcraftItemsData[GameData.CraftItemType.Dynamite];
                    int craftItemDataCount = craftItemData.RequiredItems.Count;

                    for (int k = 0; k < craftItemDataCount; k++)
                    {
                        int missing = GetMissingItemsCount(craftItemData.RequiredItems[k].Id, craftItemData.RequiredItems[k].Count);

                        if (missing > 0)
                        {
                            if (!result.ContainsKey(craftItemData.RequiredItems[k].Id))
                            {
                                result[craftItemData.RequiredItems[k].Id] = missing;
                            }
                            else
                            {
                                result[craftItemData.RequiredItems[k].Id] += missing;
                            }
                        }
                    }
                }
                else if (type >= GameData.ItemType.HouseWinderfall)
                {
                    int count = questData.RequiredItems[j].Count;

                    if (!result.ContainsKey(type))
                    {
                        result[type] = count;
                    }
                    else
                    {
                        result[type] += count;
                    }
                }
            }
        }

        // Keys are copied to a list because the dictionary cannot be changed while it is being
        // enumerated. Owned counts are subtracted once per type, only for types at or after
        // HouseWinderfall, because ingredient entries already come net from GetMissingItemsCount.
        // Entries at or below 0 are then dropped.
        List<GameData.ItemType> removeList = new List<GameData.ItemType>();

        foreach (KeyValuePair<GameData.ItemType, int> entry in result)
        {
            removeList.Add(entry.Key);
        }

        foreach (GameData.ItemType type in removeList)
        {
            if (type >= GameData.ItemType.HouseWinderfall)
            {
                result[type] -= User.GetItemsCount(type);
            }
        }

        for (int i = 0; i < removeList.Count; i++)
        {
            if (result[removeList[i]] <= 0)
            {
                result.Remove(removeList[i]);
            }
        }

        return result;
    }

    /// <summary>
    /// Wood, stone and food always report 0 missing; for other items the result is needed minus
    /// owned, which can be negative, and callers keep only values above 0.
    /// </summary>
    public int GetMissingItemsCount(GameData.ItemType itemType, int itemsNeeded)
    {
        if (itemType == GameData.ItemType.Wood || itemType == GameData.ItemType.Stone || itemType == GameData.ItemType.Food)
        {
            return 0;
        }
        else
        {
            return itemsNeeded - Singleton<GameManager>.Instance.Settings.User.GetItemsCount(itemType);
        }
    }

    /// <summary>
    /// Walks the enum range from HouseWinderfall through HousRuins inclusive and returns false at
    /// the first type whose ArtefactItems count is not positive.
    /// </summary>
    public bool IsAllArtifactsCollected()
    {
        for (GameData.ItemType i = GameData.ItemType.HouseWinderfall; i <= GameData.ItemType.HousRuins; i++)
        {
            int item = -1;
            User.ArtefactItems.TryGetValue(i, out item);

            if (item <= 0)
            {
                return false;
            }
        }

        return true;
    }

    #endregion
}
