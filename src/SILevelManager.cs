/*
 * Runs one level of a grid puzzle in which the player walks between cells and pushes wood blocks
 * onto goal cells. Start takes the level model from SIGameManager, lays out a grid of 64-unit
 * cells centred on the canvas, builds the visuals, and restores the saved best score and the
 * tutorial and ad counters from PlayerPrefs. The direction buttons call MovePlayer, which checks
 * the step, starts a push and records four undo entries per move. Update and MoveBlock then slide
 * the objects toward their targets and check for completion once a pushed block lands. UndoMove
 * reverses the last recorded move and allows two free undos before a rewarded video is required.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.U2D;

public class SILevelManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake so other scripts can reach the running level; it refers to the most recently
	/// awakened instance.
	/// </summary>
	public static SILevelManager Instance;
	public List<GameObject> mWoodBlocks;
	public List<GameObject> mGoalBlocks;
	public GameObject mPlayerBlock;
	GameObject mCanvas;

	SILevelModel mLevelModel;
	public int mWidth;
	public int mHeight;

	/// <summary>
	/// Walkability per cell, indexed [x, y]; ResetGrid fills it with true and IsFreeBlock treats
	/// false cells as blocked.
	/// </summary>
	public bool[,] mLevelGrid;

	public int mCurrentX;
	public int mCurrentY;

	public float mStartingX;
	public float mStartingY;

	bool mLevelCompleted;
	int mNoOfMoves;
	int mBestMoves;

	public SpriteAtlas mSpriteAtlas;
	public ParticleSystem mParticle;
	Vector3 mPlayerTargetPosition;
	Vector3 mBlockTargetPosition;
	GameObject mMovingBlock;
	string mMovingBlockName;
	SIBlock mMovingBlockModel;

	/// <summary>
	/// Undo history. Each move pushes four entries in this order: 1 or 0 for whether a wood block
	/// was pushed, the player's sprite name before the move, then the x and y step; UndoMove must
	/// pop them in reverse.
	/// </summary>
	Stack mPlayersMoves;

	/// <summary>
	/// Number of undos since the last reward; at 2 the undo button opens the popup instead, and
	/// ResetUndoCount sets it to -1.
	/// </summary>
	int undoCount;

	float time;

	void Awake()
    {
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		mCanvas = GameObject.Find("Canvas");
		mParticle.Stop();

		mSpriteAtlas = Resources.Load("blocks") as SpriteAtlas;

		mLevelModel = SIGameManager.Instance.GetLevelModel();

		mCurrentX = mLevelModel.mPlayerBlock.mXPos;
		mCurrentY = mLevelModel.mPlayerBlock.mYPos;

		mWidth = mLevelModel.mWidth;
		mHeight = mLevelModel.mHeight;

		// Centres the grid on the canvas origin: a width of 5 gives -160, so column 0's centre is
		// at -128 and column 2's is at 0. The extra -32 on Y shifts the whole grid down by half a
		// cell.
		mStartingX = -(mWidth*64.0f)/2.0f;
		mStartingY = -(mHeight*64.0f)/2.0f - 32;

		// Width and height must be set before this allocation and before GenerateLevel, which
		// scales the grid by them.
		mLevelGrid = new bool[mWidth,mHeight];

		GenerateLevel();

		mNoOfMoves = 0;

		// The best move count is stored under the level number as its key; -1 means none has been
		// saved yet.
		mBestMoves = PlayerPrefs.GetInt(mLevelModel.mLevel.ToString(), -1);
		if(mBestMoves != -1)
		{
			mCanvas.transform.Find("best_move").GetComponent<Text>().text = "Best : " + mBestMoves;
		}
    
		mCanvas.transform.Find("level").GetComponent<Text>().text = "Level : " + mLevelModel.mLevel;

		mPlayerTargetPosition = mPlayerBlock.transform.localPosition;

        // The tutorial overlay shows until TutorialCompleted stores 1 under "tutorial".
        mCanvas.transform.Find("tutorial").gameObject.SetActive(PlayerPrefs.GetInt("tutorial",0) == 0);

		// Alternates between 0 and 1 on every level load, so the interstitial plays on every
		// second load: 0 shows nothing and stores 1, while 1 shows the ad and stores 0.
		int ads_count = PlayerPrefs.GetInt("ads_count",0);
		if (ads_count == 1)
		{
			StartCoroutine(WaitNPlayVideoAds());
		}
		ads_count = (ads_count+1)%2;
		PlayerPrefs.SetInt("ads_count", ads_count);

		mPlayersMoves = new Stack();

		// Hidden until the first move; UpdateMoveCount shows it whenever the move count is above
		// zero.
		mCanvas.transform.Find("controller").Find("undo").gameObject.SetActive(false);

		StartCoroutine(CheckRewardedVideoAvailability());
	}

	IEnumerator CheckRewardedVideoAvailability()
    {
		// Polls once a second for as long as the level runs, so the undo button becomes usable as
		// soon as a rewarded video loads after the free undos are spent.
		while (true)
		{
			yield return new WaitForSeconds(1);
			if(undoCount < 2)
            {
				mCanvas.transform.Find("controller").Find("undo").GetComponent<Button>().interactable = true;
			} else
            {
				mCanvas.transform.Find("controller").Find("undo").GetComponent<Button>().interactable = Ads.instance.CheckRewardedVideoAvailability();
			}
		}
    }

	IEnumerator WaitNPlayVideoAds()
    {
		yield return new WaitForSeconds(1);
		Ads.instance.ShowInterstitial_GP();
	}

	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
        {
			HomeBtnPressed();
        }
		MoveBlock();
		// Moves 5 units per frame toward the target cell, so a 64-unit step takes 13 frames; the
		// speed depends on the frame rate.
		mPlayerBlock.transform.localPosition = Vector3.MoveTowards(mPlayerBlock.transform.localPosition, mPlayerTargetPosition, 5);
	}

	void MoveBlock()
    {
		if (mMovingBlock == null)
			return;

        mMovingBlock.transform.localPosition = Vector3.MoveTowards(mMovingBlock.transform.localPosition, mBlockTargetPosition, 5);
		// MoveTowards returns the target itself once it is within range, so this equality holds on
		// the arrival frame.
		if(mMovingBlock.transform.localPosition == mBlockTargetPosition)
        {
			// MovePlayer has already moved the model coordinates to the destination, so this tests
			// the cell the block has just reached. Sprite "6" marks a block on a goal and "2" a
			// block off one.
			if(IsOnGoalBlock(mMovingBlockModel.mXPos, mMovingBlockModel.mYPos))
            {
				SISoundmanager.instance.PlayPutEggInNestSound();
				mMovingBlock.GetComponent<Image>().sprite = mSpriteAtlas.GetSprite("6");
			} else
            {
				mMovingBlock.GetComponent<Image>().sprite = mSpriteAtlas.GetSprite("2");
			}
			// Clearing the reference ends the slide; completion is checked only after a block
			// lands, so the win screen never appears mid-slide.
			mMovingBlock = null;
			mMovingBlockName = string.Empty;
			CheckLevelCompletion();
		}
    }

	void GenerateLevel()
    {
		ResetGrid();

		// The level prefab's SIGenerateLevel builds the block visuals from the model passed by
		// reference.
		GameObject _level = Instantiate(Resources.Load("Prefab/Level")) as GameObject;
		_level.transform.SetParent(mCanvas.transform);
		_level.transform.localPosition = Vector3.zero;
		SIGenerateLevel _levelObject = _level.GetComponent<SIGenerateLevel>();
		_levelObject.GenerateLevel(ref mLevelModel);
		_level.transform.localScale = Vector3.one;

		ScaleLevelGrid(_level);
        // As the first sibling, the grid draws behind the rest of the canvas UI.
        _level.transform.SetAsFirstSibling();
    }

	void ResetGrid()
    {
        for (int i = 0; i < mWidth; i++)
        {
            for (int j = 0; j < mHeight; j++)
            {
				mLevelGrid[i, j] = true;
            }
        }
    }

	public void RestartBtnPressed()
    {
		SISoundmanager.instance.PlayClickSound();
		SISceneLoader.instance.LoadScene("Game");
	}

	public void NextBtnPressed()
	{
		// Advances the level index that SIGameManager keeps, then reloads the same scene to start
		// that level.
		SIGameManager.Instance.mLevelStarted++;
		SISoundmanager.instance.PlayClickSound();
		SISceneLoader.instance.LoadScene("Game");
	}

	public void HomeBtnPressed()
    {
		SISoundmanager.instance.PlayClickSound();
		SISceneLoader.instance.LoadScene("Main");
		SISoundmanager.instance.PlayMainSceneBGMusic();
	}

	public void LeftBtnPressed()
    {
		MovePlayer(-1,0);
    }

	public void RightBtnPressed()
	{
		MovePlayer(1,0);
	}

	public void UpBtnPressed()
	{
		MovePlayer(0, 1);
	}

	public void DownBtnPressed()
	{
		MovePlayer(0, -1);
	}

	/// <summary>
	/// True only for an in-bounds cell whose grid flag is set; wood blocks are not considered here.
	/// </summary>
	bool IsFreeBlock(int x, int y)
    {
		if (x < 0 || x >= mWidth || y < 0 || y >= mHeight)
			return false;

		if (!mLevelGrid[x, y])
			return false;

		return true;
	}

	void MovePlayer(int x, int y)
    {
		if (mLevelCompleted)
			return;

		// Example: standing at (3,2) and pressing Left gives (2,2); if a wood block sits there, it
		// can only move if (1,2) is free and holds no other block.
		int _nextX = mCurrentX + x;
		int _nextY = mCurrentY + y;

		if (!IsFreeBlock(_nextX, _nextY))
			return;

		if (WoodBlockPresentAt(_nextX,_nextY))
        {
			if (!IsFreeBlock(_nextX + x, _nextY + y) || WoodBlockPresentAt(_nextX + x, _nextY + y))
				return;

			// A block still sliding from the previous push is snapped to its target and finished
			// first, so its sprite and the completion check run before mMovingBlock is replaced.
			// If that finish wins the level, the new move is dropped.
			if (mMovingBlock != null)
			{
				mMovingBlock.transform.localPosition = mBlockTargetPosition;
				MoveBlock();
				if (mLevelCompleted)
					return;
			}

			// The 1 tells UndoMove to pull the block back; it is recorded before the block is
			// looked up.
			mPlayersMoves.Push(1);

			// Block objects are found by their name "x,y", so the name and the model coordinates
			// are both rewritten to the destination at once, before the slide ends.
			mMovingBlockName = _nextX + "," + _nextY;
			mMovingBlock = GetBlockGameObject(mWoodBlocks, mMovingBlockName);
			mMovingBlockModel = GetWoodBlock(_nextX, _nextY);
			if (mMovingBlock != null && mMovingBlockModel != null)
			{
				// As the last sibling, the moving block draws above the other blocks.
				mMovingBlock.transform.SetAsLastSibling();
				mBlockTargetPosition = GetPositionForCoordinate(_nextX + x, _nextY + y);
				mMovingBlock.name = (_nextX + x) + "," + (_nextY + y);
				mMovingBlockModel.mXPos = _nextX + x;
				mMovingBlockModel.mYPos = _nextY + y;
				SISoundmanager.instance.PlayMoveBlock();
			}
		} else
        {
			mPlayersMoves.Push(0);
		}
		// The sprite from before the move is recorded so that undo can restore the image the
		// Animator replaces.
		string sprite_name = mPlayerBlock.GetComponent<Image>().sprite.name;
		mPlayersMoves.Push(sprite_name);

		mPlayerBlock.GetComponent<Animator>().enabled = true;
		mPlayerBlock.GetComponent<Animator>().SetInteger("x", x);
		mPlayerBlock.GetComponent<Animator>().SetInteger("y", y);

		mCurrentX = _nextX;
		mCurrentY = _nextY;
		mPlayerTargetPosition = GetPositionForCoordinate(_nextX, _nextY);

		UpdateMoveCount(1);

		SISoundmanager.instance.PlayFootStep();

		// x and y go on top so that UndoMove pops them first.
		mPlayersMoves.Push(x);
		mPlayersMoves.Push(y);

	}

	public void PlayAdsBtnPressed()
    {
		mCanvas.transform.Find("undoMove_popuo").gameObject.SetActive(false);
		if(Ads.instance.CheckRewardedVideoAvailability())
			Ads.instance.Show_Rewarded_Video();
	}

	public void NoPlayAdsBtnPressed()
    {
		mCanvas.transform.Find("undoMove_popuo").gameObject.SetActive(false);
	}

	public void ResetUndoCount()
    {
		// -1 rather than 0 because UndoMove increments it before undoing: the rewarded undo brings
		// it to 0 and leaves two more free undos.
		undoCount = -1;
		UndoMove();
	}

	public void UndoMove()
    {
		if (mPlayersMoves.Count == 0)
			return;

		// At the limit, the popup offers a rewarded video instead of undoing.
		if(undoCount == 2)
        {
			mCanvas.transform.Find("undoMove_popuo").gameObject.SetActive(true);
			return;
		}

		undoCount++;

		// Pops in the reverse of MovePlayer's push order: y, x, sprite name, push flag.
		int y = (int)mPlayersMoves.Pop();
		int x = (int)mPlayersMoves.Pop();
		string sprite_name = (string) mPlayersMoves.Pop();
		int isWoodBlockMoved = (int)mPlayersMoves.Pop();

		// After a push, the block lies one step beyond the player, at the current position plus
		// the step; it is moved back onto the player's cell, where it stood before.
		int _nextX = mCurrentX + x;
		int _nextY = mCurrentY + y;

		if (WoodBlockPresentAt(_nextX, _nextY) && isWoodBlockMoved == 1)
		{
			string _blockID = _nextX + "," + _nextY;
			GameObject _block = GetBlockGameObject(mWoodBlocks, _blockID);
			SIBlock _blockObj = GetWoodBlock(_nextX, _nextY);
			if (_block != null && _blockObj != null)
			{
				// If that block is still sliding, dropping the reference stops MoveBlock from
				// dragging it on to its old target.
				if (_block == mMovingBlock)
					mMovingBlock = null;
				_block.transform.SetAsLastSibling();
				_block.transform.localPosition = GetPositionForCoordinate(mCurrentX, mCurrentY);
				_block.name = mCurrentX + "," + mCurrentY;
				_blockObj.mXPos = mCurrentX;
				_blockObj.mYPos = mCurrentY;
				if (IsOnGoalBlock(mCurrentX, mCurrentY))
				{
					_block.GetComponent<Image>().sprite = mSpriteAtlas.GetSprite("6");
				}
				else
				{
					_block.GetComponent<Image>().sprite = mSpriteAtlas.GetSprite("2");
				}
			}
		}

		// Steps back by the recorded offset. Undo snaps instantly rather than animating, and the
		// Animator is turned off so the restored sprite stays.
		mCurrentX = mCurrentX - x;
		mCurrentY = mCurrentY - y;

		mPlayerTargetPosition = GetPositionForCoordinate(mCurrentX, mCurrentY);
		mPlayerBlock.transform.localPosition = mPlayerTargetPosition;

		mPlayerBlock.GetComponent<Animator>().enabled = false;

		mPlayerBlock.GetComponent<Image>().sprite = Resources.Load<Sprite>("player/" + sprite_name);

		// Also refreshes the undo button's visibility and interactable state.
		UpdateMoveCount(-1);
	}

	/// <summary>
	/// A linear scan over the model's wood blocks, so it sees new coordinates as soon as MovePlayer
	/// rewrites them.
	/// </summary>
	bool WoodBlockPresentAt(int x, int y)
    {
		foreach (var itr in mLevelModel.mWoodBlocks)
		{
			if (itr.mXPos == x && itr.mYPos == y)
				return true;
		}
		return false;
	}

	// This function doesn't check for invalid block undex. Hense make sure that x,y is valid wood block.
	SIBlock GetWoodBlock(int x, int y)
    {
		foreach (var itr in mLevelModel.mWoodBlocks)
		{
			if (itr.mXPos == x && itr.mYPos == y)
				return itr;
		}
		// Returns null when no block is at (x, y); both callers check for null before use.
		return null;
	}

	/// <summary>
	/// Matches by object name, which MovePlayer and UndoMove keep as "x,y".
	/// </summary>
	GameObject GetBlockGameObject(List<GameObject> list, string name)
    {
		foreach (var itr in list)
		{
			if (itr.name == name)
				return itr;
		}

		return null;
	}

	public bool IsOnGoalBlock(int x, int y)
    {
		foreach(var itr in mLevelModel.mGoalBlocks)
        {
			if (itr.mXPos == x && itr.mYPos == y)
				return true;
		}
		return false;
	}

	void CheckLevelCompletion()
    {
        // Every wood block must sit on a goal; there may be more goals than blocks, and spare
        // goals are ignored.
        foreach (var itr in mLevelModel.mWoodBlocks)
        {
			if (!IsOnGoalBlock(itr.mXPos, itr.mYPos))
				return;
        }

		SISoundmanager.instance.PlayLevelCompletedSound();

		mLevelCompleted = true;
		// Save Best Score if applicable.
		if (mBestMoves == -1 || mNoOfMoves < mBestMoves)
        {
			// Fewer moves count as better; -1 means there is no earlier record.
			PlayerPrefs.SetInt(mLevelModel.mLevel.ToString(), mNoOfMoves);
			mBestMoves = mNoOfMoves;
			mCanvas.transform.Find("best_move").GetComponent<Text>().text = "Best : " + mNoOfMoves;
		}

		ShowLevelCompleteWindow();
	}

	void ShowLevelCompleteWindow()
    {
		mCanvas.transform.Find("Level_comp").gameObject.SetActive(true);
		mCanvas.transform.Find("controller").gameObject.SetActive(false);
		// Every tenth level shows home instead of next, since the main menu groups ten levels per
		// world.
		mCanvas.transform.Find("Level_comp").Find("home").gameObject.SetActive(mLevelModel.mLevel % 10 == 0);
		mCanvas.transform.Find("Level_comp").Find("next").gameObject.SetActive(mLevelModel.mLevel % 10 != 0);
		// Read back from PlayerPrefs, so it shows the saved record whether or not this run beat
		// it.
		mBestMoves = PlayerPrefs.GetInt(mLevelModel.mLevel.ToString(), -1);
		mCanvas.transform.Find("Level_comp").Find("best_move").GetComponent<Text>().text = "Best : " + mBestMoves;
		mCanvas.transform.Find("Level_comp").Find("move").GetComponent<Text>().text = "Step : " + mNoOfMoves;
		mParticle.Play();
	}

	void UpdateMoveCount(int moves)
    {
		mNoOfMoves = mNoOfMoves + moves;
		mCanvas.transform.Find("move").GetComponent<Text>().text = "Step : " + mNoOfMoves;
		// Undo is only offered after at least one move.
		mCanvas.transform.Find("controller").Find("undo").gameObject.SetActive(mNoOfMoves > 0);
		if (undoCount < 2)
		{
			mCanvas.transform.Find("controller").Find("undo").GetComponent<Button>().interactable = true;
		}
		else
		{
			mCanvas.transform.Find("controller").Find("undo").GetComponent<Button>().interactable = Ads.instance.CheckRewardedVideoAvailability();
		}
	}

	public Vector3 GetPositionForCoordinate(int x, int y)
    {
		// Cell centre: x = 2 in a width-5 grid gives -160 + 128 + 32 = 0.
		return new Vector3(mStartingX + x * 64 + 32, mStartingY + y * 64 + 32);
	}

	public void ScaleLevelGrid(GameObject level)
    {
		// Fits the grid's larger dimension to a 1080 square. A 10 by 8 grid is 640 by 512, giving
		// factors 0.593 and 0.474, so the scale is 1/0.593 = 1.6875 and the width fills 1080.
		// Smaller grids scale up and larger ones scale down.
		float safeCanvasWidth = 1080;
		float safeCanvasHeight = 1080;

		float worldWidth = mWidth * 64;
		float worldHeight = mHeight * 64;

		float widthScaleFactor = worldWidth / safeCanvasWidth;
		float heightScaleFactor = worldHeight / safeCanvasHeight;
		float maxFactor = widthScaleFactor > heightScaleFactor ? widthScaleFactor : heightScaleFactor;

		level.transform.localScale = new Vector3(1.0f/maxFactor,1.0f/maxFactor,1.0f);
	}

	public void TutorialCompleted()
    {
		mCanvas.transform.Find("tutorial").gameObject.SetActive(false);
        PlayerPrefs.SetInt("tutorial", 1);
    }

}
