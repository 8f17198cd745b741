/*
 * Runs the player's vertical control in a side-running game, where the input mode depends on the
 * ground the player last landed on: Track1 flips world gravity, Track2 gives variable-height
 * jumps, and multi-jump or jetpack modes stay on until the next landing clears them. Update reads
 * input and picks the mode. FixedUpdate adds an extra vertical acceleration built from
 * runningForce and the mode's jump force. The collision callbacks decide whether the player is
 * grounded and which track it is on. While the animator is disabled, the player is held for the
 * start countdown or after PlayerRevive restores the saved revive point. Audio sources are copied
 * into static fields so that static pause, resume and trigger calls can reach them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerControls : MonoBehaviour
{
    public static int recordPathLength = 100;

    /// <summary>
    /// Raised by PlayerRevive before it moves the player back, so subscribers can reset their own
    /// state to the revive point.
    /// </summary>
    public delegate void RevivePosition();
    public static event RevivePosition DoRevivePosition;
    /// <summary>
    /// Raised whenever a new revive point is stored: when a run starts without a pending revive,
    /// and at each checkpoint.
    /// </summary>
    public delegate void SaveRevivePosition();
    public static event SaveRevivePosition DoSaveRevivePosition;

    public ParticleSystem[] particlePoly;
    public ParticleSystem[] particleRun;
    public GameObject[] jumpTrail;
    private ParticleSystem currentParticleRun;
    private GameObject currentJumpTrail;
    private Animator anim;
    public GameObject[] playerModel;
    public int selectedPlayerModel;

    /// <summary>
    /// Extra vertical acceleration added every physics step on top of gravity. It equals
    /// -startRunForce * direction: -48 while gravity points down, +48 while it points up.
    /// </summary>
    private float runningForce;
    /// <summary>
    /// Seconds of held long-jump boost left. Jump only starts when this is zero, and any collision
    /// or input release zeroes it.
    /// </summary>
    private float jumpTime;
    private float longJumpForce;
    private float startRunForce = 48;
    private float startJumpForce = 850;
    private float startMultiJumpForce = 1000;
    private float startJetForce = 2050;

    private bool isFalling;
    private bool isGround;
    /// <summary>
    /// Set when input starts an action. For gravity switching it blocks a second switch until a
    /// landing or the loss of all track contact clears it.
    /// </summary>
    private bool isTouched;
    /// <summary>
    /// True while the jetpack input is held; FixedUpdate applies thrust only while this is true.
    /// </summary>
    private bool isJetpackTouched;
    private bool isOnTrack1 = true;

    /// <summary>
    /// Static so other code can turn these modes on. Start sets both true, and every landing on a
    /// track sets both false.
    /// </summary>
    public static bool isJetpack;
    public static bool isMultiJump;

    private Rigidbody rb;
    /// <summary>
    /// 1 while gravity points down and the model is upright, -1 while both are flipped.
    /// </summary>
    private int direction;
    /// <summary>
    /// Number of track colliders currently touching; isGround is cleared only when this drops back
    /// to zero.
    /// </summary>
    private int bodyContactCount;

    public AudioSource auSwitch1;
    public AudioSource auSwitch2;
    public AudioSource auJump;
    public AudioSource auDropStep;
    public AudioSource auDropStep2;
    public AudioSource auDropStep3;
    public AudioSource auRunStep;
    public AudioSource auTrigger;

    /// <summary>
    /// Mirrors of the inspector sources, so the static methods can use them. Each Start overwrites
    /// them with its own instance's sources.
    /// </summary>
    private static AudioSource auStaticSwitch1,
                               auStaticSwitch2,
                               auStaticJump,
                               auStaticDropStep,
                               auStaticDropStep2,
                               auStaticDropStep3,
                               auStaticTrigger,
                               auStaticRunStep;

    /// <summary>
    /// Records that PauseAudioRunStep interrupted the run-step sound, so ResumeAudioRunStep
    /// restarts it only in that case.
    /// </summary>
    private static bool isRunStepPlaying;
    /// <summary>
    /// Seconds the player has gone without advancing 0.5 units along x; see CheckPlayerStatic.
    /// </summary>
    public static float playerStaticTime;

    private IEnumerator fadeJumpSound;
    /// <summary>
    /// True from DisableAnimator until the held player is released again in Update.
    /// </summary>
    private bool isRevive;
    private Vector3 previousPosition;

    /// <summary>
    /// Stores the position, gravity and direction that PlayerRevive puts back.
    /// </summary>
    private RevivePlayer revivePosition = new RevivePlayer();

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // The model index comes from saved data and selects both the model and the animator used
        // everywhere below.
        selectedPlayerModel = DataManagement.dataManagement.playerModel;
        anim = playerModel[selectedPlayerModel].GetComponent<Animator>();
        // The animator stays off until the start countdown ends; Update treats a disabled animator
        // as the player being held.
        anim.enabled = false;
        isOnTrack1 = true;
        isJetpack = true;
        isMultiJump = true;
        direction = 1;
        // Negative to match direction 1 with gravity pointing down.
        runningForce = -startRunForce;
        // Physics.gravity is global and gravity switches negate it, so it is reset to normal
        // downward gravity at the start.
        Physics.gravity = new Vector3(0, -9.81f, 0);
        playerStaticTime = 0;

        //particle running original
        particleRun[0] = Instantiate(particleRun[0], particleRun[0].transform.position, particleRun[0].transform.rotation);
        particleRun[0].transform.parent = this.transform;

        particleRun[1] = Instantiate(particleRun[1], particleRun[1].transform.position, particleRun[1].transform.rotation);
        particleRun[1].transform.parent = this.transform;

        particleRun[2] = Instantiate(particleRun[2], particleRun[2].transform.position, particleRun[2].transform.rotation);
        particleRun[2].transform.parent = this.transform;

        particleRun[0].Stop();
        particleRun[1].Stop();
        particleRun[2].Stop();
        // The run starts in Track1 mode, so its particles play when the countdown ends before the
        // first landing.
        currentParticleRun = particleRun[0];

        // Static copies let AudioTrigger, PauseAudioRunStep and ResumeAudioRunStep work without an
        // instance reference.
        auStaticSwitch1 = auSwitch1;
        auStaticSwitch2 = auSwitch2;
        auStaticJump = auJump;
        auStaticDropStep = auDropStep;
        auStaticDropStep2 = auDropStep2;
        auStaticDropStep3 = auDropStep3;
        auStaticTrigger = auTrigger;
        auStaticRunStep = auRunStep;
        isRunStepPlaying = false;

        auSwitch1.mute = DataManagement.dataManagement.soundMute;
        auSwitch2.mute = DataManagement.dataManagement.soundMute;
        auJump.mute = DataManagement.dataManagement.soundMute;
        auDropStep.mute = DataManagement.dataManagement.soundMute;
        auDropStep2.mute = DataManagement.dataManagement.soundMute;
        auDropStep3.mute = DataManagement.dataManagement.soundMute;
        auRunStep.mute = DataManagement.dataManagement.soundMute;
        auTrigger.mute = DataManagement.dataManagement.soundMute;

        auDropStep.volume = 0.9f;
        auDropStep2.volume = 0.9f;
        auDropStep3.volume = 0.9f;

        // currentLevel is 1-based, so level 1 updates totalAttempts[0].
        DataManagement.dataManagement.currentAttempt += 1;
        DataManagement.dataManagement.totalAttempts[DataManagement.dataManagement.currentLevel - 1] += 1;
    }

    public static void AudioTrigger()
    {
        auStaticTrigger.Play();
    }

    /// <summary>
    /// Pauses the run-step sound only if it is playing, and notes that it did so.
    /// </summary>
    public static void PauseAudioRunStep()
    {
        if (auStaticRunStep.isPlaying == true)
        {
            auStaticRunStep.Pause();
            isRunStepPlaying = true;
        }
    }

    public Animator getAnimator()
    {
        return anim;
    }

    /// <summary>
    /// Mute is re-applied to every source first, so a sound setting changed during the pause takes
    /// effect.
    /// </summary>
    public static void ResumeAudioRunStep()
    {
		auStaticSwitch1.mute = DataManagement.dataManagement.soundMute;
        auStaticSwitch2.mute = DataManagement.dataManagement.soundMute;
        auStaticJump.mute = DataManagement.dataManagement.soundMute;
        auStaticDropStep.mute = DataManagement.dataManagement.soundMute;
        auStaticDropStep2.mute = DataManagement.dataManagement.soundMute;
        auStaticDropStep3.mute = DataManagement.dataManagement.soundMute;
        auStaticRunStep.mute = DataManagement.dataManagement.soundMute;
        auStaticTrigger.mute = DataManagement.dataManagement.soundMute;

        if (isRunStepPlaying == true)
        {
            auStaticRunStep.Play();
            isRunStepPlaying = false;
        }
    }

    /// <summary>
    /// Returns the first runtime clip whose name compares equal to the given name, or null when
    /// there is no animator or no match.
    /// </summary>
    public AnimationClip GetAnimationClip(string name)
    {
        if (!anim)
        {
            return null; // no animator
        }

        foreach (AnimationClip clip in anim.runtimeAnimatorController.animationClips)
        {
            if (clip.name.CompareTo(name) == 0)
            {
                return clip;
            }
        }
        return null; // no clip by that name
    }

    /// <summary>
    /// Track1 action: flips gravity and the model while grounded. It also counts one jump toward
    /// the level statistics.
    /// </summary>
    private void GravitySwitch()
    {
        // Space, joystick button 14, or a new touch that is not over a UI element; every action
        // method uses this same press test.
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton14) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)))
        {
            if (!isTouched && isGround)
            {
                // runningForce takes the sign of the old direction before direction flips. From
                // direction 1 it becomes +48 and direction becomes -1, so the extra pull now
                // points up like the new gravity.
                runningForce = startRunForce * direction;
                direction *= -1;
                Physics.gravity *= -1;
                isTouched = true;

                // Kick toward the new gravity side, 48 * 0.08 = 3.84 units per second, so the
                // player leaves the track at once.
                rb.velocity = new Vector3(rb.velocity.x, runningForce * 0.08f, rb.velocity.z);

                transform.Rotate(new Vector3(180, 0, 0));

                // The previous trail is detached and left in the world rather than destroyed, and
                // a fresh trail is attached to the player.
                if (currentJumpTrail != null)
                {
                    currentJumpTrail.transform.parent = null;
                    currentJumpTrail = null;
                }
                currentJumpTrail = Instantiate(jumpTrail[0], gameObject.transform.position, Quaternion.identity);
                currentJumpTrail.transform.parent = gameObject.transform;

                isFalling = true;
                // The integer overload of Random.Range excludes its upper bound, so this yields 0
                // or 1.
                int random = Random.Range(0, 2);
                if (random == 0)
                {
                    anim.Play("Flip");
                }
                else if (random == 1)
                {
                    anim.Play("Rotate");
                }
                else
                {
                    anim.Play("Fall");
                }

                // The switch sound is chosen by the new direction.
                auRunStep.Stop();
                if (direction == 1)
                {
                    auSwitch1.Play();
                }
                else
                {
                    auSwitch2.Play();
                }

                DataManagement.dataManagement.currentJump += 1;
                DataManagement.dataManagement.totalJumps[DataManagement.dataManagement.currentLevel - 1] += 1;
            }
        }
    }

    /// <summary>
    /// Track2 action: a press starts a jump whose height grows while the input is held, through
    /// jumpTime in FixedUpdate; release ends the boost.
    /// </summary>
    private void Jump()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton14) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)))
        {
            if (jumpTime == 0 && isGround)
            {
                isTouched = true;
                jumpTime = 0.5f;
                longJumpForce = 0f;
                // With a fixed step of 0.02 s and direction 1: (48 + 850 * 0.02) * -1 = -65, so
                // the velocity change is -48 + 65 = 17 upward.
                float jumpForceChange = (startRunForce + startJumpForce * Time.fixedDeltaTime) * -direction;
                rb.AddForce(new Vector3(0, runningForce - jumpForceChange, 0), ForceMode.VelocityChange);

                if (currentJumpTrail != null)
                {
                    currentJumpTrail.transform.parent = null;
                    currentJumpTrail = null;
                }
                currentJumpTrail = Instantiate(jumpTrail[1], gameObject.transform.position, Quaternion.identity);
                currentJumpTrail.transform.parent = gameObject.transform;

                anim.Play("Jump");

                auRunStep.Stop();
                // Stops any fade-out still running from the last release, so it does not lower the
                // new jump sound restored to full volume here.
                if (fadeJumpSound != null)
                {
                    StopCoroutine(fadeJumpSound);
                }
                auJump.volume = 1f;
                auJump.Stop();
                auJump.Play();

                DataManagement.dataManagement.currentJump += 1;
                DataManagement.dataManagement.totalJumps[DataManagement.dataManagement.currentLevel - 1] += 1;
            }
        }

        // Release zeroes jumpTime, ending the long-jump boost, and fades the jump sound over 0.2
        // seconds.
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.JoystickButton14) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            jumpTime = 0;
            isTouched = false;
            fadeJumpSound = AudioFadeOut.FadeOut(auJump, 0.2f);
            StartCoroutine(fadeJumpSound);
        }
    }

    /// <summary>
    /// Used until the next landing: every press jumps, with no ground check, so the player can jump
    /// repeatedly in the air.
    /// </summary>
    private void MultiJump()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton14) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)))
        {
            isTouched = true;
            isFalling = false;
            // Velocity is zeroed first, so each press gives the same jump whatever the player was
            // doing before.
            rb.velocity = Vector3.zero;
            // With a fixed step of 0.02 s and direction 1: 48 + 1000 * 0.02 = 68, giving -48 + 68
            // = 20 upward.
            float jumpForceChange = (startRunForce + startMultiJumpForce * Time.fixedDeltaTime) * -direction;
            rb.AddForce(new Vector3(0, runningForce - jumpForceChange, 0), ForceMode.VelocityChange);

            particleRun[0].Stop();
            particleRun[1].Stop();
            particleRun[2].Stop();
            if (currentJumpTrail != null)
            {
                currentJumpTrail.transform.parent = null;
                currentJumpTrail = null;
            }
            currentJumpTrail = Instantiate(jumpTrail[1], gameObject.transform.position, Quaternion.identity);
            currentJumpTrail.transform.parent = gameObject.transform;

            anim.Play("Jump");
            Debug.Log("multi jump");

            DataManagement.dataManagement.currentJump += 1;
            DataManagement.dataManagement.totalJumps[DataManagement.dataManagement.currentLevel - 1] += 1;
        }

        if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.JoystickButton14) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            isTouched = false;
        }
    }

    /// <summary>
    /// Used until the next landing. A press only starts the jetpack state and its particles;
    /// FixedUpdate applies the thrust while isJetpackTouched stays true.
    /// </summary>
    private void Jetpack()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton14) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)))
        {
            isTouched = true;
            isFalling = false;
            isJetpackTouched = true;
            rb.velocity = Vector3.zero;

            particleRun[0].Stop();
            particleRun[1].Stop();
            currentParticleRun = particleRun[2];
            Vector3 particlePosition = currentParticleRun.transform.position;
            // The jetpack particles sit 0.5 units toward the gravity side of the player. When
            // gravity is zero they are not started.
            if (Physics.gravity.y < 0)
            {
                particlePosition.y = transform.position.y - 0.5f;
                currentParticleRun.transform.position = particlePosition;
                currentParticleRun.Play();
            }
            else if (Physics.gravity.y > 0)
            {
                particlePosition.y = transform.position.y + 0.5f;
                currentParticleRun.transform.position = particlePosition;
                currentParticleRun.Play();
            }

            // The old trail is detached, but no jetpack trail is created.
            if (currentJumpTrail != null)
            {
                currentJumpTrail.transform.parent = null;
                currentJumpTrail = null;
            }

            anim.Play("Jump");

            DataManagement.dataManagement.currentJump += 1;
            DataManagement.dataManagement.totalJumps[DataManagement.dataManagement.currentLevel - 1] += 1;
        }

        if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.JoystickButton14) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            isTouched = false;
            isJetpackTouched = false;
        }
    }

    /// <summary>
    /// Input is read only after the countdown, while the player is active and time is running.
    /// Modes are checked in priority order: multi-jump, then jetpack, then the ground mode set by
    /// the last track landing.
    /// </summary>
    void Update()
    {
        if (PlayerMove.startWaitTimer <= 0 && gameObject.activeSelf && Time.timeScale != 0)
        {
            if (isMultiJump)
            {
                MultiJump();
            }
            else if (isJetpack)
            {
                Jetpack();
            }
            else if (isOnTrack1)
            {
                GravitySwitch();
            }
            else
            {
                Jump();
            }
        }

        // A disabled animator means the player is held, either by the start countdown or by
        // DisableAnimator after a revive.
        if (anim.enabled == false)
        {
            if (PlayerMove.startWaitTimer <= 0 && Time.timeScale > 0)
            {
                // Recording starts only when it is ready, not already running, not disabled in
                // saved data, and the level is not 1, 5 or 12.
                if (Everyplay.IsReadyForRecording() == true && Everyplay.IsRecording() == false && DataManagement.dataManagement.disableReplay == false && DataManagement.dataManagement.currentLevel != 1 && DataManagement.dataManagement.currentLevel != 5 && DataManagement.dataManagement.currentLevel != 12)
                {
                    Everyplay.StartRecording();
                }
                currentParticleRun.Play();
                anim.Play("Run");
                anim.enabled = true;

                // Releases a revived player: saved gravity and a mass of 1 replace the
                // zero-gravity hold.
                if (isRevive)
                {
                    Physics.gravity = revivePosition.gravity;
                    rb.mass = 1;
                }
                else
                {
                    // On a fresh start, the starting position becomes the first revive point.
                    revivePosition.position = gameObject.transform.localPosition;
                    revivePosition.gravity = Physics.gravity;
                    revivePosition.direction = direction;
                    if (DoSaveRevivePosition != null)
                    {
                        DoSaveRevivePosition();
                    }
                }
                isRevive = false;

                playerStaticTime = 0;
                auRunStep.Play();
            }
            else
            {
                // While still held, a revived player is kept frozen with zero gravity, a vertical
                // velocity equal to its saved direction, and zero mass. Otherwise the current
                // position is stored each frame.
                if (isRevive)
                {
                    Physics.gravity = new Vector3(0, 0, 0);
                    rb.velocity = new Vector3(0, revivePosition.direction);
                    rb.mass = 0;
                }
                else
                {
                    revivePosition.position = transform.position;
                    revivePosition.gravity = Physics.gravity;
                    revivePosition.direction = direction;
                }
                particleRun[0].Stop();
                particleRun[1].Stop();
                auRunStep.Stop();
            }
        }

        // Starts the fall state once the player is airborne and moving along gravity faster than
        // 0.1. Skipped while jetpacking or already falling, so the Fall animation starts only
        // once.
        if (!isGround && !isFalling && !isJetpackTouched)
        {
            if (Physics.gravity.y < 0 && rb.velocity.y < -0.1f)
            {
                if (anim.enabled == true)
                {
                    anim.Play("Fall");
                }
                isFalling = true;
                auRunStep.Stop();
            }
            else if (Physics.gravity.y > 0 && rb.velocity.y > 0.1f)
            {
                if (anim.enabled == true)
                {
                    anim.Play("Fall");
                }
                isFalling = true;
                auRunStep.Stop();
            }
        }
    }

    /// <summary>
    /// Adds the extra vertical acceleration every physics step; jumpForceChange is zero unless a
    /// long jump or the jetpack is active.
    /// </summary>
    void FixedUpdate()
    {
        float jumpForceChange = 0;

        // During the 0.5 s boost, longJumpForce rises toward 144 by 48 per second. On the first
        // step (0.02 s) it is 0.96, so jumpForceChange is -(48 + 0.0192) and the net force is
        // about +0.02. Holding the input thus cancels the extra downward pull for up to half a
        // second.
        if (jumpTime >= 0.001f && !isGround)
        {
            jumpTime = Mathf.MoveTowards(jumpTime, 0, Time.fixedDeltaTime);
            longJumpForce = Mathf.MoveTowards(longJumpForce, startRunForce * 3, Time.fixedDeltaTime * startRunForce);
            jumpForceChange = (startRunForce + longJumpForce * Time.fixedDeltaTime) * -direction;
        }

        // When jetpacking it replaces any long-jump value. With 0.02 s steps: 48 + 2050 * 0.02 =
        // 89, so the net is -48 + 89 = 41 upward instead of -48.
        if (isJetpackTouched && !isGround && isJetpack)
        {
            jumpForceChange = (startRunForce + startJetForce * Time.fixedDeltaTime) * -direction;
        }

        rb.AddForce(new Vector3(0, runningForce - jumpForceChange, 0), ForceMode.Acceleration);

        CheckPlayerStatic();
    }

    /// <summary>
    /// Any collision ends a running long jump before the contact is classified.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        jumpTime = 0;
        CheckCollision(collision);

        if (collision.gameObject.CompareTag("Track1") || collision.gameObject.CompareTag("Track2"))
        {
            bodyContactCount++;

            // Only the first contact point is examined.
            Vector3 collisionNormal = collision.contacts[0].normal;

            // It counts as a landing only when the surface normal points against gravity, that is
            // up while gravity is down, or down while gravity is up.
            if (Physics.gravity.y < 0 && collisionNormal.y > 0 || Physics.gravity.y > 0 && collisionNormal.y < 0)
            {
                if (currentJumpTrail != null)
                {
                    currentJumpTrail.transform.parent = null;
                    currentJumpTrail = null;
                }
                isTouched = false;
                isJetpackTouched = false;
                // Landing ends both air modes, so from here on the track type selects between
                // gravity switching and jumping.
                isJetpack = false;
                isMultiJump = false;
                particleRun[2].Stop();
                anim.Play("Run");

                // Landing sounds are skipped during the countdown or while time is stopped. The
                // run-step loop starts 0.1 s after the drop sound.
                if (PlayerMove.startWaitTimer <= 0 && Time.timeScale != 0)
                {
                    switch (Random.Range(0, 3))
                    {
                        case 0:
                            auDropStep.Play();
                            break;
                        case 1:
                            auDropStep2.Play();
                            break;
                        case 2:
                            auDropStep3.Play();
                            break;
                    }
                    auRunStep.PlayDelayed(0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Classifies a contact as floor or ceiling when the normal's x part lies strictly between -0.4
    /// and 0.4; steeper, wall-like contacts leave the state unchanged.
    /// </summary>
    private void CheckCollision(Collision collision)
    {
        Vector3 collisionNormal = collision.contacts[0].normal;
        if (collisionNormal.x < 0.4f && collisionNormal.x > -0.4f)
        {
            // The track tag picks the particle set and the input mode that Update uses.
            if (collision.gameObject.CompareTag("Track1"))
            {
                currentParticleRun = particleRun[0];
                isOnTrack1 = true;
                isGround = true;
                // isFalling is kept while an action is still held, so a contact during that action
                // does not reset the fall state.
                if (!isTouched)
                {
                    isFalling = false;
                }
                StartParticleRun(collisionNormal);
            }
            else if (collision.gameObject.CompareTag("Track2"))
            {
                currentParticleRun = particleRun[1];
                isOnTrack1 = false;
                isGround = true;
                if (!isTouched)
                {
                    isFalling = false;
                }
                StartParticleRun(collisionNormal);
            }
        }
    }

    /// <summary>
    /// Plays the current run particles 0.5 units toward the gravity side, but only when the normal
    /// opposes gravity, meaning the player stands on the surface.
    /// </summary>
    private void StartParticleRun(Vector3 normal)
    {
        Vector3 particlePosition = currentParticleRun.transform.position;
        if (Physics.gravity.y < 0 && normal.y > 0)
        {
            particlePosition.y = transform.position.y - 0.5f;
            currentParticleRun.transform.position = particlePosition;
            currentParticleRun.Play();
        }
        else if (Physics.gravity.y > 0 && normal.y < 0)
        {
            particlePosition.y = transform.position.y + 0.5f;
            currentParticleRun.transform.position = particlePosition;
            currentParticleRun.Play();
        }
    }

    /// <summary>
    /// Runs each physics step after the countdown. Example: at 11 units per second and 0.02 s steps
    /// the player gains 0.22 per step, so the timer resets about every third step. A blocked player
    /// keeps accumulating time.
    /// </summary>
    private void CheckPlayerStatic()
    {
        if (PlayerMove.startWaitTimer <= 0 && Time.timeScale > 0)
        {
            if ((gameObject.transform.localPosition.x - previousPosition.x) >= 0.5f)
            {
                previousPosition = gameObject.transform.localPosition;
                playerStaticTime = 0;
            }
            else
            {
                playerStaticTime += Time.fixedDeltaTime;
            }
        }
    }

    /// <summary>
    /// Each checkpoint is deactivated on entry, so it stores a revive point only once.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Checkpoint"))
        {
            other.gameObject.SetActive(false);
            //record path position
            if (PlayerMove.startWaitTimer <= 0 && Time.timeScale > 0)
            {
                revivePosition.position = gameObject.transform.localPosition;
                revivePosition.gravity = Physics.gravity;
                revivePosition.direction = direction;
                if (DoSaveRevivePosition != null)
                {
                    DoSaveRevivePosition();
                }
            }
        }
    }

    /// <summary>
    /// Contacts are counted so that leaving one track piece while still touching another keeps the
    /// player grounded; the count is clamped so it never goes negative.
    /// </summary>
    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Track1") || collision.gameObject.CompareTag("Track2"))
        {
            bodyContactCount = Mathf.Max(bodyContactCount - 1, 0);
            if (bodyContactCount == 0)
            {
                isGround = false;
                isTouched = false;
                particleRun[0].Stop();
                particleRun[1].Stop();
            }
        }
    }

    /// <summary>
    /// Prepares for death: the collider is disabled, the run animation is rewound, and the
    /// particles are cleared and unparented so they stay behind. PlayerRevive reattaches them.
    /// </summary>
    public void PrePlayerDie()
    {
        this.gameObject.GetComponent<Collider>().enabled = false;
        anim.Play("Run", -1, 0f);
        particleRun[0].Stop();
        particleRun[1].Stop();
        particleRun[2].Stop();
        particleRun[0].Clear();
        particleRun[1].Clear();
        particleRun[2].Clear();
        particleRun[0].transform.parent = null;
        particleRun[1].transform.parent = null;
        particleRun[2].transform.parent = null;
    }

    /// <summary>
    /// Restores the stored revive point, then starts DisableAnimator so the player is held until
    /// Update releases it.
    /// </summary>
    public void PlayerRevive()
    {
        if (Everyplay.IsPaused() == true)
        {
            Everyplay.ResumeRecording();
        }
        if (DoRevivePosition != null)
        {
            DoRevivePosition();
        }
        playerStaticTime = 0;
        previousPosition = revivePosition.position;
        gameObject.transform.localPosition = revivePosition.position;
        Physics.gravity = revivePosition.gravity;
        direction = revivePosition.direction;
        // Direction -1 means gravity points up, so the model is turned upside down.
        if (direction == 1)
        {
            transform.rotation = Quaternion.identity;
        }
        else
        {
            transform.rotation = Quaternion.Euler(180, 0, 0);
        }
        // With direction 1 this gives -48 and a starting velocity of -3.84, toward the floor.
        runningForce = startRunForce * -direction;
        rb.velocity = new Vector3(0, runningForce * 0.08f, 0);
        particleRun[0].transform.position = gameObject.transform.localPosition;
        particleRun[0].transform.parent = this.transform;
        particleRun[1].transform.position = gameObject.transform.localPosition;
        particleRun[1].transform.parent = this.transform;
        particleRun[2].transform.position = gameObject.transform.localPosition;
        particleRun[2].transform.parent = this.transform;
        this.gameObject.GetComponent<Collider>().enabled = true;
        // The collider was off, so any stale contact count is discarded.
        bodyContactCount = 0;
        anim.Play("Run");
        StartCoroutine(DisableAnimator());
    }

    /// <summary>
    /// After 0.16 seconds of real time, freezes the player with zero gravity and zero mass and
    /// turns the animator off. Update's held branch keeps it that way until the countdown allows
    /// play.
    /// </summary>
    private IEnumerator DisableAnimator()
    {
        yield return new WaitForSecondsRealtime(0.16f);
        Physics.gravity = new Vector3(0, 0, 0);
        rb.velocity = new Vector3(0, revivePosition.direction);
        rb.mass = 0;
        isRevive = true;
        anim.enabled = false;
    }
}
