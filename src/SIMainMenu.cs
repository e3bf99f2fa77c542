/*
 * Drives the main menu's two screens: the world list and the ten-level list of the chosen world.
 * World 1 is always open. Worlds 2 to 5 start locked, and pressing a locked one plays a rewarded
 * video. A world counts as unlocked once InitializeLevelButton stores 1 under "w" plus its number.
 * Levels unlock from the best-move records that SILevelManager saves per level number, and on
 * return from a level, Start reopens that level's world and plays an interstitial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SIMainMenu : MonoBehaviour {
	
	int mCurrentWorld = 0;
	int mMaxStage = 3;

	void Awake()
	{
		// Creates the GameManager from its prefab on first entry, before Start reads
		// SIGameManager.Instance, and gives it a fixed name.
		if (SIGameManager.Instance == null)
        {
			GameObject gameManager = Instantiate(Resources.Load<GameObject>("Prefab/GameManager"));
			gameManager.name = "GameManager";
        }
    }

	void Start () {
		StartCoroutine(CheckRewardedVideoAvailability());
		InitializeWorldButton();
		if(SIGameManager.Instance.mLevelStarted != 0)
        {
			// Levels 1 to 10 belong to world 1: level 23 gives (23-1)/10 = 2, so world 3 opens.
			int worldIndex = (SIGameManager.Instance.mLevelStarted - 1) / 10;
			WorldButtonPressed(worldIndex + 1);
			Ads.instance.ShowInterstitial_GP();
		}
	}
	
	
	void Update ()
    {
		if (Input.GetKeyDown(KeyCode.Escape))
        {
			GameObject _canvas = GameObject.Find("Canvas");
			// Escape on the world list asks whether to quit; on the level list it goes back.
			if (_canvas.transform.Find("world_menu").gameObject.activeSelf)
            {
				_canvas.transform.Find("exit_game").gameObject.SetActive(true);
			} else
            {
				BackPressed();
			}				
		}
	}

	void InitializeWorldButton()
    {
		// 0 -> locked
		// 1 -> Un-locked

		UpdateWorldUnlockStatus(2);
		UpdateWorldUnlockStatus(3);
		UpdateWorldUnlockStatus(4);
		UpdateWorldUnlockStatus(5);

	}

	void UpdateWorldUnlockStatus(int i, bool adsAvailable = false)
    {
		// World 1 has no lock and is skipped.
		if (i < 2)
			return;

		string _w = "w" + i.ToString();
		int _currentStatus = PlayerPrefs.GetInt(_w, 0);

		GameObject _canvas = GameObject.Find("Canvas");
		Transform _container = _canvas.transform.Find("world_menu").Find("Container");

		// Unlocked worlds use the open artwork and show their label.
		if (_currentStatus == 1)
        {
			_container.Find(_w).GetComponent<Button>().interactable = true;
			_container.Find(_w).GetComponent<Image>().sprite = Resources.Load<Sprite>("art_work/world");
			_container.Find(_w).Find("Text").gameObject.SetActive(true);
		}
		else
        {
			// Check Ad availablity for this button.!!!
			_container.Find(_w).GetComponent<Button>().interactable = adsAvailable;
			_container.Find(_w).GetComponent<Image>().sprite = Resources.Load<Sprite>("art_work/world_lock");
			_container.Find(_w).Find("Text").gameObject.SetActive(false);
		}
	}

	public void WorldButtonPressed(int world)
    {
		SISoundmanager.instance.PlayClickSound();
		string _w = "w" + world.ToString();
		int _w_val = PlayerPrefs.GetInt(_w, 0);
		mCurrentWorld = world;
		// For a locked world, a rewarded video is shown and the level list is not opened here.
		if(world > 1 && _w_val == 0)
        {
			Ads _ads = GameObject.Find("Ads").GetComponent<Ads>();
			_ads.Show_Rewarded_Video();
		} else
        {
			InitializeLevelButton();
		}

	}

	public void InitializeLevelButton()
    {
		string _w = "w" + mCurrentWorld.ToString();
		// Opening a world's level list marks it unlocked for good, world 1 included.
		PlayerPrefs.SetInt(_w, 1);

		UpdateWorldUnlockStatus(mCurrentWorld, true);

		GameObject _canvas = GameObject.Find("Canvas");
		Transform _level_menu = _canvas.transform.Find("Level_menu");
		_level_menu.Find("world_text").GetComponent<Text>().text = "World " + mCurrentWorld.ToString();

		for (int i = 1; i <= 10; i++)
        {
			// World 2 maps buttons 1 to 10 onto levels 11 to 20.
			int level = (mCurrentWorld - 1)*10 + i;
			AssignButtonListener(_level_menu, i, level);
		}

		_level_menu.gameObject.SetActive(true);
		_canvas.transform.Find("world_menu").gameObject.SetActive(false);
		_canvas.transform.Find("title").gameObject.SetActive(false);
	}

	void AssignButtonListener(Transform levelMenu, int index, int level)
    {
		// Listeners are cleared first because this runs on every visit and they would otherwise
		// stack.
		levelMenu.Find("Level" + index.ToString()).GetComponent<Button>().onClick.RemoveAllListeners();

		// A level is open if the previous level has a saved best above zero or it is the first of
		// its world; -1 means no record.
		int _currentValue = PlayerPrefs.GetInt((level - 1).ToString(), -1);
		int _levelValue = PlayerPrefs.GetInt((level).ToString(), -1);

		if (_currentValue > 0 || level%10 == 1)
        {
			// level is a parameter of this method, so each call's lambda keeps its own value.
			levelMenu.Find("Level" + index.ToString()).GetComponent<Button>().onClick.AddListener(() => { SIGameManager.Instance.LevelBtnPressed(level); } );
			// Completed levels get a tick; locked levels reuse the same child with a lock image.
			if (_levelValue > 0)
			{
				levelMenu.Find("Level" + index.ToString()).Find("tick").gameObject.SetActive(true);
				levelMenu.Find("Level" + index.ToString()).Find("tick").GetComponent<Image>().sprite = Resources.Load<Sprite>("art_work/tick");
			}
            else
            {
				levelMenu.Find("Level" + index.ToString()).Find("tick").gameObject.SetActive(false);
			}
		} else
        {
			levelMenu.Find("Level" + index.ToString()).Find("tick").gameObject.SetActive(true);
			levelMenu.Find("Level" + index.ToString()).Find("tick").GetComponent<Image>().sprite = Resources.Load<Sprite>("art_work/lock");
		}
		levelMenu.Find("Level" + index.ToString()).Find("Text").GetComponent<Text>().text = level.ToString();
	}

	public void ExitPressed()
	{
		Application.Quit();
	}

	public void NoPressed()
    {
		GameObject _canvas = GameObject.Find("Canvas");
		_canvas.transform.Find("exit_game").gameObject.SetActive(false);
	}

	public void BackPressed()
    {
		SISoundmanager.instance.PlayClickSound();
		GameObject _canvas = GameObject.Find("Canvas");
		_canvas.transform.Find("world_menu").gameObject.SetActive(true);
		_canvas.transform.Find("Level_menu").gameObject.SetActive(false);
		_canvas.transform.Find("title").gameObject.SetActive(true);
	}

	IEnumerator CheckRewardedVideoAvailability()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);
			// Locked world buttons become pressable only while a rewarded video is ready.
			bool adsAvailable = Ads.instance.CheckRewardedVideoAvailability();
			UpdateWorldUnlockStatus(2, adsAvailable);
			UpdateWorldUnlockStatus(3, adsAvailable);
			UpdateWorldUnlockStatus(4, adsAvailable);
			UpdateWorldUnlockStatus(5, adsAvailable);

			// The loop stops once a video is available, so the buttons stay enabled afterward
			// without further polling.
			if(Ads.instance.CheckRewardedVideoAvailability())
            {
				break;
			}
		}
	}
}
