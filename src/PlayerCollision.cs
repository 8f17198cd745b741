/*
 * Handles the player's contacts, pickups and death. Hitting an Obstacle or Track3, touching an
 * Edge whose contact normal points against gravity, or a PlayerControls static time of 1.5 or more
 * leads to PrePlayerDies. That method plays a sound, notifies PlayerControls, spawns a death
 * effect and starts a coroutine that hides the player and shows either a revive or a game-over
 * screen through viewModel. Trigger contacts collect coins, using two pooled particle systems in
 * turn, and jetpacks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCollision : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other classes can reach the current player object without a reference.
    /// </summary>
    public static GameObject player;

    public ParticleSystem particleCoin;
    public ParticleSystem particlePolyDie;

    public GameObject pauseButton;
    public GameObject crystalText;

    public ViewModel viewModel;

    private GameObject topEdge, bottomEdge;

    private int particleCoinCount = 0;
    public AudioSource auDie;
    public AudioSource auCoin;
    private ParticleSystem[] particleCoinList = new ParticleSystem[2];

    /// <summary>
    /// Static copies let the static ResumeAudio reach the sources; they hold the ones set by the
    /// most recent Start.
    /// </summary>
    private static AudioSource auStaticDie;
    private static AudioSource auStaticCoin;

    private void Awake()
    {
        player = this.gameObject;
        topEdge = GameObject.Find("Top Edge");
        bottomEdge = GameObject.Find("Bottom Edge");
    }

    void Start()
    {        
        // Each run starts with zero coins and with the revive still available.
        DataManagement.dataManagement.currentCoin = 0;
        DataManagement.dataManagement.gameRevived = false;
        for (int i = 0; i < 2; i++)
        {
            // Two effects are created once, so coin pickups reuse them instead of instantiating
            // one per coin.
            particleCoinList[i] = Instantiate(particleCoin, new Vector3(0, 0, 0), particleCoin.transform.rotation);
            particleCoinList[i].Stop();
        }

        auStaticDie = auDie;
        auStaticCoin = auCoin;
        auDie.mute = DataManagement.dataManagement.soundMute;
        auCoin.mute = DataManagement.dataManagement.soundMute;
            
    }

    public static void ResumeAudio()
    {
        auStaticDie.mute = DataManagement.dataManagement.soundMute;
        auStaticCoin.mute = DataManagement.dataManagement.soundMute;        
    }

    void OnCollisionEnter(Collision collision)
    {
        CheckCollision(collision);
    }

    private void CheckCollision(Collision collision)
    {
        if (collision.gameObject.CompareTag("Edge"))
        {
            Vector3 normal = collision.contacts[0].normal;
            // An Edge kills only when the contact normal points against gravity, e.g. gravity.y
            // -9.81 with normal.y 1; a side contact with normal.y 0 does not.
            if ((Physics.gravity.y < 0 && normal.y > 0) || (Physics.gravity.y > 0 && normal.y < 0)) {
                PrePlayerDies();
            }
        }
        else if (collision.gameObject.CompareTag("Obstacle") || collision.gameObject.CompareTag("Track3"))
        {
            PrePlayerDies();
        }
        else if (collision.gameObject.CompareTag("THEEND")) {
            gameObject.SetActive(false);
            DataManagement.dataManagement.LevelCompleted();
        }
    }

    void OnCollisionExit(Collision collision)
    {
        // Leaving Track2 with gravity.y below zero leaves only Bottom Edge active, and above zero
        // only Top Edge; leaving anything else enables both.
        if (collision.gameObject.CompareTag("Track2") && Physics.gravity.y < 0)
        {
            topEdge.SetActive(false);
            bottomEdge.SetActive(true);
        }
        else if (collision.gameObject.CompareTag("Track2") && Physics.gravity.y > 0)
        {
            topEdge.SetActive(true);
            bottomEdge.SetActive(false);
        }
        else
        {
            topEdge.SetActive(true);
            bottomEdge.SetActive(true);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Coin"))
        {
            DataManagement.dataManagement.currentCoin++;
            other.gameObject.SetActive(false);
            if(crystalText)
                crystalText.GetComponent<Text>().text = DataManagement.dataManagement.currentCoin.ToString() + "/6";

            ParticleSystem particle = particleCoinList[particleCoinCount];
            // The index alternates 0, 1, 0, … between the two pooled systems.
            particleCoinCount = ++particleCoinCount % 2;
            particle.transform.position = other.gameObject.transform.position;
            particle.Play();

            auCoin.Play();
        }
        else if(other.gameObject.CompareTag("JetPack"))
        {
            other.gameObject.SetActive(false);
            PlayerControls.isJetpack = true;
        }
    }

	void FixedUpdate()
	{
        // Death follows once PlayerControls reports a static time of 1.5 or more; this is checked
        // every physics step.
        if(PlayerControls.playerStaticTime >= 1.5f)
        {
            PrePlayerDies();
        }
	}
	
	private void PrePlayerDies()
	{
        auDie.Play();

        PlayerControls playerControls = gameObject.GetComponent<PlayerControls>();
		playerControls.PrePlayerDie();
        
		// The effect's rotation is mirrored to match the sign of gravity; with gravity.y exactly
		// zero no effect is spawned.
		if (Physics.gravity.y < 0)
		{
			Instantiate(particlePolyDie, gameObject.transform.position, Quaternion.Euler(new Vector3(-90, 0, 0)));
		}
		else if (Physics.gravity.y > 0)
		{
			Instantiate(particlePolyDie, gameObject.transform.position, Quaternion.Euler(new Vector3(90, 0, 0)));
		}

		StartCoroutine(PlayerDies());
	}

    IEnumerator PlayerDies()
    {
        // Waits in real time, so a time scale of zero does not hold up hiding the player.
        yield return new WaitForSecondsRealtime(0.02f);
		pauseButton.SetActive(false);
		gameObject.SetActive(false);

        // gameRevived is false until a revive has been used, so the revive offer comes before game
        // over.
        if (!DataManagement.dataManagement.gameRevived)
        {
			viewModel.ShowRevive();
        }
        else
        {
            viewModel.ShowGameOver();
        }
    }

    /// <summary>
    /// Shows again the pause button and player that PlayerDies hid.
    /// </summary>
    public void PlayerRevive()
    {
        pauseButton.SetActive(true);
        gameObject.SetActive(true);
    }

}
