/*
 * Keeps the chosen level number alive across scene loads: LevelBtnPressed stores it, plays sounds
 * and loads the Game scene, and GetLevelModel builds a new SILevelModel from that number.
 */
using UnityEngine;

public class SIGameManager : MonoBehaviour {

    public static SIGameManager Instance = null;

    [HideInInspector]
    public int mLevelStarted;

    // Use this for initialization
    void Awake () {
		if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
	}

	void Start () {
		
	}
    
    public void LevelBtnPressed(int level)
    {
        SISoundmanager.instance.PlayClickSound();
        mLevelStarted = level;
        SISceneLoader.instance.LoadScene("Game");
        SISoundmanager.instance.PlayGameSceneBGMusic();        
    }

    public SILevelModel GetLevelModel()
    {
        return new SILevelModel(mLevelStarted);
    }

}
