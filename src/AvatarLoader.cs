/*
 * Puts social-network profile pictures into UI Images through a fixed 100-slot cache. LoadAvatar
 * serves cache hits at once. On a miss it shows a blank placeholder and queues a task. A coroutine
 * that never ends takes one task per frame, but only while the user is logged in. It downloads the
 * picture, turns it into a Sprite, and stores it in the least recently used slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AvatarLoader : Singleton<AvatarLoader>
{
	#region FIELDS
	/// <summary>
	/// A cache slot. Cleared slots have LastUsedTime 0, so GetOldestCacheItem picks them before any
	/// slot that has been used.
	/// </summary>
	struct CacheItem
	{
		public string FacebookID;
		public Sprite AvatarSprite;
		public float LastUsedTime;
	}

	struct TaskItem
	{
		public Image ImageObject;
		public string FacebookID;
	}

	Sprite _emptyFacebookSprite;
	/// <summary>
	/// Pending downloads in request order. Tasks wait here untouched while the user is logged out.
	/// </summary>
	Queue<TaskItem> _taskList;
	Dictionary<Image, string> _latestRequest;

	CacheItem[] _cache;
	int _cacheSize;
	#endregion

	protected AvatarLoader()
	{
	}

	#region PRIVATE METHODS
	void Awake()
	{
		// Sets the cache capacity once; the array and every loop below use this size.
		_cacheSize = 100;
		_taskList = new Queue<TaskItem>();
		_latestRequest = new Dictionary<Image, string>();
		_emptyFacebookSprite = Resources.Load<Sprite>("art/common/FacebookBlankPhoto");

		_cache = new CacheItem[_cacheSize];
		ClearCache();
	}

	void Start()
	{
		StartCoroutine(LoadAvatars());
	}

	IEnumerator LoadAvatars()
	{
		TaskItem task = new TaskItem();

		// The loop never exits. Each download is awaited before the next task is taken, so at most
		// one request is in flight.
		while (true)
        {
			if (_taskList.Count > 0)
			{
				if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn() == true)
				{
					task = _taskList.Dequeue();

					// Unity treats a destroyed Image as null, so tasks for destroyed Images are
					// dropped.
					if (task.ImageObject != null && IsLatestRequest(task))
					{
						task.ImageObject.sprite = _emptyFacebookSprite;

						string url = Singleton<GameManager>.Instance.Facebook.GetAvatarURL(task.FacebookID);
						if (string.IsNullOrEmpty(url) == false)
						{
							WWW req = new WWW(url);
							yield return req;

							if (string.IsNullOrEmpty(req.error) == true)
							{
								//replace oldest item in cache with new one
								if (task.ImageObject != null)
								{
									// The Image is checked again because it may have been
									// destroyed during the download. For example, with slot times
									// 5, 2 and 9, slot 1 is replaced.
									int oldestItemIndex = GetOldestCacheItem();

									// Pivot Vector2.zero puts the sprite's origin at its
									// bottom-left corner.
									Texture2D tex = req.texture;
									_cache[oldestItemIndex].AvatarSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
									_cache[oldestItemIndex].LastUsedTime = Time.time;
									_cache[oldestItemIndex].FacebookID = task.FacebookID;

									if (IsLatestRequest(task))
									{
										task.ImageObject.sprite = _cache[oldestItemIndex].AvatarSprite;
										_latestRequest.Remove(task.ImageObject);
									}
								}
							}
							req.Dispose();
						}
					}
				}
			}

			yield return null;
		}
	}

	bool IsLatestRequest(TaskItem task)
	{
		string latestId;
		return _latestRequest.TryGetValue(task.ImageObject, out latestId) && latestId == task.FacebookID;
	}

	void ClearCache()
	{
		for (int i = 0; i < _cacheSize; i++)
		{
			_cache[i] = new CacheItem();
			_cache[i].FacebookID = string.Empty;
			_cache[i].LastUsedTime = 0;
			_cache[i].AvatarSprite = null;
		}
	}

	/// <summary>
	/// Linear scan that returns the first slot with a matching ID, or -1.
	/// </summary>
	int FindInCache(string id)
	{
		for (int i = 0; i < _cacheSize; i++)
		{
			if (_cache[i].FacebookID.Equals(id) == true)
				return i;
		}

		return -1;
	}

	/// <summary>
	/// The strict less-than keeps the lowest index on ties. With times 0, 0 and 3, slot 0 is
	/// returned.
	/// </summary>
	int GetOldestCacheItem()
	{
		int bestIndex = 0;
		float time = _cache[bestIndex].LastUsedTime;

		for (int i = (bestIndex + 1); i < _cacheSize; i++)
		{
			if (_cache[i].LastUsedTime < time)
			{
				time = _cache[i].LastUsedTime;
				bestIndex = i;
			}
		}

		return bestIndex;
	}

	#endregion

	#region PUBLIC METHODS
	/// <summary>
	/// With reload set, the cached slot is emptied first, which forces a new download.
	/// </summary>
	public void LoadAvatar(Image refImage, string id, bool reload = false)
	{
		int index = FindInCache(id);

		if (reload == true)
		{
			if (index != -1)
			{
				_cache[index] = new CacheItem();
				_cache[index].FacebookID = string.Empty;
				_cache[index].LastUsedTime = 0;
				_cache[index].AvatarSprite = null;

				index = -1;
			}
		}

		if (index == -1)
		{
			TaskItem item = new TaskItem();
			item.ImageObject = refImage;
			item.FacebookID = id;
			_latestRequest[refImage] = id;

			// Struct equality compares both fields, so the same Image and ID are queued only once.
			// The same ID for a different Image is queued and downloaded again.
			if (_taskList.Contains(item) == false)
			{
				refImage.sprite = _emptyFacebookSprite;
				_taskList.Enqueue(item);
			}
		}
		else
		{
			refImage.sprite = _cache[index].AvatarSprite;
			_latestRequest.Remove(refImage);
			// A hit refreshes the slot's time, which keeps it from being evicted.
			_cache[index].LastUsedTime = Time.time;
		}
	}
	#endregion
}
