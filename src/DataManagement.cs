/*
 * Keeps one persistent object that holds player progress, settings and music for the whole game.
 * Settings go to localData.dat and progress goes to gameInfo.dat, both written with
 * BinaryFormatter and read back through a binder that limits the allowed types. On startup, Awake
 * allocates the per-level arrays, picks up the audio sources, loads both files and then starts
 * Play Games sign-in. The game saves when focus is lost. LevelCompleted updates statistics,
 * reports achievements, saves and fades back to scene 0. Listeners learn about reloaded or reset
 * progress through OnDataChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Prime31.TransitionKit;

using UnityEngine.UI;

using System;
using UnityEngine.Purchasing;

/// <summary>
/// Settings snapshot written to localData.dat. BinaryFormatter stores fields by name, so renaming
/// one changes what older files hold.
/// </summary>
[Serializable]
class localData
{
	public bool saveInLocal;
	public bool musicMute;
	public bool soundMute;
	public bool disableReplay;
	public bool removeAds;
    public bool playerReview;
    public bool socialLogout;
}

/// <summary>
/// Progress snapshot written to gameInfo.dat, built fresh on each SaveData call.
/// </summary>
[Serializable]
class gameData
{
    public bool musicMute;
    public bool soundMute;
    public bool disableReplay;

    public int highScore;
	public int coinsCollected;
	public int playerModel;
	public int levelPaging;
	public int levelCompleted;
    public float levelProgress;
	public bool firstTimePlay;
    public Language userLanguage;

    public int[] totalAttempts;
    public int[] totalJumps;
    public int[] totalCoins;
    public int[] totalCompleted;
    public float[] everyLevelProgress;

    /// <summary>
    /// Sizes the arrays to totalLevel. BinaryFormatter does not run this constructor when
    /// deserializing, so loaded arrays are whatever the file held.
    /// </summary>
    public gameData()
    {
        userLanguage = Language.English;

        totalAttempts = new int[DataManagement.totalLevel];
        totalJumps = new int[DataManagement.totalLevel];
        totalCoins = new int[DataManagement.totalLevel];
        totalCompleted = new int[DataManagement.totalLevel];
        everyLevelProgress = new float[DataManagement.totalLevel];

        musicMute = false;
        soundMute = false;
        disableReplay = false;

        levelProgress = 0;
    }
}

// Only lets the save files resolve to the types the game itself writes.
class SaveDataBinder : SerializationBinder
{
    /// <summary>
    /// Game types match on full type name, whatever the assembly. From mscorlib, only primitives
    /// and arrays of primitives pass.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(localData).FullName) return typeof(localData);
        if (typeName == typeof(gameData).FullName) return typeof(gameData);
        if (typeName == typeof(Language).FullName) return typeof(Language);

        if (assemblyName != null && assemblyName.StartsWith("mscorlib")) {
            Type systemType = Type.GetType(typeName);
            if (systemType != null) {
                // For example, System.Single[] checks its element type Single, which is primitive,
                // so it is allowed. System.String is not primitive and fails.
                Type elementType = systemType.IsArray ? systemType.GetElementType() : systemType;
                if (elementType.IsPrimitive) {
                    return systemType;
                }
            }
        }

        // LoadLocal and LoadData catch this exception and keep their current values.
        throw new SerializationException("Unexpected type in save data: " + typeName);
    }
}

/// <summary>
/// The static dataManagement field holds the single instance. Later copies are destroyed in Awake.
/// </summary>
public class DataManagement : MonoBehaviour {

	public delegate void DataAction();
	/// <summary>
	/// Raised after ResetProgress, and after an external change reloads progress.
	/// </summary>
	public static event DataAction OnDataChanged;

	public static DataManagement dataManagement;
	/// <summary>
	/// Every per-level array is indexed by level number minus one, so level 1 is index 0.
	/// </summary>
	public static int totalLevel = 64;

    public int highScore;
    public int coinsCollected;
    public int playerModel;
    public int levelPaging;
    public int levelCompleted;

    public bool musicMute;
    public bool soundMute;

    public int[] totalAttempts;
    public int[] totalJumps;
    public int[] totalCoins;
    public int[] totalCompleted;
    public float[] everyLevelProgress;
    
    public bool firstTimePlay;

    public bool saveInLocal;
	public bool disableReplay;
	public bool removeAds;
	public bool IAPAvailable;
    public bool playerReview;
    public bool socialLogout;

    /// <summary>
    /// Per-run values. currentLevel is 1-based, as LevelCompleted subtracts one from it.
    /// </summary>
    public int currentAttempt;
    public int currentJump;
    public int currentCoin;
    public float currentProgress;
    public int currentLevel;

	public bool gameComplete;
    public bool newLevelUnlock;
    public bool newCompletedLevel;
    public bool scrollToLevelPage;

    public bool gameRevived;
	public int gamePlayCount;
	/// <summary>
	/// When true, LevelCompleted sets levelCompleted directly from currentLevel instead of counting
	/// completed levels.
	/// </summary>
	public bool trialPlay;
	public bool currentLevelUnlock;

    [HideInInspector]
    public bool gamePaused;
    public AudioClip[] gameClip;
	public AudioClip levelClip;
	/// <summary>
	/// Static index of the next level-scene clip. LoadAudio advances it each time it swaps in a
	/// game clip.
	/// </summary>
	static int gameClipIndex;

	/// <summary>
	/// Taken by position from GetComponents: index 0 is music, 1 is the completion sound, and 2 is
	/// optional.
	/// </summary>
	AudioSource auComplete;
	AudioSource auMusic;
	AudioSource auMusicComplete;

	/// <summary>
	/// SendAnalytics sends an event only for levels whose flag is set, then clears it.
	/// </summary>
	bool[] sendLevelAnalytics;
	public LanguageManager languageManager;

	void Awake() {

		// The first instance survives scene loads. Any later instance reaching the else branch
		// destroys its own object.
		if (dataManagement == null) {
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 60;
			DontDestroyOnLoad (gameObject);

			dataManagement = this;
			// Music and sound mute are applied to each scene as it loads.
			SceneManager.sceneLoaded += (scene, mode) => LoadAudio ();

			// Level info
			totalAttempts = new int[totalLevel];
			totalJumps = new int[totalLevel];
			totalCoins = new int[totalLevel];
			totalCompleted = new int[totalLevel];
			everyLevelProgress = new float[totalLevel];
			sendLevelAnalytics = new bool[totalLevel];

			// Audio
			AudioSource[] aAudio = GetComponents<AudioSource>();
			// Needs at least two AudioSource components on this object, or indexing throws.
			auMusic = aAudio [0];
			auComplete = aAudio [1];
			if (aAudio.Length >= 3) {
				auMusicComplete = aAudio [2];
			}

            languageManager = LanguageManager.Load();

			// Range with ints excludes the maximum, so the start index is 0 to Length-1.
			gameClipIndex = UnityEngine.Random.Range (0, gameClip.Length);
			for(int i=0; i<gameClip.Length; i++) {
				gameClip[i].LoadAudioData();
			}
			levelClip.LoadAudioData();

			// Default for when localData.dat is missing or unreadable. LoadLocal overwrites it on
			// a good read.
			disableReplay = true;

			// Must follow the array allocation and LanguageManager.Load, because LoadData writes
			// into both.
			LoadData();
			
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
			GooglePlayGames.PlayGamesPlatform.Activate ();

			// Google sign in
			if (socialLogout == false) {
				SocialAuthentication ();
			}
		} else if (dataManagement != this) {
				Destroy (gameObject);
		}
	}

	void Start() {
		
	}

	/// <summary>
	/// Losing focus writes both files, so settings and progress persist if the app is closed from
	/// the background.
	/// </summary>
	void OnApplicationFocus( bool hasFocus ) {
		if (!hasFocus) {
			SaveLocal();
			SaveData();
		}
	}

	/// <summary>
	/// Runs on every scene load. Scene 0 gets levelClip; other scenes get a clip from gameClip.
	/// </summary>
	public void LoadAudio() {
		auMusic.mute = musicMute;
		if (auMusicComplete != null) {
			auMusicComplete.mute = musicMute;
		}
		if (auMusic.isPlaying == false) {
			// A later branch that swaps clips stops this and schedules its own start.
			auMusic.PlayDelayed (1.0f);
		}

		if (SceneManager.GetActiveScene ().buildIndex > 0) {
			// Swaps only when no clip is set or levelClip is playing. A game clip already playing
			// carries on across level scenes.
			if (auMusic.clip == null || (auMusic.clip.name != gameClip [gameClipIndex].name && auMusic.clip.name == levelClip.name)) {
				auMusic.Stop ();
				auMusic.clip = gameClip [gameClipIndex];
				auMusic.time = 0;
				auMusic.PlayDelayed (0.3f);
				// With 3 clips, index 2 wraps to 0.
				gameClipIndex = (gameClipIndex + 1) % gameClip.Length;
			}
		} else {
			if (auMusic.clip == null || auMusic.clip.name != levelClip.name) {
				auMusic.Stop ();
				auMusic.clip = levelClip;
				auMusic.time = 0;

				// After a completion, the jingle starts at 0.3 s and menu music follows at 4.6 s.
				if (gameComplete && auMusicComplete != null) {
					auMusicComplete.PlayDelayed (0.3f);
					auMusic.PlayDelayed (4.6f);
				} else if (firstTimePlay) {
					auMusic.PlayDelayed (0.4f);
				} else {
					auMusic.Play ();
				}
			}
		}

		auComplete.mute = soundMute;
		// Found by name in the current scene each call; it is skipped when absent.
		GameObject btSnd = GameObject.Find ("ButtonSound");
		if (btSnd) {
			btSnd.GetComponent<AudioSource> ().mute = soundMute;
		}
	}

	/// <summary>
	/// Persists at once, not only on focus loss.
	/// </summary>
	public void MuteMusic(bool isMute) {
		musicMute = isMute;
		auMusic.mute = musicMute;
		SaveLocal();
	}

    /// <summary>
    /// Pause and UnPause keep the playback position, whereas Stop would not.
    /// </summary>
    public void MusicPause(bool pause)
    {
        if(pause)
        {
            auMusic.Pause();
        } else
        {
            auMusic.UnPause();
        }
    }

	/// <summary>
	/// Also mutes the scene's ButtonSound source, if present, then persists.
	/// </summary>
	public void MuteSound(bool isMute) {
		soundMute = isMute;
		auComplete.mute = soundMute;

		GameObject btSnd = GameObject.Find ("ButtonSound");
		if (btSnd) {
			btSnd.GetComponent<AudioSource> ().mute = soundMute;
		}

		SaveLocal();
	}

	public void SendAnalytics () {
		// Covers indices 0 to levelCompleted. Index 0 sends the event named Level1.
		for(int i=0; i<levelCompleted+1; i++) {
			if (sendLevelAnalytics[i]) {
				String sEventName =  "Level" + (i+1);
				Dictionary<string, object> dParameters = new Dictionary<string, object>();
				dParameters.Add("Attempts", totalAttempts[i]);
				dParameters.Add("Jumps", totalJumps[i]);
				dParameters.Add("Coins", totalCoins[i]);
				dParameters.Add("Completes", totalCompleted[i]);
				Analytics.CustomEvent(sEventName, dParameters);

				sendLevelAnalytics[i] = false;
			}
		}
	}

	/// <summary>
	/// Clears progress only. Settings in localData.dat stay as they are.
	/// </summary>
	public void ResetProgress() {
		highScore = 0;
		coinsCollected = 0;
		playerModel = 0;
		levelPaging = 0;
		levelCompleted = 0;
		firstTimePlay = false;

		for(int i=0; i<totalLevel; i++) {
			totalAttempts[i] = 0;
			totalJumps[i] = 0;
			totalCoins[i] = 0;
			totalCompleted[i] = 0;
			everyLevelProgress[i] = 0;
		}

		SaveData ();
		if (OnDataChanged != null) {
			OnDataChanged();
		}
	}

	/// <summary>
	/// File.Create replaces any existing file. A new setting must be copied here and in LoadLocal.
	/// </summary>
	public void SaveLocal() {
		BinaryFormatter bf = new BinaryFormatter();
		localData data = new localData();
		data.saveInLocal = saveInLocal;
		data.musicMute = musicMute;
		data.soundMute = soundMute;
		data.disableReplay = disableReplay;
		data.removeAds = removeAds;
        data.playerReview = playerReview;
        data.socialLogout = socialLogout;

		FileStream file = File.Create (Application.persistentDataPath + "/localData.dat");
		bf.Serialize(file, data);
		file.Close();
	}
	/// <summary>
	/// With no file, only disableReplay is set; other settings keep their current values.
	/// </summary>
	public void LoadLocal() {
		if(File.Exists(Application.persistentDataPath + "/localData.dat"))
		{
			BinaryFormatter bf = new BinaryFormatter();
			// Restricts deserialization to the types SaveDataBinder allows.
			bf.Binder = new SaveDataBinder();
			FileStream file = File.Open (Application.persistentDataPath + "/localData.dat", FileMode.Open);
			localData data;
			try {
				data = (localData)bf.Deserialize(file);
			} catch (SerializationException) {
				// An unreadable file keeps the defaults; the next save replaces it.
				return;
			} finally {
				// Runs on both the success path and the early return.
				file.Close();
			}

			saveInLocal = data.saveInLocal;
			musicMute = data.musicMute;
			soundMute = data.soundMute;
			disableReplay = data.disableReplay;
			removeAds = data.removeAds;
            playerReview = data.playerReview;
            socialLogout = data.socialLogout;
		} else {
			disableReplay = true;
		}
	}

	/// <summary>
	/// The new gameData already has arrays of totalLevel length to copy into.
	/// </summary>
	public void SaveData() {
		BinaryFormatter bf = new BinaryFormatter();
		gameData data = new gameData();

		data.highScore = highScore;
		data.coinsCollected = coinsCollected;
		data.playerModel = playerModel;
		data.levelPaging = levelPaging;
		data.levelCompleted = levelCompleted;
        data.firstTimePlay = firstTimePlay;
        // The chosen language is saved with progress, not with settings.
        data.userLanguage = languageManager.CurrentLanguage;

        for (int i=0; i<totalLevel; i++) {
            data.totalAttempts[i] = totalAttempts[i];
            data.totalJumps[i] = totalJumps[i];
            data.totalCoins[i] = totalCoins[i];
            data.totalCompleted [i] = totalCompleted [i];
            data.everyLevelProgress[i] = everyLevelProgress[i];
        }

        FileStream file = File.Create (Application.persistentDataPath + "/gameInfo.dat");
		bf.Serialize(file, data);
		file.Close();
	}

	public void LoadData() {
		// Settings load first, so they apply even if gameInfo.dat is missing or unreadable.
		LoadLocal ();

		if(File.Exists(Application.persistentDataPath + "/gameInfo.dat"))
		{
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new SaveDataBinder();
			FileStream file = File.Open (Application.persistentDataPath + "/gameInfo.dat", FileMode.Open);
			gameData data;
			try {
				data = (gameData)bf.Deserialize(file);
			} catch (SerializationException) {
				// An unreadable file keeps the defaults; the next save replaces it.
				return;
			} finally {
				file.Close();
			}

			highScore = data.highScore;
			coinsCollected = data.coinsCollected;
			playerModel = data.playerModel;
			levelPaging = data.levelPaging;
			levelCompleted = data.levelCompleted;
            firstTimePlay = data.firstTimePlay;

            languageManager.CurrentLanguage = data.userLanguage;

            for (int i=0; i<totalLevel; i++) {
                // Each array is checked separately, because a deserialized object's arrays come
                // from the file and can be null.
                if (data.totalAttempts != null) {
                    totalAttempts[i] = data.totalAttempts [i];
                }
                if (data.totalJumps != null) {
                    totalJumps[i] = data.totalJumps [i];
                }
                if (data.totalCoins != null) {
                    totalCoins[i] = data.totalCoins [i];
                }
                if (data.totalCompleted != null) {
                    totalCompleted [i] = data.totalCompleted [i];
                }
                if (data.everyLevelProgress != null) {
                    everyLevelProgress[i] = data.everyLevelProgress [i];
                }
            }
		}
	}

	/// <summary>
	/// Reloads settings first, because saveInLocal decides whether progress is reloaded from
	/// gameInfo.dat.
	/// </summary>
	void KeyValueStoreDidChangeExternally(string message)
	{	
		Debug.Log ("KeyValueStoreDidChangeExternally message called");
		LoadLocal ();
		if (saveInLocal == false) {	
			LoadData ();

			// Cleared before listeners run, so they do not treat reloaded progress as a new
			// unlock.
			newLevelUnlock = false;
			if (OnDataChanged != null) {
				OnDataChanged ();
			}
		}
	}

	public void SocialAuthentication() {
		// The callback receives success and a message string, both passed to
		// ProcessAuthentication.
		Social.localUser.Authenticate((success, callback) => ProcessAuthentication(success, callback));
	}

	/// <summary>
	/// Shows the signed-in or sign-in button sprite, depending on the result.
	/// </summary>
	private void ProcessAuthentication( bool success, string callback )
	{
		GameObject btnGGS = GameObject.Find ("GoogleGameButton");

		if( success )
		{
			Debug.Log( "Social.localUser.Authenticate callback SUCCESS = " + callback);
			if (btnGGS) {
				btnGGS.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("ggsButton");
			}
		}
		else
		{
			Debug.Log( "Social.localUser.Authenticate callback FAIL = " + callback );
			if (btnGGS) {
				btnGGS.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("ggsSigninButton");
			}
		}
		// socialLogout is saved only on success, or after a level has been completed. A failure at
		// that point stores true, so Awake skips auto sign-in next launch. An early failure leaves
		// it unchanged.
		if (firstTimePlay == true || success == true) {
			socialLogout = !success;
			SaveLocal();
		}
	}


	/// <summary>
	/// Expects currentLevel from 1 to totalLevel. It indexes the arrays at currentLevel - 1.
	/// </summary>
	public void LevelCompleted() {
		firstTimePlay = true;
        newLevelUnlock = false;

        // The flag is set only the first time this level is completed.
        if (totalCompleted[currentLevel -1 ] == 0) {
			newCompletedLevel = true;
		}

		everyLevelProgress [currentLevel - 1] = 1f;
        totalCompleted[currentLevel -1 ]++;

		if (trialPlay == true) {
			levelCompleted = currentLevel - 1;
			newLevelUnlock = true;
		} else {
			int iLevelCompleted = 0;
			// Counts levels completed at least once. If levels 1, 2 and 4 are done, the count is
			// 3.
			for (int i = 0; i < totalLevel; i++) {
				if (totalCompleted [i] > 0) {
					iLevelCompleted++;
				}
			}

			if (iLevelCompleted > levelCompleted) {
				levelCompleted = iLevelCompleted;
				// levelCompleted still rises past 18, but newLevelUnlock is set only below it.
				if (levelCompleted < 18) {
					newLevelUnlock = true;
				}
			}
		}

		AdsManagement.adsManagement.LogEvent ("LevelComplete" + currentLevel);

		// Keeps the best coin count, capped at 6. With a stored 4 and currentCoin 7, it stores 6.
		if (currentCoin > totalCoins [currentLevel-1]) {
			totalCoins [currentLevel-1] = Mathf.Min (6, currentCoin);
		}
		// GetAchievementString maps only levels 1 to 18.
		Social.ReportProgress (GetAchievementString ("complete_lvl_" + currentLevel), 100.0f, (bool result) => {
		});

		int iSumCoins = 0;
		for (int i = 0; i < totalLevel; i++) {
			iSumCoins += totalCoins [i];
		}
		// Only the highest tier reached is reported per call. A sum of 65 reports
		// collect_60_crystal.
		if (iSumCoins >= 90) {
			Social.ReportProgress (GetAchievementString ("collect_90_crystal"), 100.0f, (bool result) => {
			});
		} else if (iSumCoins >= 60) {
			Social.ReportProgress (GetAchievementString ("collect_60_crystal"), 100.0f, (bool result) => {
			});
		} else if (iSumCoins >= 30) {
			Social.ReportProgress (GetAchievementString ("collect_30_crystal"), 100.0f, (bool result) => {
			});
		}

		// Set before the move to scene 0, where LoadAudio reads it to play the completion jingle.
		gameComplete = true;
		SaveData ();

		auComplete.Play();

		FadeTransition fadeEffect = new FadeTransition ();
		fadeEffect.nextScene = 0;
		fadeEffect.duration = 0.3f;
		fadeEffect.fadeToColor = Color.black;
		TransitionKit.instance.useUnscaledDeltaTime = false;
		TransitionKit.instance.transitionWithDelegate( fadeEffect );
	}

	public void ExitGame() {
		// The name matches the string passed to StartCoroutine, which lets this cancel a pending
		// reset.
		StopCoroutine ("ExecuteAfterTime");
	}

	public void ResetCurrentScene() {
		StartCoroutine("ExecuteAfterTime", 1.0f);
	}

	IEnumerator ExecuteAfterTime(float time)
	{
		yield return new WaitForSeconds(time);

		FadeTransition fadeEffect = new FadeTransition ();
		// Read after the wait, so it reloads whichever scene is active when the coroutine fires.
		fadeEffect.nextScene = SceneManager.GetActiveScene ().buildIndex;
		fadeEffect.duration = 0.3f;
		fadeEffect.fadeToColor = Color.black;
		TransitionKit.instance.useUnscaledDeltaTime = false;
		TransitionKit.instance.transitionWithDelegate( fadeEffect );
	}

    /// <summary>
    /// Exact, case-sensitive matches only. The level names go up to complete_lvl_18, plus the three
    /// crystal tiers.
    /// </summary>
    public string GetAchievementString(string achievement)
    {
        if (achievement.Equals("complete_lvl_1")) 
            return GPGSIds.achievement_complete_lvl_1;

        if (achievement.Equals("complete_lvl_2")) 
            return GPGSIds.achievement_complete_lvl_2;

        if (achievement.Equals("complete_lvl_3")) 
            return GPGSIds.achievement_complete_lvl_3;

        if (achievement.Equals("complete_lvl_4")) 
            return GPGSIds.achievement_complete_lvl_4;

        if (achievement.Equals("complete_lvl_5")) 
            return GPGSIds.achievement_complete_lvl_5;

        if (achievement.Equals("complete_lvl_6")) 
            return GPGSIds.achievement_complete_lvl_6;

        if (achievement.Equals("complete_lvl_7")) 
            return GPGSIds.achievement_complete_lvl_7;

        if (achievement.Equals("complete_lvl_8")) 
            return GPGSIds.achievement_complete_lvl_8;

        if (achievement.Equals("complete_lvl_9")) 
            return GPGSIds.achievement_complete_lvl_9;

        if (achievement.Equals("complete_lvl_10")) 
            return GPGSIds.achievement_complete_lvl_10;

        if (achievement.Equals("complete_lvl_11")) 
            return GPGSIds.achievement_complete_lvl_11;

        if (achievement.Equals("complete_lvl_12")) 
            return GPGSIds.achievement_complete_lvl_12;

        if (achievement.Equals("complete_lvl_13")) 
            return GPGSIds.achievement_complete_lvl_13;

        if (achievement.Equals("complete_lvl_14")) 
            return GPGSIds.achievement_complete_lvl_14;

        if (achievement.Equals("complete_lvl_15")) 
            return GPGSIds.achievement_complete_lvl_15;

        if (achievement.Equals("complete_lvl_16")) 
            return GPGSIds.achievement_complete_lvl_16;

        if (achievement.Equals("complete_lvl_17")) 
            return GPGSIds.achievement_complete_lvl_17;

		if (achievement.Equals("complete_lvl_18")) 
			return GPGSIds.achievement_complete_lvl_18;

		if (achievement.Equals("collect_30_crystal")) 
			return GPGSIds.achievement_collect_30_crystal;
		
		if (achievement.Equals("collect_60_crystal")) 
			return GPGSIds.achievement_collect_60_crystal;
		
		if (achievement.Equals("collect_90_crystal")) 
			return GPGSIds.achievement_collect_90_crystal;
        
        return String.Empty; 
    }
}
