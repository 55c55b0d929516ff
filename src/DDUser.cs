/*
 * Holds the signed-in player's state for the whole client behind one lazily created instance:
 * profile values, inventory slots, placed dragons, quick slots, messages, quests, shop, hires,
 * collections and ads. Most data arrives in two steps: a Get* or action method posts to the server
 * through DDWWW, and the matching Update* method turns JSON lists into entries in the dictionaries
 * here. Inventory and placed dragons are also saved to and loaded from PlayerPrefs, and dragon and
 * item keys come from local counters. Any post that changes slots goes through
 * SynchronizationPost, which first pushes pending slot swaps and synchronized item counts. GoTitle
 * tears everything down and drops the instance, so the next access starts from an empty state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using IgaworksUnityAOS;
using MiniJSON;
using Lorneren;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DDUser : Nullable
{
	/// <summary>
	/// Backing field for Instance; set to null by Destroy so the next Instance access builds a
	/// fresh object.
	/// </summary>
	private static DDUser _instance;

	public static bool isNotChatPrint;

	/// <summary>
	/// Holds a newly captured dragon's JSON that is not yet in the inventory;
	/// RefreshCaptureDragonInventory later replays it through UpdateInventoryData.
	/// </summary>
	private JSONObject m_captureDragonJson;

	/// <summary>
	/// Last dragon key handed out by UseDragonKey; restored from PlayerPrefs by LoadDragonKey.
	/// </summary>
	private int m_dragonKey;

	private int m_itemKey;

	public static bool isShowReconnectPopup;

	private static PopupUI m_shopPopup;

	private AdvertisementData m_goldEggAdvertisementData;

	public string DeviceID = string.Empty;

	/// <summary>
	/// Login only posts while this is None; it is Loging while a request is pending and Login after
	/// a success.
	/// </summary>
	private LoginStatus m_loginStatus = LoginStatus.None;

	public InventorySlotInfo InventorySlotInfo = new InventorySlotInfo();

	/// <summary>
	/// Inventory slots keyed by slot index, starting at 1 (see CreateEmptyInvnetoryDatas).
	/// </summary>
	private Dictionary<int, InventoryData> m_inventoryDatas = new Dictionary<int, InventoryData>();

	/// <summary>
	/// Indexed by the integer value of SortType; SortInventoryDatas pushes items whose SortIndex is
	/// below the chosen value behind the others.
	/// </summary>
	private int[] m_sortIndexs = new int[] { 999, 100, 7, 1 };

	/// <summary>
	/// Selects which saved dragon set the server calls act on; -1 until UpdateDragonSlotQuickNumber
	/// sets it.
	/// </summary>
	private int m_dragonSlotQuickNumber = -1;

	/// <summary>
	/// Every known dragon placement across all sets, keyed by GetAllDispositionDragonDictIndex
	/// (quickNumber * 100 + slotIndex).
	/// </summary>
	private Dictionary<int, Unit> m_allDispositionDragons = new Dictionary<int, Unit>();

	/// <summary>
	/// Placements of the active set only, keyed by slot index 0 to 9; a slot can hold a null entry
	/// after it is cleared.
	/// </summary>
	private Dictionary<int, Unit> m_dispositionDragons = new Dictionary<int, Unit>();

	/// <summary>
	/// Quick slot entries keyed by slot index; ClearQuickSlot covers indexes 0 to 7.
	/// </summary>
	private Dictionary<int, InventoryData> m_quickSlots = new Dictionary<int, InventoryData>();

	private int m_itemSlotQuickNumber = -1;

	private List<Message> m_messages = new List<Message>();

	private List<Quest> m_quests = new List<Quest>();

	private BuffPool m_buffPool = new BuffPool();

	private List<Lorneren.Event> m_events = new List<Lorneren.Event>();

	private Dictionary<int, Product> m_products = new Dictionary<int, Product>();

	/// <summary>
	/// Set when a product list response arrives; ShowShopPopup compares its hour with the current
	/// hour to decide whether to fetch again.
	/// </summary>
	public DateTime GetProductTime = DateTime.MinValue;

	private Dictionary<int, SubProductInfo> m_subProducts = new Dictionary<int, SubProductInfo>();

	private Dictionary<int, Hire> m_hireDict = new Dictionary<int, Hire>();

	private Dictionary<int, DragonCollect> m_dragonCollects = new Dictionary<int, DragonCollect>();

	private Dictionary<int, Advertisement> m_advertisements = new Dictionary<int, Advertisement>();

	public static DDUser Instance
	{
		get
		{
			// Created on first access; after Destroy the next access builds a new empty instance.
			if (DDUser._instance == null)
			{
				DDUser._instance = new DDUser();
			}
			return DDUser._instance;
		}
	}

	/// <summary>
	/// Only drops the static reference and asks for a collection; objects still held elsewhere stay
	/// alive.
	/// </summary>
	public static void Destroy()
	{
		DDUser._instance = null;
		GC.Collect();
	}

	/// <summary>
	/// Removing the saved platform keys makes a later ReLogin fall into its "no saved key" branch
	/// and show the reconnect popup.
	/// </summary>
	public static void Logout()
	{
		PlayerPrefs.DeleteKey(DDUser.SAVE_PLATFORMID_KEY);
		PlayerPrefs.DeleteKey(DDUser.SAVE_PLATFORMTYPE_KEY);
		DDUser.GoTitle();
	}

	/// <summary>
	/// Tears down in order: pending posts, battle scene, socket, then the user state, before the
	/// Lobby scene loads, so no queued response writes into a dropped instance's replacement.
	/// </summary>
	public static void GoTitle()
	{
		Singleton<DDWWW>.Instance.ClearPostQueue();
		BattleStage.Instance.DestoryBattleScene();
		DDWebSocket instance = UI_Singleton<DDWebSocket>.Instance;
		instance.Disconnect();
		DDUser.Destroy();
		SceneManager.LoadScene("Lobby");
	}

	public int UserID { get; protected set; }

	public string NickName { get; protected set; }

	public bool isReviewComplete { get; protected set; }

	public int CurrentStageID { get; set; }

	public int LocalCurrentStageID { get; protected set; }

	/// <summary>
	/// Defaults to stage 1 when nothing has been saved yet.
	/// </summary>
	public int LoadLocalStageID()
	{
		this.LocalCurrentStageID = PlayerPrefs.GetInt(DDUser.SAVE_LOCAL_STAGE_ID, 1);
		return this.LocalCurrentStageID;
	}

	public void SaveLocalStageID()
	{
		PlayerPrefs.SetInt(DDUser.SAVE_LOCAL_STAGE_ID, this.CurrentStageID);
	}

	public int CurrentStageWave { get; set; }

	public int TierID { get; set; }

	public event Action OnChangeTier;

	public int Level { get; protected set; }

	public long exp { get; protected set; }

	public event Action ChangeExp;

	public int WinningStreak { get; protected set; }

	public int infiniteTowerWave { get; protected set; }

	/// <summary>
	/// Applies only the keys present in the JSON, so a partial update leaves the other fields
	/// unchanged; listeners fire only for level, exp and tier changes.
	/// </summary>
	public void UpdateUserInfo(JSONObject json)
	{
		if (json.Get("level") != null)
		{
			this.Level = json.GetInt("level");
			if (this.ChangeLevel != null)
			{
				this.ChangeLevel();
			}
		}
		if (json.Get("exp") != null)
		{
			// GetInt returns an int, so exp passes through int range before being widened to long.
			this.exp = (long)json.GetInt("exp");
			if (this.ChangeExp != null)
			{
				this.ChangeExp();
			}
		}
		if (json.Get("currentStageId") != null)
		{
			this.CurrentStageID = json.GetInt("currentStageId");
			// The colosseum stage ID is kept out of local storage so LoadLocalStageID keeps
			// returning the last normal stage.
			if (this.CurrentStageID != StageUI.COLOSSEUM_STAGE_ID)
			{
				DDUser.Instance.SaveLocalStageID();
			}
		}
		if (json.Get("levelUp") != null && json.GetBoolean("levelUp"))
		{
			UI_Singleton<GameLayer>.Instance.ShowLevelupEffect();
			// The review popup appears on level-ups to a multiple of ten, for example 10, 20 or
			// 30, and never on iPhone or after the server reports a review as done.
			if (Application.platform != RuntimePlatform.IPhonePlayer && !DDUser.Instance.isReviewComplete && this.Level % 10 == 0)
			{
				PopupUI.ShowPopup(PopupType.ReviewPopup, null, null, null);
			}
		}
		if (json.Get("fullName") != null)
		{
			this.NickName = json.GetString("fullName");
		}
		if (json.Get("winningStreak") != null)
		{
			this.WinningStreak = json.GetInt("winningStreak");
		}
		if (json.Get("id") != null)
		{
			this.UserID = json.GetInt("id");
		}
		if (json.Get("totalWave") != null)
		{
			this.CurrentStageWave = json.GetInt("totalWave");
		}
		if (json.Get("tutorialId") != null)
		{
			TutorialManager.Instance.CurrentTutorialID = json.GetInt("tutorialId");
		}
		if (json.Get("review") != null)
		{
			this.isReviewComplete = json.GetBoolean("review");
		}
		if (json.Get("tier") != null)
		{
			this.TierID = json.GetInt("tier");
			if (this.OnChangeTier != null)
			{
				this.OnChangeTier();
			}
		}
		if (json.Get("infiniteTowerWave") != null)
		{
			this.infiniteTowerWave = json.GetInt("infiniteTowerWave");
		}
	}

	/// <summary>
	/// Only the success flag is read here; in offline mode (Config.isServer false) the method
	/// returns without calling finishedCallback.
	/// </summary>
	public void GetUserInfo(Action<bool> finishedCallback)
	{
		if (!Config.isServer)
		{
			return;
		}
		Singleton<DDWWW>.Instance.Post(Config.URL_USER_INFO, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (finishedCallback != null)
			{
				finishedCallback(1 == data.GetInt("success"));
			}
		}, true);
	}

	/// <summary>
	/// Static flag with a change event; StageEnd sets it false while its request runs and back to
	/// true inside the response callback.
	/// </summary>
	public static bool InventoryValidSwap
	{
		get
		{
			return DDUser.m_inventoryValidSwap;
		}
		set
		{
			DDUser.m_inventoryValidSwap = value;
			if (DDUser.OnChangeInventoryValidSwap != null)
			{
				DDUser.OnChangeInventoryValidSwap(value);
			}
		}
	}

	public static event Action<bool> OnChangeInventoryValidSwap;

	/// <summary>
	/// Ignored without calling back unless the status is None, which prevents two concurrent
	/// logins; ReLogin resets the status first for that reason.
	/// </summary>
	public void Login(string platformID, userType userType, Action<Lorneren.LoginStatus, int> callback, bool reLogin = false)
	{
		if (this.m_loginStatus == LoginStatus.None)
		{
			this.m_loginStatus = LoginStatus.Loging;
			// Platforms other than Android and iPhone, such as the editor, report as android.
			osType osType = osType.android;
			if (Application.platform == RuntimePlatform.Android)
			{
				osType = osType.android;
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				osType = osType.ios;
			}
			this.DeviceID = SystemInfo.deviceUniqueIdentifier;
			Singleton<DDWWW>.Instance.Post(Config.URL_USER_LOGIN, new Dictionary<string, object>
			{
				{
					"username",
					platformID
				},
				{
					"osType",
					osType.ToString()
				},
				{
					"userType",
					userType.ToString()
				},
				{
					"deviceId",
					this.DeviceID
				},
				{
					"deviceToken",
					PushManager.deviceToken
				},
				{
					"reLogin",
					reLogin
				},
				{
					"version",
					Config.CURRENT_GAME_VERSION
				}
			}, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
			{
				// Stays -1 when the server reports failure or sends no result object; ReLogin only
				// proceeds to the socket step when this is 1.
				int loginData = -1;
				if (data.GetInt("success") == 1)
				{
					JSONObject jsonobject = data.GetJSONObject("result");
					if (jsonobject != null)
					{
						loginData = jsonobject.GetInt("login");
					}
					// The platform ID and type are saved only after a successful login, which is
					// what ReLogin later reads back.
					PlayerPrefs.SetString(DDUser.SAVE_PLATFORMID_KEY, platformID);
					PlayerPrefs.SetString(DDUser.SAVE_PLATFORMTYPE_KEY, userType.ToString());
					this.m_loginStatus = LoginStatus.Login;
					IgaworksUnityPluginAOS.Adbrix.retention("Login");
				}
				else
				{
					// Resetting to None lets the next Login call post again.
					this.m_loginStatus = LoginStatus.None;
				}
				// Maps the server code: 1 gives Success, 504 gives DifferentVersion, anything else
				// gives Fail.
				Lorneren.LoginStatus loginStatus = Lorneren.LoginStatus.Fail;
				if (data.GetInt("success") == 1)
				{
					loginStatus = Lorneren.LoginStatus.Success;
				}
				else if (data.GetInt("success") == 504)
				{
					loginStatus = Lorneren.LoginStatus.DifferentVersion;
				}
				if (callback != null)
				{
					callback(loginStatus, loginData);
				}
			}, true);
		}
	}

	/// <summary>
	/// Shows the busy indicator and every path below hides it again: on success with login 1 the
	/// socket is reused or reconnected, a version mismatch shows an update popup, and every other
	/// outcome shows the reconnect popup.
	/// </summary>
	public void ReLogin()
	{
		CommonIndicatorManager.instance.Show();
		this.m_loginStatus = LoginStatus.None;
		if (PlayerPrefs.HasKey(DDUser.SAVE_PLATFORMID_KEY))
		{
			string platformID = PlayerPrefs.GetString(DDUser.SAVE_PLATFORMID_KEY);
			userType userType = Util.Parse<userType>(PlayerPrefs.GetString(DDUser.SAVE_PLATFORMTYPE_KEY));
			DDUser instance = DDUser.Instance;
			instance.Login(platformID, userType, delegate(Lorneren.LoginStatus loginStatus, int login)
			{
				if (loginStatus == Lorneren.LoginStatus.Success)
				{
					if (login == 1)
					{
						// An already open socket needs no reconnect; the battle simply resumes.
						if (DDWebSocket.status == DDWebSocket.Status.Connect)
						{
							CommonIndicatorManager.instance.Hide();
							BattleStage.Instance.isPause = false;
						}
						else
						{
							// Disconnects first so Connect starts from a clean socket before the
							// socket-level login is sent.
							UI_Singleton<DDWebSocket>.Instance.Disconnect();
							UI_Singleton<DDWebSocket>.Instance.Connect(delegate(bool success)
							{
								Debug.Log(string.Format("WebSocket Connect {0}", success.ToString()));
								if (success)
								{
									UI_Singleton<DDWebSocket>.Instance.Login(delegate(StompHelper.StompMessage message)
									{
										CommonIndicatorManager.instance.Hide();
										BattleStage.Instance.isPause = false;
									});
								}
								else
								{
									CommonIndicatorManager.instance.Hide();
									DDUser.ShowReconnectPopup();
								}
							});
						}
					}
					else
					{
						CommonIndicatorManager.instance.Hide();
						DDUser.ShowReconnectPopup();
					}
				}
				else if (loginStatus == Lorneren.LoginStatus.DifferentVersion)
				{
					CommonIndicatorManager.instance.Hide();
					CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("AlertUpdateDesc"), LangPack.Get("Confirm"), string.Empty, CommonConfirmPopup.Type.Confirm);
					// Confirming opens a fixed store address on iPhone and the localized market
					// address on Android; on other platforms nothing opens.
					PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData, delegate()
					{
						if (Application.platform == RuntimePlatform.IPhonePlayer)
						{
							Application.OpenURL("https://itunes.apple.com/kr/app/%ED%8F%AC%EC%BC%93%EC%9A%A9-%EB%93%9C%EB%9E%98%EA%B3%A4%EB%B9%8C%EB%A6%AC%EC%A7%80-%EB%B0%A9%EC%B9%98%ED%98%95-%EA%B0%95%ED%99%94-rpg/id1374070412?mt=8http://");
						}
						else if (Application.platform == RuntimePlatform.Android)
						{
							Application.OpenURL(LangPack.Get("UpdateMarketUrlAndroid"));
						}
					}, null);
				}
				else
				{
					CommonIndicatorManager.instance.Hide();
					DDUser.ShowReconnectPopup();
				}
			}, true);
		}
		else
		{
			CommonIndicatorManager.instance.Hide();
			DDUser.ShowReconnectPopup();
		}
	}

	/// <summary>
	/// LoadInventorySlotEnchant runs first so InventoryCount is set before slots are loaded; in
	/// server mode it only starts a request and its callback finishes later.
	/// </summary>
	public void LoadLocalDatas()
	{
		this.LoadInventorySlotEnchant();
		this.LoadLocalInventoryDatas();
		this.LoadDragonKey();
		this.LoadItemKey();
		this.LoadLocalDispositionDragonData();
	}

	public int InventorySlotEnchantPrice { get; protected set; }

	public int InventoryCount { get; protected set; }

	public int InventorySlotEnchant { get; protected set; }

	/// <summary>
	/// Server mode takes the slot count from the response, moves DDWWW to its next load step and
	/// then fills empty slots; offline mode derives the count from the saved enchant level.
	/// </summary>
	public void LoadInventorySlotEnchant()
	{
		if (Config.isServer)
		{
			Singleton<DDWWW>.Instance.Post(Config.URL_INVENTORY_SLOT_COUNT, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
			{
				if (data.GetInt("success") == 1)
				{
					JSONObject jsonobject = data.GetJSONObject("result");
					if (jsonobject != null)
					{
						this.InventoryCount = jsonobject.GetInt("slotCount");
					}
					Singleton<DDWWW>.Instance.NextStepLoadServerData();
					this.CreateEmptyInvnetoryDatas();
				}
			}, true);
		}
		else
		{
			this.InventorySlotEnchant = PlayerPrefs.GetInt(DDUser.SAVE_INVENTORY_SLOT_ENCAHNT_KEY, 0);
			// Each enchant level adds one row: with enchant 2 the count is DEFAULT_INVENTORY_COUNT
			// + 2 * DEFAULT_COL.
			this.InventoryCount = InventoryUI.DEFAULT_INVENTORY_COUNT + this.InventorySlotEnchant * InventoryUI.DEFAULT_COL;
		}
	}

	/// <summary>
	/// Stores the price info and refreshes the inventory UI, and advances the load step only on
	/// success.
	/// </summary>
	public void LoadInventorySlotPrice()
	{
		Singleton<DDWWW>.Instance.Post(Config.URL_BUY_INVENTORY_SLOT_PRICE, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (data.GetInt("success") == 1)
			{
				JSONObject jsonobject = data.GetJSONObject("result");
				if (jsonobject != null)
				{
					this.InventorySlotInfo.Set(jsonobject);
					UI_Singleton<InventoryUI>.Instance.updateInventorySlotEnchant();
				}
				Singleton<DDWWW>.Instance.NextStepLoadServerData();
			}
		}, true);
	}

	public void SaveInventorySlotEnchant()
	{
		PlayerPrefs.SetInt(DDUser.SAVE_INVENTORY_SLOT_ENCAHNT_KEY, this.InventorySlotEnchant);
	}

	/// <summary>
	/// On success the new slot count is applied and missing slots are created before the callback
	/// gets the success flag.
	/// </summary>
	public void BuyInventorySlot(Action<bool> callback)
	{
		Singleton<DDWWW>.Instance.Post(Config.URL_BUY_INVENTORY_SLOT, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (data.GetInt("success") == 1)
			{
				JSONObject jsonobject = data.GetJSONObject("result");
				if (jsonobject != null)
				{
					this.InventoryCount = jsonobject.GetInt("slotCount");
					this.InventorySlotInfo.Set(jsonobject);
					this.CreateEmptyInvnetoryDatas();
				}
			}
			if (callback != null)
			{
				callback(1 == data.GetInt("success"));
			}
		}, true);
	}

	public Dictionary<int, InventoryData> InventoryDatas
	{
		get
		{
			return this.m_inventoryDatas;
		}
	}

	/// <summary>
	/// Dictionary.Add throws on an existing index, so this is only for slots not yet created;
	/// objects that convert to false are skipped.
	/// </summary>
	public void InsertInventoryData(int index, InventoryData data)
	{
		if (data)
		{
			this.InventoryDatas.Add(index, data);
		}
	}

	/// <summary>
	/// Creates slots 1 through InventoryCount + DEFAULT_COL and leaves existing slots untouched, so
	/// it can run again after the count grows.
	/// </summary>
	public void CreateEmptyInvnetoryDatas()
	{
		for (int j = 1; j < this.InventoryCount + InventoryUI.DEFAULT_COL + 1; j++)
		{
			if (!this.InventoryDatas.ContainsKey(j))
			{
				this.InsertInventoryData(j, new InventoryData(j));
			}
		}
	}

	/// <summary>
	/// Reorders the objects across the existing slots rather than the slots themselves, marks each
	/// moved object for swap sync and refreshes the list view.
	/// </summary>
	public void SortInventoryDatas(SortType sortType)
	{
		UI_Singleton<InventoryUI>.Instance.SetActionStatus(InventoryUI.ActionStatus.None);
		UI_Singleton<InventoryUI>.Instance.ReleaseSelectInventoryCell();
		UI_Singleton<ToastUI>.Instance.Hide();
		// Sorts a copy of the pairs, so the dictionary stays unchanged while the comparer runs.
		List<KeyValuePair<int, InventoryData>> list = new List<KeyValuePair<int, InventoryData>>(this.InventoryDatas);
		int currentSortIndexValue = this.m_sortIndexs[(int)sortType];
		int xSortIndex = 0;
		int ySortIndex = 0;
		// Slots with no object, or an object without table data, go to the end; the rest sort by
		// adjusted SortIndex, then by type-specific rules.
		list.Sort((KeyValuePair<int, InventoryData> xx, KeyValuePair<int, InventoryData> yy) => {
			if (xx.Value.Data == null || (xx.Value.Data != null && xx.Value.Data.Data == null))
			{
				return 1;
			}
			if (yy.Value.Data == null || (yy.Value.Data != null && yy.Value.Data.Data == null))
			{
				return -1;
			}
			// With threshold 100, a SortIndex of 150 stays 150 while 50 becomes 1050, so the 150
			// item sorts first; values at or above the threshold keep their order.
			xSortIndex = ((currentSortIndexValue > xx.Value.Data.Data.SortIndex) ? (xx.Value.Data.Data.SortIndex + 1000) : xx.Value.Data.Data.SortIndex);
			ySortIndex = ((currentSortIndexValue > yy.Value.Data.Data.SortIndex) ? (yy.Value.Data.Data.SortIndex + 1000) : yy.Value.Data.Data.SortIndex);
			if (xSortIndex != ySortIndex)
			{
				return (xSortIndex <= ySortIndex) ? -1 : 1;
			}
			// Dragons order by enchant descending, then grade descending, then table id and key
			// ascending.
			if (xx.Value.Unit && yy.Value.Unit)
			{
				if (xx.Value.Unit.enchant < yy.Value.Unit.enchant)
				{
					return 1;
				}
				if (xx.Value.Unit.enchant > yy.Value.Unit.enchant)
				{
					return -1;
				}
				if (xx.Value.Data.UnitData.grade < yy.Value.Data.UnitData.grade)
				{
					return 1;
				}
				if (xx.Value.Data.UnitData.grade > yy.Value.Data.UnitData.grade)
				{
					return -1;
				}
				if (xx.Value.Data.Data.id > yy.Value.Data.Data.id)
				{
					return 1;
				}
				if (xx.Value.Data.Data.id < yy.Value.Data.Data.id)
				{
					return -1;
				}
				if (xx.Value.Data.Key > yy.Value.Data.Key)
				{
					return 1;
				}
				if (xx.Value.Data.Key < yy.Value.Data.Key)
				{
					return -1;
				}
				return 0;
			}
			else
			{
				// Spirits order by grade before enchant, which is the reverse of the dragon rule,
				// then by id and key.
				if (xx.Value.Spirit && yy.Value.Spirit)
				{
					if (xx.Value.Data.SpiritData.grade < yy.Value.Data.SpiritData.grade)
					{
						return 1;
					}
					if (xx.Value.Data.SpiritData.grade > yy.Value.Data.SpiritData.grade)
					{
						return -1;
					}
					if (xx.Value.Spirit.Enchant < yy.Value.Spirit.Enchant)
					{
						return 1;
					}
					if (xx.Value.Spirit.Enchant > yy.Value.Spirit.Enchant)
					{
						return -1;
					}
					if (xx.Value.Data.Data.id > yy.Value.Data.Data.id)
					{
						return 1;
					}
					if (xx.Value.Data.Data.id < yy.Value.Data.Data.id)
					{
						return -1;
					}
					if (xx.Value.Data.Key > yy.Value.Data.Key)
					{
						return 1;
					}
					if (xx.Value.Data.Key < yy.Value.Data.Key)
					{
						return -1;
					}
					return 0;
				}
				else
				{
					if (xx.Value.Data.Data.id > yy.Value.Data.Data.id)
					{
						return 1;
					}
					if (xx.Value.Data.Data.id < yy.Value.Data.Data.id)
					{
						return -1;
					}
					if (xx.Value.Data.Key > yy.Value.Data.Key)
					{
						return 1;
					}
					if (xx.Value.Data.Key < yy.Value.Data.Key)
					{
						return -1;
					}
					return 0;
				}
			}
		});
		// The objects are copied out first because SetInventoryObject below changes the slots that
		// the sorted pairs still point to.
		List<InventoryObject> list2 = new List<InventoryObject>();
		for (int i = 0; i < list.Count; i++)
		{
			list2.Add(list[i].Value.Data);
			if (list[i].Value.Unit)
			{
				Unit unit = list[i].Value.Unit;
				Debug.Log(string.Format("grade:{0}      id:{1},    enchant:{2}   key:{3}", new object[]
				{
					unit.UnitData.grade,
					unit.Data.id,
					unit.enchant,
					unit.Key
				}));
			}
		}
		// Writes the sorted objects back into slots 1, 2, 3 and so on; each non-null object is
		// flagged isSwap so SynchronizationSwap sends its new slot to the server.
		for (int k = 0; k < list2.Count; k++)
		{
			int index = k + 1;
			if (this.InventoryDatas.ContainsKey(index))
			{
				if (list2[k])
				{
					list2[k].isSwap = true;
				}
				this.InventoryDatas[index].SetInventoryObject(list2[k]);
			}
			else
			{
				this.InventoryDatas.Add(index, list[k].Value);
			}
		}
		UI_Singleton<InventoryUI>.Instance.m_ListView.Refresh();
	}

	/// <summary>
	/// Creates slots 1 through 28; throws if any of those indexes already exist because
	/// InsertInventoryData uses Dictionary.Add.
	/// </summary>
	public void TestCreateInventoryDatas()
	{
		for (int j = 1; j < 29; j++)
		{
			InventoryData data = new InventoryData(j);
			DDUser.Instance.InsertInventoryData(j, data);
		}
	}

	/// <summary>
	/// Returns the first slot without an object in dictionary enumeration order, or null when all
	/// are filled.
	/// </summary>
	public InventoryData GetEmptyInventoryData()
	{
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Data == null)
			{
				return element.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Tops up existing stacks of the same type and id first; for example 7 added to a stack with 3
	/// free spaces fills it and carries 4 on to the next stack or to a new slot.
	/// </summary>
	public bool Add(InventoryObject.Type type, int id, int count)
	{
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value)
			{
				if (element.Value.Data)
				{
					if (element.Value.Data.type == type && element.Value.Data.Data.id == id && !element.Value.Data.isMaxCount)
					{
						int addedCount = Mathf.Min(count, element.Value.Data.GetEmptyCount());
						element.Value.Data.Add(addedCount);
						count -= addedCount;
						// Saves and stops as soon as the whole count has been placed in existing
						// stacks.
						if (0 >= count)
						{
							this.SaveInventoryDatas();
							return true;
						}
					}
				}
			}
		}
		// Whatever remains goes into one new slot as a new Dragon or Item with a fresh local key;
		// returns false when no empty slot exists.
		InventoryData inventoryData = this.GetEmptyInventoryData();
		if (inventoryData)
		{
			InventoryObject data = null;
			if (type == InventoryObject.Type.Dragon)
			{
				data = new Unit((UnitData)DragonTable.GetData(id), DDUser.Instance.UseDragonKey(), 0);
				data.Add(count);
			}
			else if (type == InventoryObject.Type.Item)
			{
				data = new Item(ItemTable.GetData(id), DDUser.Instance.UseItemKey());
				data.Add(count);
			}
			inventoryData.SetInventoryObject(data);
			this.SaveInventoryDatas();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Removal is done by the quick slot and inventory UIs; the dictionary is not changed here.
	/// </summary>
	public void RemoveInventoryCell(InventoryObject data)
	{
		if (data)
		{
			UI_Singleton<QuickSlotUI>.Instance.Remove(data);
			UI_Singleton<InventoryUI>.Instance.Remove(data);
		}
	}

	/// <summary>
	/// Removes only the first slot whose dragon matches and stops.
	/// </summary>
	public void RemoveDragon(Unit dragon)
	{
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Unit)
			{
				if (element.Value.Unit == dragon)
				{
					this.RemoveInventoryCell(element.Value.Data);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Collects every slot holding an object of the given type and table id.
	/// </summary>
	public List<InventoryData> GetInventoryDatas(InventoryObject.Type type, int id)
	{
		List<InventoryData> list = new List<InventoryData>();
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Data)
			{
				if (element.Value.Data.type == type && element.Value.Data.Data.id == id)
				{
					list.Add(element.Value);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Finds other spirits (different key) that match this one in grade, level, enchant and
	/// element.
	/// </summary>
	public List<InventoryData> GetEvolveSpirits(Spirit sp)
	{
		List<InventoryData> list = new List<InventoryData>();
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Data)
			{
				if (element.Value.Spirit)
				{
					if (element.Value.Spirit.Key != sp.Key && element.Value.Spirit.SpiritData.grade == sp.SpiritData.grade && element.Value.Spirit.Level == sp.Level && element.Value.Spirit.Enchant == sp.Enchant && element.Value.Spirit.Elemental == sp.Elemental)
					{
						list.Add(element.Value);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Sums stack counts over every matching slot; returns 0 when none match.
	/// </summary>
	public int GetInventoryDataCount(InventoryObject.Type type, int id)
	{
		List<InventoryData> inventoryDatas = this.GetInventoryDatas(type, id);
		int totalCount = 0;
		for (int i = 0; i < inventoryDatas.Count; i++)
		{
			totalCount += inventoryDatas[i].Data.count;
		}
		return totalCount;
	}

	public int GetInventoryItemCount(ItemType type)
	{
		int totalCount = 0;
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Item)
			{
				if (element.Value.Item.ItemData.itemType == type)
				{
					totalCount += element.Value.Item.count;
				}
			}
		}
		return totalCount;
	}

	/// <summary>
	/// Resolves the item type to a table id first; returns 0 when the table has no entry.
	/// </summary>
	public int GetInventoryDataCount(InventoryObject.Type type, ItemType itemType)
	{
		int totalCount = 0;
		ItemData data = ItemTable.GetData(itemType);
		if (data)
		{
			List<InventoryData> inventoryDatas = this.GetInventoryDatas(type, data.id);
			for (int i = 0; i < inventoryDatas.Count; i++)
			{
				totalCount += inventoryDatas[i].Data.count;
			}
		}
		return totalCount;
	}

	public InventoryData GetInventoryData(InventoryObject.Type type, int key)
	{
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Data)
			{
				if (element.Value.Data.type == type && element.Value.Data.Key == key)
				{
					return element.Value;
				}
			}
		}
		return null;
	}

	public InventoryData GetInventoryData(Unit dragon)
	{
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Unit)
			{
				if (element.Value.Unit.Key == dragon.Key)
				{
					return element.Value;
				}
			}
		}
		return null;
	}

	public InventoryData GetSpirit(int key)
	{
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Spirit)
			{
				if (element.Value.Spirit.Key == key)
				{
					return element.Value;
				}
			}
		}
		return null;
	}

	public InventoryData GetInventoryData(int index)
	{
		if (this.InventoryDatas.ContainsKey(index))
		{
			return this.InventoryDatas[index];
		}
		return null;
	}

	public Item GetInventoryItem(int key)
	{
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Item)
			{
				if (element.Value.Item.Key == key)
				{
					return element.Value.Item;
				}
			}
		}
		return null;
	}

	public Unit GetDragon(int key)
	{
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Unit)
			{
				if (element.Value.Unit.Key == key)
				{
					return element.Value.Unit;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Fails with null when the total count is short; otherwise takes from the last matching slot
	/// backwards, for example 4 from stacks of 5 and 3 uses 3, then 1.
	/// </summary>
	public InventoryData UseInventoryItem(InventoryObject.Type type, int id, int value)
	{
		if (value <= this.GetInventoryDataCount(type, id))
		{
			List<InventoryData> inventoryDatas = this.GetInventoryDatas(type, id);
			int remainingCount = value;
			for (int i = inventoryDatas.Count - 1; i >= 0; i--)
			{
				int useCount = Mathf.Min(inventoryDatas[i].Data.count, remainingCount);
				if (useCount <= 0)
				{
					break;
				}
				remainingCount -= useCount;
				(inventoryDatas[i].Data as Item).Use(useCount, null);
			}
			// Returns the first matching slot, not necessarily the one that was used up.
			return inventoryDatas[0];
		}
		return null;
	}

	public InventoryData UseInventoryItem(InventoryObject.Type type, ItemType itemType, int value)
	{
		ItemData data = ItemTable.GetData(itemType);
		if (data)
		{
			return this.UseInventoryItem(type, data.id, value);
		}
		return null;
	}

	/// <summary>
	/// Entries carrying isDel are handled only as deletes, so an isDel of false is ignored; entries
	/// without isDel need a type to be applied.
	/// </summary>
	public void UpdateInventoryDatas(List<JSONObject> list)
	{
		for (int j = 0; j < list.Count; j++)
		{
			if (list[j].Get("isDel") != null)
			{
				if (list[j].GetBoolean("isDel"))
				{
					int inventorySlotIndex = list[j].GetInt("inventorySlotIndex");
					this.RemoveInventoryData(inventorySlotIndex);
				}
			}
			else if (list[j].Get("type") != null)
			{
				this.UpdateInventoryData(list[j]);
			}
		}
	}

	/// <summary>
	/// When the slot already holds the same object (same key and type), it is updated in place;
	/// otherwise a new object replaces whatever the slot held.
	/// </summary>
	public void UpdateInventoryData(JSONObject json)
	{
		InventoryObject.Type type = InventoryObject.ParseType(json.GetString("type"));
		int inventorySlotIndex = json.GetInt("inventorySlotIndex");
		if (type == InventoryObject.Type.Item)
		{
			InventoryData inventoryData = this.EqualsInventoryData(inventorySlotIndex, InventoryObject.Type.Item, json);
			if (inventoryData && inventoryData.Item)
			{
				inventoryData.Item.Update(json);
				inventoryData.RefreshCell();
			}
			else
			{
				this.UpdateInventoryData(inventorySlotIndex, new Item(json));
			}
		}
		else if (type == InventoryObject.Type.Dragon)
		{
			InventoryData inventoryData2 = this.EqualsInventoryData(inventorySlotIndex, InventoryObject.Type.Dragon, json);
			if (inventoryData2 && inventoryData2.Unit)
			{
				inventoryData2.Unit.Update(json);
				inventoryData2.RefreshCell();
			}
			else if (this.m_captureDragonJson == null)
			{
				if (json.Get("capturedStageId") != null && json.Get("new") != null && json.GetBoolean("new"))
				{
					this.m_captureDragonJson = json;
				}
				else
				{
					// Chat gain notices are skipped during the initial load so it does not post
					// one line per owned dragon.
					Unit unit = new Unit(json);
					this.UpdateInventoryData(inventorySlotIndex, unit);
					if (!Singleton<DDWWW>.Instance.isLoading)
					{
						UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfGain"), unit.UnitData.ChatColor, unit.UnitData.name, 1));
					}
					if (this.m_captureDragonJson == json)
					{
						this.m_captureDragonJson = null;
					}
				}
			}
			else
			{
				Unit unit2 = new Unit(json);
				this.UpdateInventoryData(inventorySlotIndex, unit2);
				if (!Singleton<DDWWW>.Instance.isLoading)
				{
					UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfGain"), unit2.UnitData.ChatColor, unit2.UnitData.name, 1));
				}
				if (this.m_captureDragonJson == json)
				{
					this.m_captureDragonJson = null;
				}
			}
		}
		else if (type == InventoryObject.Type.Spirit)
		{
			InventoryData inventoryData3 = this.EqualsInventoryData(inventorySlotIndex, InventoryObject.Type.Spirit, json);
			if (inventoryData3 && inventoryData3.Spirit)
			{
				inventoryData3.Spirit.Update(json);
				inventoryData3.RefreshCell();
			}
			else
			{
				this.UpdateInventoryData(inventorySlotIndex, new Spirit(json));
			}
		}
	}

	/// <summary>
	/// Replaces the object in an existing slot or creates the slot if it is missing.
	/// </summary>
	public void UpdateInventoryData(int index, InventoryObject obj)
	{
		if (this.InventoryDatas.ContainsKey(index))
		{
			this.InventoryDatas[index].SetInventoryObject(obj);
		}
		else
		{
			InventoryData inventoryData = new InventoryData(index);
			inventoryData.SetInventoryObject(obj);
			this.InventoryDatas.Add(index, inventoryData);
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException if the slot index does not exist.
	/// </summary>
	public void RemoveInventoryData(int index)
	{
		this.InventoryDatas[index].Remove();
	}

	/// <summary>
	/// Replays the held capture JSON; because m_captureDragonJson is non-null at that point,
	/// UpdateInventoryData takes the insert branch and clears the hold.
	/// </summary>
	public void RefreshCaptureDragonInventory()
	{
		if (this.m_captureDragonJson != null)
		{
			this.UpdateInventoryData(this.m_captureDragonJson);
		}
	}

	/// <summary>
	/// A spirit counts as equipped when its key appears among the equipped soul IDs of any dragon
	/// in the inventory.
	/// </summary>
	public bool IsEquipSpirit(Spirit sp)
	{
		if (sp)
		{
			foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
			{
				if (element.Value.Unit)
				{
					foreach (KeyValuePair<int, int> element2 in element.Value.Unit.EquippedSoulIDs)
					{
						if (element2.Value == sp.Key)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the slot only if it holds the given type and its key matches the JSON's hasItemId,
	/// hasDragonId or hasSoulId; otherwise null.
	/// </summary>
	public InventoryData EqualsInventoryData(int index, InventoryObject.Type type, JSONObject obj)
	{
		InventoryData inventoryData = this.GetInventoryData(index);
		if (inventoryData)
		{
			if (type == InventoryObject.Type.Item)
			{
				if (inventoryData.Item)
				{
					if (obj.GetInt("hasItemId") == inventoryData.Item.Key)
					{
						return inventoryData;
					}
				}
			}
			else if (type == InventoryObject.Type.Dragon)
			{
				if (inventoryData.Unit)
				{
					if (obj.GetInt("hasDragonId") == inventoryData.Unit.Key)
					{
						return inventoryData;
					}
				}
			}
			else if (type == InventoryObject.Type.Spirit && inventoryData.Spirit)
			{
				if (obj.GetInt("hasSoulId") == inventoryData.Spirit.Key)
				{
					return inventoryData;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// MiniJSON parses whole numbers as long, hence the long-then-int casts; types other than
	/// Dragon and Item load as empty slots.
	/// </summary>
	public void LoadLocalInventoryDatas()
	{
		string savedJson = PlayerPrefs.GetString(DDUser.SAVE_INVENTORY_DATA_KEY, string.Empty);
		if (0 < savedJson.Length)
		{
			List<object> list = Json.Deserialize(savedJson) as List<object>;
			foreach (Dictionary<string, object> dictionary in list)
			{
				int index = (int)((long)dictionary["Index"]);
				InventoryObject.Type type = InventoryObject.Type.None;
				if (dictionary.ContainsKey("Type"))
				{
					type = (InventoryObject.Type)((int)((long)dictionary["Type"]));
				}
				InventoryObject data = null;
				if (type == InventoryObject.Type.Dragon)
				{
					data = new Unit(Json.Deserialize((string)dictionary["Unit"]) as Dictionary<string, object>);
				}
				else if (type == InventoryObject.Type.Item)
				{
					data = new Item(Json.Deserialize((string)dictionary["Item"]) as Dictionary<string, object>);
				}
				if (this.m_inventoryDatas.ContainsKey(index))
				{
					this.m_inventoryDatas[index].Data = data;
				}
				else
				{
					InventoryData inventoryData = new InventoryData(index);
					inventoryData.Data = data;
					this.m_inventoryDatas.Add(index, inventoryData);
				}
			}
		}
	}

	/// <summary>
	/// Saves every slot, empty or not, as one JSON list under SAVE_INVENTORY_DATA_KEY.
	/// </summary>
	public void SaveInventoryDatas()
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			list.Add(element.Value.getSaveData());
		}
		string str = Json.Serialize(list);
		PlayerPrefs.SetString(DDUser.SAVE_INVENTORY_DATA_KEY, str);
	}

	/// <summary>
	/// Increments before returning and saves at once, so the first key after a fresh install is 1
	/// and a restart does not reuse a key.
	/// </summary>
	public int UseDragonKey()
	{
		this.m_dragonKey++;
		this.SaveDragonKey();
		return this.m_dragonKey;
	}

	public void LoadDragonKey()
	{
		this.m_dragonKey = PlayerPrefs.GetInt(DDUser.DRAGON_KEY, 0);
	}

	public void SaveDragonKey()
	{
		PlayerPrefs.SetInt(DDUser.DRAGON_KEY, this.m_dragonKey);
	}

	public int UseItemKey()
	{
		this.m_itemKey++;
		this.SaveItemKey();
		return this.m_itemKey;
	}

	public void LoadItemKey()
	{
		this.m_itemKey = PlayerPrefs.GetInt(DDUser.ITEM_KEY, 0);
	}

	public void SaveItemKey()
	{
		PlayerPrefs.SetInt(DDUser.ITEM_KEY, this.m_itemKey);
	}

	public int DragonSlotQuickNumber
	{
		get
		{
			return this.m_dragonSlotQuickNumber;
		}
	}

	public void UpdateDragonSlotQuickNumber(int v)
	{
		this.m_dragonSlotQuickNumber = v;
	}

	public Dictionary<int, Unit> AllDispositionDragons
	{
		get
		{
			return this.m_allDispositionDragons;
		}
	}

	public void UpdateAllDispositionDragons(List<JSONObject> list)
	{
		if (list != null)
		{
			for (int j = 0; j < list.Count; j++)
			{
				this.UpdateAllDispositionDragon(list[j]);
			}
		}
	}

	/// <summary>
	/// Looks up the dragon by key in the inventory; if it is not there, the placement is stored
	/// with a null dragon.
	/// </summary>
	public void UpdateAllDispositionDragon(JSONObject json)
	{
		int slotIndex = json.GetInt("slotIndex");
		int dragonId = json.GetInt("hasDragonId");
		int quickNumber = json.GetInt("quickNumber");
		Unit dragon = this.GetDragon(dragonId);
		this.UpdateAllDispositionDragon(slotIndex, quickNumber, dragon);
	}

	public void UpdateAllDispositionDragon(int slotIndex, int quickNumber, Unit unit)
	{
		int allDispositionDragonDictIndex = this.GetAllDispositionDragonDictIndex(slotIndex, quickNumber);
		if (this.m_allDispositionDragons.ContainsKey(allDispositionDragonDictIndex))
		{
			this.m_allDispositionDragons[allDispositionDragonDictIndex] = unit;
		}
		else
		{
			this.m_allDispositionDragons.Add(allDispositionDragonDictIndex, unit);
		}
	}

	public bool isAllDispositionDragon(Unit unit)
	{
		foreach (KeyValuePair<int, Unit> element in this.m_allDispositionDragons)
		{
			if (element.Value)
			{
				if (element.Value.Key == unit.Key)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Quick number 2 and slot 7 give 207; slot indexes stay below 100, so each pair gets its own
	/// key.
	/// </summary>
	public int GetAllDispositionDragonDictIndex(int slotIndex, int quickNumber)
	{
		return quickNumber * DDUser.ALL_DISPOSITION_DRAGON_QUICKNUMBER_RATE + slotIndex;
	}

	public Dictionary<int, Unit> DispositionDragons
	{
		get
		{
			return this.m_dispositionDragons;
		}
	}

	public event Action<int, Unit> OnChangeDispositionDragon;

	/// <summary>
	/// Per dragon, HP counts once and attack and defence four times each; flat buffs add first,
	/// team buffs multiply as percentages, then spirit bonuses are added to the buffed values.
	/// </summary>
	public float GetDispositionDragonsPower
	{
		get
		{
			float totalPower = 0f;
			foreach (KeyValuePair<int, Unit> element in this.DispositionDragons)
			{
				if (element.Value)
				{
					// For example HP 100 with an HP buff of 20 and a team HP buff of 10 gives (100
					// + 20) * 1.1 = 132 before spirits.
					float hpPower = element.Value.InherentHP;
					float attackPower = element.Value.InherentAttack * 4f;
					float defencePower = element.Value.InherentDefence * 4f;
					if (DDUser.Instance.BuffPool.Buffs.ContainsKey(BuffType.HP))
					{
						hpPower += DDUser.Instance.BuffPool.Buffs[BuffType.HP].value;
					}
					if (DDUser.Instance.BuffPool.TeamBuffs.ContainsKey(BuffType.TeamHP))
					{
						hpPower *= 1f + DDUser.Instance.BuffPool.TeamBuffs[BuffType.TeamHP].value / 100f;
					}
					if (DDUser.Instance.BuffPool.Buffs.ContainsKey(BuffType.Attack))
					{
						attackPower += DDUser.Instance.BuffPool.Buffs[BuffType.Attack].value * 4f;
					}
					if (DDUser.Instance.BuffPool.TeamBuffs.ContainsKey(BuffType.TeamAttack))
					{
						attackPower *= 1f + DDUser.Instance.BuffPool.TeamBuffs[BuffType.TeamAttack].value / 100f;
					}
					if (DDUser.Instance.BuffPool.Buffs.ContainsKey(BuffType.Defence))
					{
						defencePower += DDUser.Instance.BuffPool.Buffs[BuffType.Defence].value * 4f;
					}
					if (DDUser.Instance.BuffPool.TeamBuffs.ContainsKey(BuffType.TeamDefence))
					{
						defencePower *= 1f + DDUser.Instance.BuffPool.TeamBuffs[BuffType.TeamDefence].value / 100f;
					}
					hpPower += element.Value.SpiritHP(hpPower);
					attackPower += element.Value.SpiritAttack(attackPower, 4f);
					defencePower += element.Value.SpiritDefence(defencePower, 4f);

					totalPower += hpPower + attackPower + defencePower;
				}
			}
			// The total is floored once at the end and returned as a float.
			return (float)Mathf.FloorToInt(totalPower);
		}
	}

	/// <summary>
	/// Adds each placed dragon's HP, truncated to int one dragon at a time.
	/// </summary>
	public int GetDispositionDragonsHP
	{
		get
		{
			int totalHP = 0;
			foreach (KeyValuePair<int, Unit> element in this.DispositionDragons)
			{
				if (element.Value)
				{
					totalHP += (int)element.Value.HP;
				}
			}
			return totalHP;
		}
	}

	/// <summary>
	/// Sent through SynchronizationPost, so pending swaps and item counts are pushed first; the
	/// callback also refreshes alerts and, the first time ten dragons are placed, records a
	/// one-time flag and event.
	/// </summary>
	public void SetDispositionDragon(Unit dragon, int slotIndex, Action<bool> finishedCallback)
	{
		this.SynchronizationPost(Config.URL_SET_DRAGON_SLOT, new Dictionary<string, object>
		{
			{
				"hasDragonId",
				dragon.Key
			},
			{
				"slotIndex",
				slotIndex
			},
			{
				"quickNumber",
				DDUser.Instance.DragonSlotQuickNumber
			}
		}, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (finishedCallback != null)
			{
				finishedCallback(1 == data.GetInt("success"));
			}
			UI_Singleton<GameLayer>.Instance.ValidAlertElement = true;
			UI_Singleton<GameLayer>.Instance.CheckStageAlertElement();
			if (!PlayerPrefs.HasKey(DDUser.SAVE_FIRST_FULL_DISPOSITION_DRAGONS_KEY))
			{
				if (10 <= this.GetDispositionDragonCount())
				{
					PlayerPrefs.SetInt(DDUser.SAVE_FIRST_FULL_DISPOSITION_DRAGONS_KEY, 1);
					IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("FirstFullDispositionDragons");
				}
			}
		});
	}

	/// <summary>
	/// Picks inventory dragons not already placed, up to 10 minus the placed count; with 7 placed,
	/// at most 3 keys are sent.
	/// </summary>
	public void SetEmptyDispositionDragons(Action finishedCallback)
	{
		List<int> list = new List<int>();
		int emptySlotCount = 10 - DDUser.Instance.GetDispositionDragonCount();
		foreach (KeyValuePair<int, InventoryData> element in DDUser.Instance.InventoryDatas)
		{
			if (element.Value)
			{
				if (element.Value.Data)
				{
					if (element.Value.Data.type == InventoryObject.Type.Dragon && !DDUser.Instance.isDispositionDragon(element.Value.Unit))
					{
						list.Add(element.Value.Data.Key);
						emptySlotCount--;
					}
				}
			}
			if (0 >= emptySlotCount)
			{
				break;
			}
		}
		int[] array;
		array = new int[list.Count];
		for (int j = 0; j < list.Count; j++)
		{
			array[j] = list[j];
		}
		Singleton<DDWWW>.Instance.Post(Config.URL_SET_DRAGON_SLOTS, new Dictionary<string, object>
		{
			{
				"hasDragonIds",
				array
			}
		}, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (data.GetInt("success") == 1)
			{
				UI_Singleton<GameLayer>.Instance.ValidAlertElement = true;
				UI_Singleton<GameLayer>.Instance.CheckStageAlertElement();
			}
			if (finishedCallback != null)
			{
				finishedCallback();
			}
		}, true);
	}

	/// <summary>
	/// On a failed response it posts the same request again; the local placement save runs after
	/// every response.
	/// </summary>
	public void GetDispositionDragons(Action finishedCallback)
	{
		if (!Config.isServer)
		{
			return;
		}
		Singleton<DDWWW>.Instance.Post(Config.URL_GET_DRAGON_DISPOSITIONS, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (data.GetInt("success") == 1)
			{
				if (finishedCallback != null)
				{
					finishedCallback();
				}
			}
			else
			{
				this.GetDispositionDragons(finishedCallback);
			}
			this.SaveLocalDispositionDragonData();
		}, true);
	}

	/// <summary>
	/// Deletions apply only to the active quick number and clear both the active and the all-sets
	/// maps; placements with hasDragonId are applied as they come.
	/// </summary>
	public void UpdateDispositionDragons(List<JSONObject> list, Action<int> PreexistingDragonCallback)
	{
		if (list != null)
		{
			for (int j = 0; j < list.Count; j++)
			{
				if (list[j].Get("isDel") != null)
				{
					if (list[j].GetBoolean("isDel") && list[j].Get("quickNumber") != null)
					{
						if (DDUser.Instance.DragonSlotQuickNumber == list[j].GetInt("quickNumber"))
						{
							int slotIndex = list[j].GetInt("slotIndex");
							int quickNumber = list[j].GetInt("quickNumber");
							this.UpdateDispositionDragon(slotIndex, null);
							if (PreexistingDragonCallback != null)
							{
								PreexistingDragonCallback(slotIndex);
							}
							this.UpdateAllDispositionDragon(slotIndex, quickNumber, null);
						}
					}
				}
				else if (list[j].Get("hasDragonId") != null)
				{
					this.UpdateDispositionDragon(list[j]);
				}
			}
		}
		// Re-evaluates the no-living-dragon alert after every batch, even an empty or null one.
		this.CheckDispositionDragon();
	}

	public void UpdateDispositionDragon(JSONObject json)
	{
		int slotIndex = json.GetInt("slotIndex");
		int dragonId = json.GetInt("hasDragonId");
		int quickNumber = json.GetInt("quickNumber");
		Unit dragon = this.GetDragon(dragonId);
		this.UpdateDispositionDragon(slotIndex, dragon);
		this.UpdateAllDispositionDragon(slotIndex, quickNumber, dragon);
	}

	/// <summary>
	/// Keeps the slot key even when unit is null, and always raises OnChangeDispositionDragon.
	/// </summary>
	public void UpdateDispositionDragon(int index, Unit unit)
	{
		if (this.m_dispositionDragons.ContainsKey(index))
		{
			this.m_dispositionDragons[index] = unit;
		}
		else
		{
			this.m_dispositionDragons.Add(index, unit);
		}
		if (this.OnChangeDispositionDragon != null)
		{
			this.OnChangeDispositionDragon(index, unit);
		}
	}

	/// <summary>
	/// A dragon already placed elsewhere is first moved out of its old slot, with the callback and
	/// change event told about that slot, so one dragon never fills two slots.
	/// </summary>
	public void AddDispositionDragon(int index, Unit dragon, Action<int> PreexistingDragonCallback)
	{
		if (this.m_dispositionDragons.ContainsValue(dragon))
		{
			foreach (KeyValuePair<int, Unit> element in this.m_dispositionDragons)
			{
				if (element.Value != null && element.Value.Key == dragon.Key)
				{
					if (PreexistingDragonCallback != null)
					{
						PreexistingDragonCallback(element.Key);
					}
					this.m_dispositionDragons.Remove(element.Key);
					if (this.OnChangeDispositionDragon != null)
					{
						this.OnChangeDispositionDragon(element.Key, null);
					}
					// Leaving the loop right after Remove avoids continuing an enumeration of a
					// dictionary that has just been changed, which would throw.
					break;
				}
			}
		}
		if (this.m_dispositionDragons.ContainsKey(index))
		{
			this.m_dispositionDragons[index] = dragon;
			if (this.OnChangeDispositionDragon != null)
			{
				this.OnChangeDispositionDragon(index, dragon);
			}
		}
		else
		{
			this.m_dispositionDragons.Add(index, dragon);
			if (this.OnChangeDispositionDragon != null)
			{
				this.OnChangeDispositionDragon(index, dragon);
			}
		}
		this.SaveLocalDispositionDragonData();
	}

	/// <summary>
	/// Raises the change event and saves even when the slot was already empty.
	/// </summary>
	public void ReleaseDispositionDragon(int index)
	{
		if (this.m_dispositionDragons.ContainsKey(index))
		{
			this.m_dispositionDragons.Remove(index);
		}
		if (this.OnChangeDispositionDragon != null)
		{
			this.OnChangeDispositionDragon(index, null);
		}
		this.SaveLocalDispositionDragonData();
	}

	/// <summary>
	/// Sets slots 0 to 9 to null rather than removing them, so each raises a change event.
	/// </summary>
	public void ClearDragonDispoistion()
	{
		for (int i = 0; i < 10; i++)
		{
			this.UpdateDispositionDragon(i, null);
		}
	}

	/// <summary>
	/// Like the placement call, this goes through SynchronizationPost with the active quick number.
	/// </summary>
	public void ReleaseDispositionDragon(Unit unit, Action<bool> finishedCallback)
	{
		this.SynchronizationPost(Config.URL_RELEASE_DRAGON_SLOT, new Dictionary<string, object>
		{
			{
				"hasDragonId",
				unit.Key
			},
			{
				"quickNumber",
				DDUser.Instance.DragonSlotQuickNumber
			}
		}, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (finishedCallback != null)
			{
				finishedCallback(1 == data.GetInt("success"));
			}
		});
	}

	/// <summary>
	/// Counts only slots with a dragon; null entries left by clears do not count.
	/// </summary>
	public int GetDispositionDragonCount()
	{
		int dragonCount = 0;
		foreach (KeyValuePair<int, Unit> element in this.m_dispositionDragons)
		{
			if (element.Value != null)
			{
				dragonCount++;
			}
		}
		return dragonCount;
	}

	public bool isDeathDispositionDragon()
	{
		foreach (KeyValuePair<int, Unit> element in this.m_dispositionDragons)
		{
			if (element.Value != null && element.Value.lifeStatus == Unit.LifeStatus.dead)
			{
				return true;
			}
		}
		return false;
	}

	public bool isDispositionDragon(Unit unit)
	{
		if (unit)
		{
			foreach (KeyValuePair<int, Unit> element in this.m_dispositionDragons)
			{
				if (element.Value)
				{
					if (element.Value.Key == unit.Key)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first missing or null slot among 0 to 9, and 0 both when slot 0 is free and when
	/// all ten are full.
	/// </summary>
	public int GetEmptyDispositionDragonSlot()
	{
		for (int i = 0; i < 10; i++)
		{
			if (this.m_dispositionDragons.ContainsKey(i))
			{
				if (this.m_dispositionDragons[i] == null)
				{
					return i;
				}
			}
			else
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Placements loaded here respawn battle units directly and do not fill m_dispositionDragons;
	/// each dragon is stored as a nested JSON string, so it is parsed twice.
	/// </summary>
	public void LoadLocalDispositionDragonData()
	{
		string savedJson = PlayerPrefs.GetString(DDUser.SAVE_DISPOSITION_DRAGON_KEY, string.Empty);
		if (0 < savedJson.Length)
		{
			List<object> list = Json.Deserialize(savedJson) as List<object>;
			foreach (Dictionary<string, object> dictionary in list)
			{
				int index = (int)((long)dictionary["Index"]);
				int dragonKey = (int)((long)dictionary["DragonKey"]);
				string dragonJson = (string)dictionary["Dragon"];
				Dictionary<string, object> data = Json.Deserialize(dragonJson) as Dictionary<string, object>;
				Unit unit = new Unit(data);
				if (unit != null)
				{
					BattleStage.Instance.RespawnPlayerBattleUnit(index, unit);
				}
			}
		}
	}

	/// <summary>
	/// Only slots that hold a dragon are written.
	/// </summary>
	public void SaveLocalDispositionDragonData()
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		foreach (KeyValuePair<int, Unit> element in this.DispositionDragons)
		{
			if (element.Value)
			{
				list.Add(new Dictionary<string, object>
				{
					{
						"Index",
						element.Key
					},
					{
						"DragonKey",
						element.Value.Key
					},
					{
						"Dragon",
						Json.Serialize(element.Value.getSaveData())
					}
				});
			}
		}
		string str = Json.Serialize(list);
		PlayerPrefs.SetString(DDUser.SAVE_DISPOSITION_DRAGON_KEY, str);
	}

	public Dictionary<int, InventoryData> QuickSlots
	{
		get
		{
			return this.m_quickSlots;
		}
	}

	/// <summary>
	/// Ignores an index that is already present.
	/// </summary>
	public void InsertQuickSlotData(int index, InventoryData data)
	{
		if (!this.m_quickSlots.ContainsKey(index))
		{
			this.m_quickSlots.Add(index, data);
		}
	}

	/// <summary>
	/// On a failed response it posts the same request again.
	/// </summary>
	public void GetQuickSlots(Action finishedCallback)
	{
		if (!Config.isServer)
		{
			return;
		}
		Singleton<DDWWW>.Instance.Post(Config.URAL_GET_QUICKSLOT, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (data.GetInt("success") == 1)
			{
				if (finishedCallback != null)
				{
					finishedCallback();
				}
			}
			else
			{
				this.GetQuickSlots(finishedCallback);
			}
		}, true);
	}

	/// <summary>
	/// Quick slots refer to inventory items by key; an item not found in the inventory leaves the
	/// slot as it was.
	/// </summary>
	public void UpdateQuickSlots(List<JSONObject> list)
	{
		for (int j = 0; j < list.Count; j++)
		{
			if (list[j].Get("isDel") != null)
			{
				if (list[j].GetBoolean("isDel"))
				{
					int slotIndex = list[j].GetInt("slotIndex");
					this.UpdateQuickSlot(slotIndex, null);
				}
			}
			else if (list[j].Get("hasItemId") != null)
			{
				int slotIndex = list[j].GetInt("slotIndex");
				InventoryData typedObj = this.GetInventoryDataWithItemKey(list[j].GetInt("hasItemId"));
				if (typedObj)
				{
					this.UpdateQuickSlot(slotIndex, typedObj.Data);
				}
			}
		}
	}

	/// <summary>
	/// The previous object's inventory cell is refreshed so it loses its quick-slot state; a
	/// missing slot is created only for a non-null object.
	/// </summary>
	public void UpdateQuickSlot(int index, InventoryObject obj)
	{
		if (this.m_quickSlots.ContainsKey(index))
		{
			InventoryObject data = this.m_quickSlots[index].Data;
			this.m_quickSlots[index].SetInventoryObject(obj);
			UI_Singleton<InventoryUI>.Instance.RefreshCell(data);
			UI_Singleton<QuickSlotUI>.Instance.UpdateCurrentUsePotion();
		}
		else if (obj != null)
		{
			InventoryData inventoryData = new InventoryData(index);
			inventoryData.SetInventoryObject(obj);
			this.m_quickSlots.Add(index, inventoryData);
			UI_Singleton<QuickSlotUI>.Instance.UpdateCurrentUsePotion();
		}
	}

	public InventoryData GetQuickSlotData(int index)
	{
		if (this.QuickSlots.ContainsKey(index))
		{
			return this.QuickSlots[index];
		}
		return null;
	}

	/// <summary>
	/// Matches by object key alone, not by type.
	/// </summary>
	public InventoryData GetQuickSlotData(InventoryObject obj)
	{
		foreach (KeyValuePair<int, InventoryData> element in this.QuickSlots)
		{
			if (element.Value)
			{
				if (element.Value.Data)
				{
					if (element.Value.Data.Key == obj.Key)
					{
						return element.Value;
					}
				}
			}
		}
		return null;
	}

	public void ClearQuickSlot()
	{
		for (int i = 0; i < 8; i++)
		{
			this.UpdateQuickSlot(i, null);
		}
	}

	public int ItemSlotQuickNumber
	{
		get
		{
			return this.m_itemSlotQuickNumber;
		}
	}

	public void UpdateItemSlotQuickNumber(int v)
	{
		this.m_itemSlotQuickNumber = v;
	}

	public InventoryData GetInventoryDataWithItemKey(int itemKey)
	{
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Item)
			{
				if (element.Value.Item.Key == itemKey)
				{
					return element.Value;
				}
			}
		}
		return null;
	}

	public List<Message> Messages
	{
		get
		{
			return this.m_messages;
		}
	}

	/// <summary>
	/// Appends to the existing list; the badge turns on only outside the initial load and only when
	/// the batch is non-empty.
	/// </summary>
	public void SetMessages(List<JSONObject> list)
	{
		for (int j = 0; j < list.Count; j++)
		{
			this.m_messages.Add(new Message(list[j]));
		}
		if (!Singleton<DDWWW>.Instance.isLoading && 0 < list.Count)
		{
			UI_Singleton<GameLayer>.Instance.SetMenuBadge(ComposeMenuType.Message, true);
		}
	}

	public void RemoveMessage(Message message)
	{
		this.Messages.Remove(message);
	}

	/// <summary>
	/// Removes at most one message per id; the break keeps the loop from running on a list that has
	/// just shifted.
	/// </summary>
	public void RemoveMessages(List<int> list)
	{
		for (int j = 0; j < list.Count; j++)
		{
			for (int k = 0; k < this.Messages.Count; k++)
			{
				if (this.Messages[k].id == list[j])
				{
					this.Messages.Remove(this.Messages[k]);
					break;
				}
			}
		}
	}

	public void GetMessage(Action finishedCallback)
	{
		if (!Config.isServer)
		{
			return;
		}
		Singleton<DDWWW>.Instance.Post(Config.URL_MESSAGE_GET, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (finishedCallback != null)
			{
				finishedCallback();
			}
		}, true);
	}

	/// <summary>
	/// Closes an open message popup and clears the list before re-requesting; this callback adds
	/// nothing back itself.
	/// </summary>
	public void ReGetMessage()
	{
		if (!Config.isServer)
		{
			return;
		}
		if (UI_Singleton<GameLayer>.Instance.MessagePopup)
		{
			UI_Singleton<GameLayer>.Instance.MessagePopup.HideUI();
		}
		this.Messages.Clear();
		Singleton<DDWWW>.Instance.Post(Config.URL_MESSAGE_GET, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
		}, true);
	}

	public List<Quest> Quests
	{
		get
		{
			return this.m_quests;
		}
	}

	/// <summary>
	/// Replaces the whole quest list and pushes it to the quest UI.
	/// </summary>
	public void UpdateQuests(List<JSONObject> list)
	{
		this.Quests.Clear();
		for (int j = 0; j < list.Count; j++)
		{
			this.Quests.Add(new Quest(list[j]));
		}
		UI_Singleton<QuestUI>.Instance.SetQuest(this.Quests);
	}

	public BuffPool BuffPool
	{
		get
		{
			return this.m_buffPool;
		}
	}

	public void GetBuffs(Action finishedCallback)
	{
		if (!Config.isServer)
		{
			return;
		}
		Singleton<DDWWW>.Instance.Post(Config.URL_USER_BUFF, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (finishedCallback != null)
			{
				finishedCallback();
			}
		}, true);
	}

	public List<Lorneren.Event> Events
	{
		get
		{
			return this.m_events;
		}
	}

	public void UpdateEvents(List<JSONObject> list)
	{
		this.m_events.Clear();
		for (int j = 0; j < list.Count; j++)
		{
			this.m_events.Add(new Lorneren.Event(list[j]));
		}
	}

	/// <summary>
	/// A non-Ok HTTP status reports false without reading the body.
	/// </summary>
	public void GetEvents(Action<bool> finishedCallback)
	{
		if (!Config.isServer)
		{
			return;
		}
		Singleton<DDWWW>.Instance.Post(Config.URL_EVENT_GET, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (httpStatus == DDWWW.HttpStatus.Ok)
			{
				bool success = 1 == data.GetInt("success");
				if (finishedCallback != null)
				{
					finishedCallback(success);
				}
			}
			else if (finishedCallback != null)
			{
				finishedCallback(false);
			}
		}, true);
	}

	public Dictionary<int, Product> Products
	{
		get
		{
			return this.m_products;
		}
	}

	/// <summary>
	/// Adds or updates products by productId; products missing from a batch stay as they were.
	/// </summary>
	public void UpdateProducts(List<JSONObject> list)
	{
		for (int j = 0; j < list.Count; j++)
		{
			this.UpdateProduct(list[j]);
		}
	}

	public void UpdateProduct(JSONObject obj)
	{
		int productId = obj.GetInt("productId");
		if (this.Products.ContainsKey(productId))
		{
			this.Products[productId].Update(obj);
		}
		else
		{
			this.Products.Add(productId, new Product(obj));
		}
	}

	public void GetProducts(Action finishedCallback)
	{
		if (!Config.isServer)
		{
			return;
		}
		// The fetch time is recorded for every response, whether or not it succeeded.
		Singleton<DDWWW>.Instance.Post(Config.URL_PRODUCT_GET, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			this.GetProductTime = Timef.time;
			if (finishedCallback != null)
			{
				finishedCallback();
			}
		}, true);
	}

	public Product GetProduct(int id)
	{
		if (this.Products.ContainsKey(id))
		{
			return this.Products[id];
		}
		return null;
	}

	public int GetBuyProductCount(int id)
	{
		if (this.Products.ContainsKey(id))
		{
			return this.Products[id].buyCount;
		}
		return 0;
	}

	public Dictionary<int, SubProductInfo> SubProducts
	{
		get
		{
			return this.m_subProducts;
		}
	}

	public void UpdateSubProductInfos(List<JSONObject> list)
	{
		for (int j = 0; j < list.Count; j++)
		{
			this.UpdateSubProductInfo(list[j]);
		}
	}

	public void UpdateSubProductInfo(JSONObject obj)
	{
		int productId = obj.GetInt("productId");
		if (this.SubProducts.ContainsKey(productId))
		{
			this.SubProducts[productId].Update(obj);
		}
		else
		{
			this.SubProducts.Add(productId, new SubProductInfo(obj));
		}
	}

	public SubProductInfo GetSubProductInfo(int productID)
	{
		if (this.SubProducts.ContainsKey(productID))
		{
			return this.SubProducts[productID];
		}
		return null;
	}

	/// <summary>
	/// The alert shows when no placed dragon is alive, including when no dragon is placed at all.
	/// </summary>
	public void CheckDispositionDragon()
	{
		bool hasAliveDragon = false;
		foreach (KeyValuePair<int, Unit> element in this.DispositionDragons)
		{
			if (element.Value)
			{
				if (element.Value.lifeStatus == Unit.LifeStatus.alive)
				{
					hasAliveDragon = true;
					break;
				}
			}
		}
		if (!hasAliveDragon)
		{
			UI_Singleton<GameLayer>.Instance.ShowAlertDispositionDragon();
		}
		else if (hasAliveDragon)
		{
			UI_Singleton<GameLayer>.Instance.HideAlertDispositionDragon();
		}
	}

	/// <summary>
	/// finishedCallback is attached to both the end of the show animation and the popup's
	/// destruction; when no record comes back it is called directly.
	/// </summary>
	public void ShowPlayerInfoPopup(Action finishedCallback)
	{
		Singleton<DDWWW>.Instance.Post(Config.URL_GET_RECORD, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			bool popupShown = false;
			if (data.GetInt("success") == 1)
			{
				JSONObject jsonobject = data.GetJSONObject("result");
				if (jsonobject != null)
				{
					JSONObject jsonobject2 = jsonobject.GetJSONObject("record");
					if (jsonobject2 != null)
					{
						PlayerInfoPopupData popupData = new PlayerInfoPopupData(jsonobject2);
						PopupUI popupUI = PopupUI.ShowPopup(PopupType.PlayerInfoPopup, popupData, null, null);
						popupUI.EndShowAnimate = delegate()
						{
							if (finishedCallback != null)
							{
								finishedCallback();
							}
						};
						popupUI.onDestoryCallback = finishedCallback;
						popupShown = true;
					}
				}
			}
			if (!popupShown && finishedCallback != null)
			{
				finishedCallback();
			}
		}, true);
	}

	/// <summary>
	/// The stage-change handler removes itself, so it runs once per EnterPvp call.
	/// </summary>
	public void EnterPvp()
	{
		UI_Singleton<GameLayer>.Instance.ShowPvpUI();
		BattleStage.Instance.OnStageChangeComplete += this.Instance_OnStageChangeComplete;
	}

	public void ClosePvp()
	{
		UI_Singleton<GameLayer>.Instance.HidePvpUI();
		UI_Singleton<PvpUI>.Instance.AllHide();
		UI_Singleton<QuickSlotUI>.Instance.UnlockAllCell();
		BattleStage.Instance.OnStageChangeComplete += this.Instance_OnStageChangeCompleteClosePvp;
	}

	/// <summary>
	/// Runs once after PvP closes; when the current tutorial ID matches this constant, the tutorial
	/// is completed and set to the end ID.
	/// </summary>
	private void Instance_OnStageChangeCompleteClosePvp()
	{
		BattleStage.Instance.OnStageChangeComplete -= this.Instance_OnStageChangeCompleteClosePvp;
		if (TutorialManager.Instance.CurrentTutorialID == 0x2A)
		{
			TutorialManager.Instance.CompleteTutorial();
			TutorialManager.Instance.CurrentTutorialID = TutorialManager.END_TUTORIAL_ID;
			TutorialManager.Instance.ShowTutorialPopup();
		}
	}

	private void Instance_OnStageChangeComplete()
	{
		UI_Singleton<PvpUI>.Instance.ShowMenuPopup();
		UI_Singleton<StageUI>.Instance.Enabled = true;
		BattleStage.Instance.OnStageChangeComplete -= this.Instance_OnStageChangeComplete;
		if (TutorialManager.Instance.CurrentTutorialID == 0x24)
		{
			TutorialManager.Instance.CompleteTutorial();
			TutorialManager.Instance.ShowTutorialPopup();
			BattleStage.Instance.Tutorial_EndTutorial();
		}
	}

	public int AttendDuration { get; protected set; }

	public int AttendBonusGold { get; protected set; }

	public int AttendBonusEgg { get; protected set; }

	public int AttendBonusScroll { get; protected set; }

	public int AttendanceCount { get; protected set; }

	/// <summary>
	/// Clears all attendance values before the request, so a failed response leaves them at 0; the
	/// callback runs only for an Ok HTTP status.
	/// </summary>
	public void GetAttend(Action<bool> finishedCallback)
	{
		this.AttendDuration = 0;
		this.AttendBonusGold = 0;
		this.AttendanceCount = 0;
		this.AttendBonusEgg = 0;
		this.AttendBonusScroll = 0;
		Singleton<DDWWW>.Instance.Post(Config.URL_ATTEND, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (httpStatus == DDWWW.HttpStatus.Ok)
			{
				if (data.GetInt("success") == 1)
				{
					JSONObject jsonobject = data.GetJSONObject("result");
					if (jsonobject != null)
					{
						if (jsonobject.Get("duration") != null)
						{
							this.AttendDuration = jsonobject.GetInt("duration");
						}
						if (jsonobject.Get("bonusGold") != null)
						{
							this.AttendBonusGold = jsonobject.GetInt("bonusGold");
						}
						if (jsonobject.Get("bonusWhiteEgg") != null)
						{
							this.AttendBonusEgg = jsonobject.GetInt("bonusWhiteEgg");
						}
						if (jsonobject.Get("bonusEnchantScroll") != null)
						{
							this.AttendBonusScroll = jsonobject.GetInt("bonusEnchantScroll");
						}
						if (jsonobject.Get("attendanceCount") != null)
						{
							this.AttendanceCount = jsonobject.GetInt("attendanceCount");
						}
					}
				}
				if (finishedCallback != null)
				{
					finishedCallback(1 == data.GetInt("success"));
				}
			}
		}, true);
	}

	public Dictionary<int, Hire> Hires
	{
		get
		{
			return this.m_hireDict;
		}
	}

	public event Action OnChangeHire;

	/// <summary>
	/// Adds or updates hires by index and raises OnChangeHire once after the whole batch.
	/// </summary>
	public void UpdateHires(List<JSONObject> list)
	{
		for (int j = 0; j < list.Count; j++)
		{
			this.UpdateHire(list[j]);
		}
		if (this.OnChangeHire != null)
		{
			this.OnChangeHire();
		}
	}

	/// <summary>
	/// Entries without an index are skipped.
	/// </summary>
	public void UpdateHire(JSONObject data)
	{
		if (data.Get("index") != null)
		{
			int index = data.GetInt("index");
			if (this.m_hireDict.ContainsKey(index))
			{
				this.m_hireDict[index].Update(data);
			}
			else
			{
				this.m_hireDict.Add(index, new Hire(data));
			}
		}
	}

	public void GetHires(Action<bool> finishedCallback)
	{
		if (!Config.isServer)
		{
			return;
		}
		Singleton<DDWWW>.Instance.Post(Config.URL_HIRE_INFO, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (finishedCallback != null)
			{
				finishedCallback(1 == data.GetInt("success"));
			}
		}, true);
	}

	/// <summary>
	/// Adds 7 minus the days since the culture's first weekday, then truncates to midnight: with
	/// Sunday first, Wednesday 15:30:20 moves to Sunday 00:00:00, leaving about 3 days 8 hours 29
	/// minutes.
	/// </summary>
	public static TimeSpan GetRankingResetRemainDateTime()
	{
		DateTime now = Timef.time;
		CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
		DayOfWeek firstDayOfWeek = currentCulture.DateTimeFormat.FirstDayOfWeek;
		DayOfWeek dayOfWeek = currentCulture.Calendar.GetDayOfWeek(now);
		int dayOffsetFromWeekEnd = (int)dayOfWeek - (int)firstDayOfWeek - 7 + 1;
		DateTime resetTime = now.AddDays(-dayOffsetFromWeekEnd + 1);
		resetTime = resetTime.AddHours(-resetTime.Hour);
		resetTime = resetTime.AddMinutes(-resetTime.Minute);
		resetTime = resetTime.AddSeconds(-resetTime.Second);
		return resetTime - now;
	}

	/// <summary>
	/// Builds the start of the current week, seven days before the time from
	/// GetRankingResetRemainDateTime, and tests whether now falls within the four hours after it.
	/// </summary>
	public static bool IsCalculatingRanking()
	{
		DateTime now = Timef.time;
		CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
		DayOfWeek firstDayOfWeek = currentCulture.DateTimeFormat.FirstDayOfWeek;
		DayOfWeek dayOfWeek = currentCulture.Calendar.GetDayOfWeek(now);
		int dayOffsetFromWeekEnd = (int)dayOfWeek - (int)firstDayOfWeek - 7 + 1;
		DateTime time = now.AddDays(-dayOffsetFromWeekEnd + 1 - 7);
		time = time.AddHours(-time.Hour);
		time = time.AddMinutes(-time.Minute);
		time = time.AddSeconds(-time.Second);
		return time <= Timef.time && time.AddHours(4.0) > Timef.time;
	}

	/// <summary>
	/// The static flag blocks a second popup while one is showing; quitting closes the app, and
	/// reconnecting returns to the title scene; the back button cannot close it.
	/// </summary>
	public static void ShowReconnectPopup()
	{
		if (!DDUser.isShowReconnectPopup)
		{
			DDUser.isShowReconnectPopup = true;
			BattleStage.Instance.isPause = true;
			PopupUI.HideAllPopup();
			CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("ServerDisconnected"), LangPack.Get("Quit"), LangPack.Get("Reconnect"), CommonConfirmPopup.Type.YesNo);
			PopupUI popupUI = PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData, delegate()
			{
				DDUser.isShowReconnectPopup = false;
				Application.Quit();
			}, delegate()
			{
				DDUser.isShowReconnectPopup = false;
				DDUser.GoTitle();
			});
			popupUI.isAndroidBackButtonClose = false;
			CommonIndicatorManager.instance.HideCompulsion();
		}
	}

	/// <summary>
	/// The ranking popup opens whether or not the ranking fetch succeeded.
	/// </summary>
	public void ShowRankingPopup()
	{
		RankingManager.Instance.GetServerRankingColosseum(delegate(bool success)
		{
			PopupUI.ShowPopup(PopupType.RankingPopup, null, null, null);
		});
	}

	public void ShowRankingHistoryPopup()
	{
		Singleton<DDWWW>.Instance.Post(Config.URL_RANKING_HISTORY, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (data.GetInt("success") == 1)
			{
				JSONObject jsonobject = data.GetJSONObject("result");
				if (jsonobject != null)
				{
					RankingHistoryPopupData popupData = new RankingHistoryPopupData(jsonobject);
					PopupUI.ShowPopup(PopupType.RankingHistoryPopup, popupData, null, null);
				}
			}
		}, true);
	}

	public Dictionary<int, DragonCollect> DragonCollects
	{
		get
		{
			return this.m_dragonCollects;
		}
	}

	public void GetCollect(Action finishedCallback)
	{
		if (!Config.isServer)
		{
			return;
		}
		Singleton<DDWWW>.Instance.Post(Config.URL_GET_COLLECT, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (finishedCallback != null)
			{
				finishedCallback();
			}
		}, true);
	}

	/// <summary>
	/// Adds or updates collection entries by dragonId, then recomputes the badge.
	/// </summary>
	public void UpdateDragonCollects(List<JSONObject> list)
	{
		for (int j = 0; j < list.Count; j++)
		{
			int dragonId = list[j].GetInt("dragonId");
			if (this.DragonCollects.ContainsKey(dragonId))
			{
				this.DragonCollects[dragonId].Update(list[j]);
			}
			else
			{
				this.DragonCollects.Add(dragonId, new DragonCollect(list[j]));
			}
		}
		this.UpdateDragonCollectBadge();
	}

	/// <summary>
	/// The badge turns on if any entry has a reward ready and off otherwise.
	/// </summary>
	public void UpdateDragonCollectBadge()
	{
		bool hasReward = false;
		foreach (KeyValuePair<int, DragonCollect> element in this.DragonCollects)
		{
			if (element.Value.ValidReward())
			{
				hasReward = true;
				break;
			}
		}
		UI_Singleton<GameLayer>.Instance.SetMenuBadge(ComposeMenuType.Collect, hasReward);
	}

	public static PopupUI ShopPopup
	{
		get
		{
			return DDUser.m_shopPopup;
		}
	}

	/// <summary>
	/// Refetches products when the last fetch hour differs from now; only the hour field is
	/// compared, so 10:05 and 10:55 count as the same hour.
	/// </summary>
	public static PopupUI ShowShopPopup(PopupData popupData = null, Action okAction = null, Action destoryAction = null)
	{
		if (DDUser.Instance.GetProductTime.Hour != Timef.time.Hour)
		{
			// On this path the popup opens later in the callback, so the method returns null and
			// callers must use ShopPopup to reach it.
			DDUser.Instance.GetProducts(delegate()
			{
				DDUser.m_shopPopup = PopupUI.ShowPopup(PopupType.ShopPopup, popupData, okAction, null);
				// Clearing m_shopPopup on destruction keeps SelectShopMenu from reaching a closed
				// popup.
				DDUser.m_shopPopup.onDestoryCallback = delegate()
				{
					DDUser.m_shopPopup = null;
					if (destoryAction != null)
					{
						destoryAction();
					}
				};
			});
		}
		else
		{
			DDUser.m_shopPopup = PopupUI.ShowPopup(PopupType.ShopPopup, popupData, okAction, null);
			DDUser.m_shopPopup.onDestoryCallback = delegate()
			{
				DDUser.m_shopPopup = null;
				if (destoryAction != null)
				{
					destoryAction();
				}
			};
			return DDUser.m_shopPopup;
		}
		return null;
	}

	/// <summary>
	/// Does nothing unless a shop popup is open and is a ShopPopup.
	/// </summary>
	public static void SelectShopMenu(ShopPopup.ShopTabMenu tab)
	{
		if (DDUser.m_shopPopup)
		{
			ShopPopup shopPopup = DDUser.m_shopPopup as ShopPopup;
			if (shopPopup)
			{
				shopPopup.SetTabMenu(tab);
			}
		}
	}

	/// <summary>
	/// The getter only reads the saved flag; only the setter changes the frame rate (60, or
	/// Config.SLEEP_MODE_FRAME in sleep mode).
	/// </summary>
	public static bool IsSleepMode
	{
		get
		{
			return 1 == PlayerPrefs.GetInt(DDUser.SLEEP_MODE_KEY, 0);
		}
		set
		{
			Application.targetFrameRate = ((!value) ? 60 : Config.SLEEP_MODE_FRAME);
			PlayerPrefs.SetInt(DDUser.SLEEP_MODE_KEY, (!value) ? 0 : 1);
		}
	}

	/// <summary>
	/// Null unless a gold egg entry was chosen by initGoldEggAdvertisement and its state has
	/// arrived from the server.
	/// </summary>
	public Advertisement GoldEggAdvertisement
	{
		get
		{
			if (this.GoldEggAdvertisementData && this.Advertisements.ContainsKey(this.GoldEggAdvertisementData.id))
			{
				return this.Advertisements[this.GoldEggAdvertisementData.id];
			}
			return null;
		}
	}

	public AdvertisementData GoldEggAdvertisementData
	{
		get
		{
			return this.m_goldEggAdvertisementData;
		}
	}

	/// <summary>
	/// Takes the first enabled GoldEgg entry in table order; when none exists the previous choice
	/// is kept.
	/// </summary>
	public void initGoldEggAdvertisement()
	{
		for (int j = 0; j < AdvertisementTable.Datas.Count; j++)
		{
			AdvertisementData advertisementData = AdvertisementTable.Datas[j];
			if (advertisementData)
			{
				if (advertisementData.type == AdvertisementData.Type.GoldEgg)
				{
					if (advertisementData.Enabled)
					{
						this.m_goldEggAdvertisementData = advertisementData;
						return;
					}
				}
			}
		}
	}

	public Dictionary<int, Advertisement> Advertisements
	{
		get
		{
			return this.m_advertisements;
		}
	}

	public Advertisement GetAdvertisement(int id)
	{
		if (this.Advertisements.ContainsKey(id))
		{
			return this.Advertisements[id];
		}
		return null;
	}

	public void UpdateAdvertisements(List<JSONObject> list)
	{
		if (list != null)
		{
			for (int j = 0; j < list.Count; j++)
			{
				this.UpdateAdvertisement(list[j]);
			}
		}
	}

	public void UpdateAdvertisement(JSONObject json)
	{
		int id = json.GetInt("id");
		if (this.Advertisements.ContainsKey(id))
		{
			this.Advertisements[id].Update(json);
		}
		else
		{
			this.Advertisements.Add(id, new Advertisement(json));
		}
	}

	/// <summary>
	/// GoldEggAdvertisement must be non-null here, otherwise this throws NullReferenceException.
	/// </summary>
	public void EnterGoldEgg()
	{
		this.GoldEggAdvertisement.lastViewDate = Timef.time;
	}

	public void SynchronizationItem(Action<bool> finishedCallback, bool showIndicator = true)
	{
		Singleton<DDWWW>.Instance.Post(Config.URL_SYNC_ITEM, null, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (finishedCallback != null)
			{
				finishedCallback(1 == data.GetInt("success"));
			}
		}, showIndicator);
	}

	/// <summary>
	/// Builds {"items": [{"hasItemId", "count"}]} from items whose storage type is Synchronization.
	/// </summary>
	public Dictionary<string, object> GetSynchronizationItemDict()
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Item)
			{
				if (element.Value.Item.ItemData.storageType == ItemData.StorageType.Synchronization)
				{
					list.Add(new Dictionary<string, object>
					{
						{
							"hasItemId",
							element.Value.Data.Key
						},
						{
							"count",
							element.Value.Data.count
						}
					});
				}
			}
		}
		return new Dictionary<string, object>
		{
			{
				"items",
				list
			}
		};
	}

	/// <summary>
	/// Sends each object flagged by SortInventoryDatas with a type code (1 item, 0 dragon, 2
	/// spirit), its key and its slot; with nothing flagged, the callback gets true and no request
	/// is made.
	/// </summary>
	public void SynchronizationSwap(Action<bool> finishedCallback, bool showIndicator = true)
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		foreach (KeyValuePair<int, InventoryData> element in this.InventoryDatas)
		{
			if (element.Value.Data && element.Value.Data.isSwap)
			{
				int value = 0;
				if (element.Value.Item)
				{
					value = 1;
				}
				else if (element.Value.Unit)
				{
					value = 0;
				}
				else if (element.Value.Spirit)
				{
					value = 2;
				}
				list.Add(new Dictionary<string, object>
				{
					{
						"type",
						value
					},
					{
						"key",
						element.Value.Data.Key
					},
					{
						"slotIndex",
						element.Value.Index
					}
				});
			}
		}
		if (0 < list.Count)
		{
			Singleton<DDWWW>.Instance.Post(Config.URL_SYNC_SWAPSLOT, new Dictionary<string, object>
			{
				{
					"swapInfo",
					list
				}
			}, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
			{
				// Flags are cleared only after a successful response, so a failed sync is sent
				// again next time.
				if (data.GetInt("success") == 1)
				{
					foreach (KeyValuePair<int, InventoryData> element2 in this.InventoryDatas)
					{
						if (element2.Value.Data && element2.Value.Data.isSwap)
						{
							element2.Value.Data.isSwap = false;
						}
					}
				}
				if (finishedCallback != null)
				{
					finishedCallback(1 == data.GetInt("success"));
				}
			}, showIndicator);
		}
		else if (finishedCallback != null)
		{
			finishedCallback(true);
		}
	}

	/// <summary>
	/// Chains swap sync, item sync, then the real post; if either sync fails the chain stops and
	/// callback is never invoked.
	/// </summary>
	public void SynchronizationPost(string url, Dictionary<string, object> paramData, DDWWW.CallbackJSON callback, bool showIndicator = true)
	{
		DDUser.Instance.SynchronizationSwap(delegate(bool success)
		{
			if (success)
			{
				DDUser.Instance.SynchronizationItem(delegate(bool itemSuccess)
				{
					if (itemSuccess)
					{
						Singleton<DDWWW>.Instance.Post(url, paramData, callback, showIndicator);
					}
				}, showIndicator);
			}
		}, showIndicator);
	}

	/// <summary>
	/// The caller's callback receives battleinfo before the reward manager is reset for gold and
	/// infinity stages.
	/// </summary>
	public static void StageStart(int stageID, Action<JSONObject> callback)
	{
		Singleton<DDWWW>.Instance.Post(Config.URL_STAGE_START, new Dictionary<string, object>
		{
			{
				"stageId",
				stageID
			}
		}, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (data.GetInt("success") == 1)
			{
				JSONObject jsonobject = data.GetJSONObject("result");
				if (jsonobject != null)
				{
					if (jsonobject.Get("battleinfo") != null)
					{
						if (callback != null)
						{
							callback(jsonobject.GetJSONObject("battleinfo"));
						}
						if (BattleStage.Instance.stageData.stageType == StageType.Gold || BattleStage.Instance.stageData.stageType == StageType.Infinity)
						{
							StageRewardManager.Instance.Clear();
							StageRewardManager.Instance.SetCurrentBattleInfo(jsonobject.GetJSONObject("battleinfo"));
						}
					}
				}
				UI_Singleton<InventoryUI>.Instance.Refresh();
				UI_Singleton<GameLayer>.Instance.CheckStartStageTime();
			}
		}, true);
	}

	/// <summary>
	/// Blocks inventory swaps until the response callback runs; the post skips the busy indicator.
	/// </summary>
	public static void StageEnd(int[] killedMonstersIndex, Action<JSONObject> callback)
	{
		DDUser.InventoryValidSwap = false;
		DDUser instance = DDUser.Instance;
		string fUrl_STAGE_END = Config.URL_STAGE_END;
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("killedMonstersIndex", killedMonstersIndex);
		dictionary.Add("totalHp", BattleStage.Instance.enemyMaxHP);
		dictionary.Add("remainHp", BattleStage.Instance.enemyCurrentHP);
		instance.SynchronizationPost(fUrl_STAGE_END, dictionary, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
		{
			if (data != null && data.GetInt("success") == 1)
			{
				JSONObject jsonobject = data.GetJSONObject("result");
				if (jsonobject != null)
				{
					if (jsonobject.Get("battleinfo") != null && callback != null)
					{
						callback(jsonobject.GetJSONObject("battleinfo"));
					}
					if (BattleStage.Instance.stageData.stageType == StageType.Gold || BattleStage.Instance.stageData.stageType == StageType.Infinity)
					{
						StageRewardManager.Instance.SetCurrentBattleInfo(jsonobject.GetJSONObject("battleinfo"));
					}
					if (jsonobject.Get("inventorys") != null)
					{
						List<JSONObject> jsonlist = jsonobject.GetJSONList("inventorys");
						// Tracks item IDs already shown, so each important item plays its gain
						// effect once per stage end.
						Dictionary<int, int> dictionary2 = new Dictionary<int, int>();
						for (int i = 0; i < jsonlist.Count; i++)
						{
							if (jsonlist[i].Get("type") != null)
							{
								InventoryObject.Type type = InventoryObject.ParseType(jsonlist[i].GetString("type"));
								if (type == InventoryObject.Type.Item)
								{
									int itemId = jsonlist[i].GetInt("itemId");
									if (!dictionary2.ContainsKey(itemId))
									{
										ItemData data2 = ItemTable.GetData(itemId);
										if (data2.Important)
										{
											dictionary2.Add(itemId, itemId);
											UI_Singleton<GainEffectManager>.Instance.Show(data2);
										}
									}
								}
							}
						}
					}
					UI_Singleton<GameLayer>.Instance.CheckTimeScale();
					UI_Singleton<GameLayer>.Instance.CheckStartStageTime();
				}
				// These two tutorial IDs restart the battle tutorial after a stage ends.
				if (TutorialManager.Instance.CurrentTutorialID == 0xD || TutorialManager.Instance.CurrentTutorialID == 0x15)
				{
					BattleStage.Instance.Tutorial_StartTutorial();
					TutorialManager.Instance.ShowTutorialPopup();
				}
			}
			DDUser.InventoryValidSwap = true;
		}, false);
	}

	public event Action ChangeLevel;

	public static string SAVE_LOCAL_STAGE_ID = "SaveLocalStageID";

	private static bool m_inventoryValidSwap = true;

	public static string SAVE_PLATFORMID_KEY = "SavePlatformIDKey";

	public static string SAVE_PLATFORMTYPE_KEY = "SavePlatformTypeKey";

	public static string SAVE_INVENTORY_SLOT_ENCAHNT_KEY = "SaveInventorySlotEnchantKey";

	public static int INVNETORY_ENCHANT_SLOT_PRICE_INTERVAL = 5;

	public static int DEFAULT_INVENTORY_ENCHANT_PRICE = 30;

	public static string SAVE_INVENTORY_DATA_KEY = "SaveInventoryDataKey";

	public static string DRAGON_KEY = "DragonKey";

	public static string ITEM_KEY = "ItemKey";

	/// <summary>
	/// Multiplier that separates quick numbers in the all-sets placement keys; slot indexes must
	/// stay below it.
	/// </summary>
	public static int ALL_DISPOSITION_DRAGON_QUICKNUMBER_RATE = 100;

	public static int MAX_DISPOSITION_DRAGON_SLOT = 10;

	public static string SAVE_FIRST_FULL_DISPOSITION_DRAGONS_KEY = "SaveFirstFullDispositionDragonsKey";

	public static string SAVE_DISPOSITION_DRAGON_KEY = "SaveDispositionDragonKey";

	public static string SLEEP_MODE_KEY = "SleepModeKey";
}
