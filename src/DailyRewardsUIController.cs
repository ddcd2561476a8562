/*
 * Builds and shows a 30-day reward calendar of 5 rows by 6 columns, stored in the user's
 * DailyRewardsTable. Start advances the day counters from the last login date, regenerates the
 * table when needed, and swaps uncollected artifacts for other rewards once all artifacts are
 * collected. It then creates one slot per day and hides the window. GenerateNewTable fills each
 * row from lists refilled by PrepareLists, using GetRandomReward for types and CountRewardAmount
 * for amounts. OpenForm records which form to reopen when the window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameData;

public class DailyRewardsUIController : BaseUIController 
{
    const int SLOTS_ROWS = 5;
    const int SLOTS_COLS = 6;
    /// <summary>
    /// Slot (row i, column j) sits at (SLOTS_DX*j, -SLOTS_DY*i) from the container origin; for
    /// example day 8 (i=1, j=1) sits at (126, -88).
    /// </summary>
    const float SLOTS_DX = 126.0f;
    const float SLOTS_DY = 88.0f;
    const float SLOTS_START_X = -317.0f;
    const float SLOTS_START_Y = 170.0f;

    GameObject _slotsContainer;
    /// <summary>
    /// Form reopened by ButtonCloseOnClick; NONE means nothing is reopened.
    /// </summary>
    UIConsts.FORM_ID _initiator;
    /// <summary>
    /// Pools of reward types and power-up kinds still allowed in the current row; PrepareLists
    /// refills them.
    /// </summary>
    List<DailyRewardType> availableRewards;
    List<PowerUpType> availablePowerUps;

    /// <summary>
    /// A field initializer reads Settings.User when the component is constructed, so GameManager
    /// must already exist by then.
    /// </summary>
    UserData _user = Singleton<GameManager>.Instance.Settings.User;
    private bool _isAllArtifactsCollected;

    void Start()
    {
        // рескейл
        NeedRescale = true;

        // все артефакты уже собраны?
        _isAllArtifactsCollected = _user.IsAllArtifactsCollected();

        // формируем первоначальный список возможных наград
        if (_isAllArtifactsCollected)
        {
            // The lists are prepared first because ReplaceArtifactsInDailyRewardsTable draws
            // replacements from availableRewards, which at this point lacks DRT_Artifact.
            PrepareLists();
            // меняем артефакты на что-нибудь другое
            ReplaceArtifactsInDailyRewardsTable();
        }

        // генерирование листа наград (заполнение if выполняется только при первой игре)
        if (Singleton<GameManager>.Instance.Settings.GetUpgradeProgress("Casino") < 0)
		{
			// Taken when the "Casino" upgrade progress is negative.
			GenerateNewTable();
		}
        else
        {
            // определяем, прошли ли сутки
            TimeSpan currentTime = new TimeSpan(DateTime.Now.Ticks);
            // TimeSpan(ticks).Days counts whole days since tick zero, so local calendar days are
            // compared, not elapsed hours. For example, a login late on day N followed by one
            // early on day N+1 counts as one new day.
            TimeSpan lastTime = new TimeSpan(_user.lastLoginDateTicks);

            // если сутки, увеличиваем реальные дни
            if (currentTime.Days > lastTime.Days)
            {
                // realDayCount grows by every day that passed (3 days away adds 3), but
                // gameDayCount grows by only 1 per login day, and the slot token is set back to 1.
                _user.realDayCount += (currentTime.Days - lastTime.Days);
                _user.lastLoginDateTicks = DateTime.Now.Ticks;
                _user.gameDayCount++;

                _user.availableDRSlotToken = 1;
            }

            // проверка, является ли игровой день последним в цикле
            if (_user.realDayCount > 30 || _user.DailyRewardsTable.Count == 0)
            {
                // если так, генерируем новый список
                GenerateNewTable();
            }
        }

        // создать слоты с наградами
        CreateSlots();

        // обновляем инфо о количестве дней до сброса
        Text txtResetInfo = transform.Find("DailyRewardsObj/Background/txtResetInfo").GetComponent<Text>();
        if (txtResetInfo != null)
        {
            // realDayCount 28 gives 2 and the plural text, 29 gives 1 and the singular text, and
            // 30 or more gives empty text.
            int leftDays = 30 - _user.realDayCount;
            if (leftDays > 0)
            {
                if (leftDays > 1)
                {
                    txtResetInfo.text = string.Format(Localer.GetText("DR_DaysLeft_plural"), leftDays.ToString());
                }
                else
                {
                    txtResetInfo.text = string.Format(Localer.GetText("DR_DaysLeft_singular"), leftDays.ToString());
                }
            }
            else
            {
                txtResetInfo.text = String.Empty;
            }
        }

        // скрываем окно
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Refills both pools: every DailyRewardType, and every PowerUpType except the first enum
    /// value, since the loop starts at index 1. DRT_Artifact is dropped once all artifacts are
    /// collected.
    /// </summary>
    void PrepareLists()
    {
        availableRewards = new List<DailyRewardType>();
        availablePowerUps = new List<PowerUpType>();

        // добавляем все виды наград
        foreach (DailyRewardType rewardType in Enum.GetValues(typeof(DailyRewardType)))
        {
            availableRewards.Add(rewardType);
        }

        for (int i = 1; i < Enum.GetValues(typeof (PowerUpType)).Length; i++)
        {
            availablePowerUps.Add((PowerUpType)Enum.GetValues(typeof(PowerUpType)).GetValue(i));
        }


        // если все артефакты уже собраны, нельзя добавлять их снова как награду
        if (_isAllArtifactsCollected)
        {
            availableRewards.Remove(DailyRewardType.DRT_Artifact);
        }
    }

    #region Функции генерирования новой таблицы
    // обновление игровых дней, установка времени, генерация таблицы наград
    public void GenerateNewTable()
    {
        // Starts a new cycle: the login date is set to now, both day counters are set to 1, and
        // the old table is discarded.
        _user.lastLoginDateTicks = DateTime.Now.Ticks;
        _user.realDayCount = 1;
        _user.gameDayCount = 1;

        _user.DailyRewardsTable = new List<DailyReward>();

        // Each row of six days refills the pools, so a type other than a power-up appears at most
        // once per row. Power-ups may repeat, with different kinds.
        for (int i = 0; i < SLOTS_ROWS; i++) 
        {
            // формируем список возможных наград
            PrepareLists();

            for (int j = 0; j < SLOTS_COLS; j++)
            {
                // DayNum runs from 1 to 30, row by row; row 2, column 3 gives 2*6+4=16.
                DailyReward dailyReward = new DailyReward();
                // -1 marks a reward not yet collected; ReplaceArtifactsInDailyRewardsTable checks
                // for it.
                dailyReward.Collected = -1;

                // назначаем каждой награде порядковый номер
                dailyReward.DayNum = i * 6 + (j + 1);

                // генерируем случайную награду
                int rewardIndex;
                int rangeCheckCounter = 0; // переменная для избежания долгих перезабоств и возможного зависания, когда не осталось вариантов наград

                // Rejects a type equal to the slot directly above (index DayNum-7 is the day six
                // earlier). After 15 tries a repeat is accepted, so the loop always ends.
                do
                {
                    rewardIndex = GetRandomReward();
                    dailyReward.RewardType = availableRewards[rewardIndex];
                    rangeCheckCounter++;

                } while (dailyReward.DayNum > 6 && (dailyReward.RewardType == _user.DailyRewardsTable[dailyReward.DayNum - 7].RewardType) && rangeCheckCounter < 15);

                // если награда не является бустом, убираем её из списка доступных наград
                if (availableRewards[rewardIndex] != DailyRewardType.DRT_PowerUp)
                {
                    // DRT_PowerUp is never removed, so availableRewards never empties within a row
                    // and GetRandomReward's IndexOf always finds it.
                    availableRewards.Remove(availableRewards[rewardIndex]);
                }

                // если награда - буст, генерируем случайный вид буста с учётом того, какие уже выпали
                if (dailyReward.RewardType == DailyRewardType.DRT_PowerUp)
                {
                    // Each power-up kind drawn leaves the pool, so it appears at most once per
                    // row.
                    rewardIndex = UnityEngine.Random.Range(0, availablePowerUps.Count);
                    dailyReward.PowerUpType = availablePowerUps[rewardIndex];
                    availablePowerUps.Remove(availablePowerUps[rewardIndex]);
                }

                // генерируем величину награды
                dailyReward.Amount = CountRewardAmount(dailyReward.RewardType, dailyReward.DayNum);

                // вносим информацию о текущей награде в таблицу
                _user.DailyRewardsTable.Add(dailyReward);
            }
        }
    }

    // генерируем случайную награду
    private int GetRandomReward()
    {
        // One time in three (Range(0,3) yields 0, 1 or 2) the DRT_PowerUp index is returned;
        // otherwise a uniform pick is made, which can also land on DRT_PowerUp. Power-ups
        // therefore come up somewhat more often than a third of the time.
        int rewardIndex;

        // вероятность выпадения буста равна примерно 33%
        if (UnityEngine.Random.Range(0, 3) == 0)
        {
            rewardIndex = availableRewards.IndexOf(DailyRewardType.DRT_PowerUp);
        }
        else
        {
            rewardIndex = UnityEngine.Random.Range(0, availableRewards.Count);
        }

        return rewardIndex;
    }


    // вычисление величины награды. Награды с большим порядковым номером
    // имеют бОльшие награды, чем награды с меньшим порядковым номером
    private int CountRewardAmount(DailyRewardType rewardType, int dayNum)
    {
        // A type not listed below keeps 0..0, so its amount is 0.
        int minAmount = 0;
        int maxAmount = 0;
        switch (rewardType)
        {
            case DailyRewardType.DRT_Gold:
                minAmount = 3;
                maxAmount = 25;
                break;

            case DailyRewardType.DRT_PhoenixFeather:
                minAmount = 1;
                maxAmount = 3;
                break;

            case DailyRewardType.DRT_SlotTocken:
                minAmount = 1;
                maxAmount = 6;
                break;

            case DailyRewardType.DRT_GoldKey:
                minAmount = 1;
                maxAmount = 3;
                break;

            case DailyRewardType.DRT_PowerUp:
                minAmount = 1;
                maxAmount = 3;
                break;

            case DailyRewardType.DRT_Artifact:
                minAmount = 1;
                maxAmount = 1;
                break;
        }

        // Interpolates by dayNum/30 and truncates toward zero, so later days give larger amounts.
        // For gold, day 15 gives 3+22*0.5=14 and day 1 gives 3.73, which becomes 3.
        return (int) Mathf.Lerp(minAmount, maxAmount, (1.0f/30.0f) * dayNum);
    }

    // заменить все артефакты на другие доступные награды
    void ReplaceArtifactsInDailyRewardsTable()
    {
        DailyReward dailyReward;

        for (int i = 0; i < _user.DailyRewardsTable.Count; i++)
        {
            if (_user.DailyRewardsTable[i].RewardType == DailyRewardType.DRT_Artifact)
            {
                // продублируем проверку на не полученную и ожидающую награду для одной из которых (артефакта) будет произведена замена награды
                // например, сохранение мгновенно перед открытием окна
                if (_user.DailyRewardsTable[i].Collected == -1 || _user.DailyRewardsTable[i].Collected == 0)
                {
                    dailyReward = _user.DailyRewardsTable[i];
                    dailyReward.RewardType = availableRewards[GetRandomReward()];
                    dailyReward.Amount = CountRewardAmount(dailyReward.RewardType, dailyReward.DayNum);
                    _user.DailyRewardsTable[i] = dailyReward;
                }
            }
        }
    }

    #endregion


    /// <summary>
    /// Создаёт слоты и отображает информацию о некоторых наградах
    /// </summary>
    void CreateSlots()
    {
        // A new container is created on each call at the grid origin, and all slots are placed
        // relative to it.
        _slotsContainer = new GameObject();
        _slotsContainer.name = "SlotsContainer";
        _slotsContainer.transform.SetParent(transform);
        _slotsContainer.transform.localPosition = new Vector3(SLOTS_START_X, SLOTS_START_Y, 0);
        _slotsContainer.transform.localScale = Vector3.one;

        // The prefab is loaded once and instantiated 30 times.
        UnityEngine.Object obj = Resources.Load("Prefabs/UI/daily_rewards/DailyRewardsSlot");

        for (int i = 0; i < SLOTS_ROWS; i++)
        {
            for (int j = 0; j < SLOTS_COLS; j++)
            {
                int dayNumber = i * SLOTS_COLS + (j + 1);

                GameObject go = (GameObject)Instantiate(obj);
                go.name = "DailyRewardsSlot_" + dayNumber;

                go.transform.SetParent(_slotsContainer.transform);
                go.transform.localPosition = new Vector3(SLOTS_DX * j, -(i * SLOTS_DY), 0);
                go.transform.localScale = Vector3.one;

                DailyRewardsSlot slot = go.GetComponent<DailyRewardsSlot>();
                // Slot for day N shows table entry N-1, which relies on the table holding the 30
                // entries that GenerateNewTable creates.
                slot.dailyReward = _user.DailyRewardsTable[dayNumber - 1];
                slot.InitSlot();
            }
        }
    }


	/// <summary>
	/// Обработчик кнопки закрытия окна выбора награды.
	/// </summary>
	public void ButtonCloseOnClick()
	{
		Hide();

        // After hiding, the form that opened this one is reopened, with no arrow.
        if (_initiator != UIConsts.FORM_ID.NONE)
        {
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = _initiator;
            e.Data["arrow"] = false;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
	}

	/// <summary>
	/// Процесс при открытии формы.
	/// </summary>
	public override bool OpenForm(EventData e)
	{
		TryRescale();
		if (e.Data.ContainsKey("initiator"))
		{
			// initiator arrives as an int and is cast to FORM_ID; without it, closing returns to
			// the slot machine.
			_initiator = (UIConsts.FORM_ID)(int)e.Data["initiator"];
		}
		else
		{
			_initiator = UIConsts.FORM_ID.SLOT_MACHINE;
		}

		return true;
	}
}
