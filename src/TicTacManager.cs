/*
 * Drives a clock-tower hazard as a timed cycle: IDLE waits, LOADING ramps everything up,
 * FULL_SPEED holds it, and SLOW_DOWN ramps it down and returns to IDLE with the direction
 * reversed. Each fixed step advances the current state's Chronometer and derives one signed speed
 * from it. That speed goes to the moving platforms, to the spikes at half strength, to the clock
 * hands, to the tower and background Spine animations and to the FMOD moving sound's pitch.
 * StompPodium can jump straight to FULL_SPEED in a chosen direction and tweens the clock platform
 * to its full tilt. ManageSpikes, run at the end of each fixed step, spawns and culls spikes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Spine.Unity;
using FMOD.Studio;
using FMODUnity;

namespace Splash
{
    public class TicTacManager : LevelGimmick
    {
        /// <summary>
        /// Cycle order is IDLE, LOADING, FULL_SPEED, SLOW_DOWN, then IDLE again; StompPodium can
        /// enter FULL_SPEED from any state.
        /// </summary>
        public enum TicTicState 
        {
            IDLE,
            LOADING,
            FULL_SPEED,
            SLOW_DOWN
        }
    
        [SerializeField]
        TicTicState currentState;
        /// <summary>
        /// The first spike of a cycle waits spikeLoadPeriod and each later one spikeFullPeriod;
        /// ManageSpikes swaps the spawn timer's period between them.
        /// </summary>
        const float spikeLoadPeriod = 5f;
        const float spikeFullPeriod = 3f;

        [SerializeField]
        MovingPlatform[] platforms;

        [SerializeField]
        Spikes spikePrefab;

        [SerializeField]
        GameObject clockPlatformRoot;

        /// <summary>
        /// Z angle of the clock platform when a stomp began, folded into the -180 to 180 range so
        /// the tween toward ±45 takes the short way.
        /// </summary>
        float stompAngle;
        bool stompingPlatform;

        [SerializeField]
        SkeletonAnimation towerAnim;
        [SerializeField]
        SkeletonAnimation bgAnim;


        [SerializeField]
        GameObject minuteNail;
        [SerializeField]
        GameObject hourNail;

        /// <summary>
        /// Hand rates in degrees per second at full speed, applied with Time.deltaTime; the minute
        /// hand turns five times as fast as the hour hand.
        /// </summary>
        const float minuteMaxSpeed = 360f * 5f;
        const float hourMaxSpeed = 360f;

        /// <summary>
        /// Signed horizontal speed shared by the platforms and, halved, by the spikes; its sign
        /// follows direction.
        /// </summary>
        [SerializeField]
        float speed;
        const float maxSpeed = 10f;
        const float maxAnimSpeed = 2f;
        const float maxBgAnimSpeed = maxAnimSpeed;

        Chronometer idleTimer = new Chronometer(10f, 10f);
        Chronometer loadingTimer = new Chronometer(-1f, 15f);
        Chronometer fullSpeedTimer = new Chronometer(-1f, 5f);
        Chronometer slowDownTimer = new Chronometer(-1f, 1f);
        Chronometer spikeSpawnTimer = new Chronometer(-1f, 5f);
        List<Spikes> spikes = new List<Spikes>();
        Chronometer stompingPlatformTimer = new Chronometer(-1f, 0.1f);

        [EventRef]
        [SerializeField]
        string movingEvent;
        EventInstance movingInstance;

        [EventRef]
        [SerializeField]
        string stopEvent;

        [EventRef]
        [SerializeField]
        string ambientEvent;
        EventInstance ambientInstance;

        /// <summary>
        /// Either 1 or -1 in the cycle; flipped at the end of every SLOW_DOWN so successive cycles
        /// alternate.
        /// </summary>
        int direction = 1;
        /// <summary>
        /// Pitch at full speed; the ramps scale it, e.g. a factor of 0.5 gives 6.5.
        /// </summary>
        const float soundMaxPitch = 13f;

        /// <summary>
        /// The ambient event is attached to this transform so it plays positionally, and starts
        /// before the base class's own Start.
        /// </summary>
        protected override void Start()
        {
            ambientInstance = SoundManager.CreateSoundInstance(ambientEvent);
            FMODUnity.RuntimeManager.AttachInstanceToGameObject(ambientInstance, transform, (Rigidbody)null);
            ambientInstance.start();
            base.Start();
        }

        /// <summary>
        /// Stops both FMOD instances immediately and clears the handles so no sound keeps playing
        /// after the gimmick is gone.
        /// </summary>
        void OnDestroy()
        {
            if(movingInstance != null)
            {
                movingInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                movingInstance.release();
                movingInstance = null;
            }

            if(ambientInstance != null)
            {
                ambientInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                ambientInstance.release();
                ambientInstance = null;
            }
        }

        
        /// <summary>
        /// Forces full speed in the given direction. A repeat stomp in the same direction during
        /// FULL_SPEED is ignored so it doesn't restart the timer; a stomp the other way reverses
        /// everything at once, with no loading ramp.
        /// </summary>
        public void StompPodium(int direction)
        {
            if (currentState == TicTicState.FULL_SPEED && this.direction == direction)
                return;

            currentState = TicTicState.FULL_SPEED;
            fullSpeedTimer.Reset();
            this.direction = direction;


            // E.g. direction -1 gives -10 for the platforms and -5 for the spikes.
            speed = maxSpeed * direction;


            stompAngle = clockPlatformRoot.transform.eulerAngles.z;
            stompingPlatform = true;
            stompingPlatformTimer.Reset();

            // Unity reports eulerAngles.z as 0 to 360; e.g. 315 becomes -45, so a tween toward -45
            // has zero distance instead of crossing 360.
            if (stompAngle > 180f)
            {
                stompAngle -= 360f;
            }
            else if (stompAngle < -180f)
            {
                stompAngle += 360f;
            }

            StartAnims();
            towerAnim.timeScale = maxAnimSpeed;
            bgAnim.timeScale = maxBgAnimSpeed;

            // A new sound instance is made only when none is held; it is restarted at full pitch
            // either way.
            if (movingInstance == null)
            {
                movingInstance = SoundManager.CreateSoundInstance(movingEvent);
                RuntimeManager.AttachInstanceToGameObject(movingInstance, transform, (Rigidbody)null);
            }

            movingInstance.setVolume(SoundManager.maxVolume);
            movingInstance.setPitch(soundMaxPitch);
            movingInstance.start();
            movingInstance.release();
        }

        /// <summary>
        /// Tower and background loop opposite turn animations so they appear to counter-rotate; a
        /// direction other than 1 or -1 leaves the names unchanged.
        /// </summary>
        void StartAnims()
        {
            towerAnim.loop = true;
            bgAnim.loop = true;

            switch (direction)
            {
                case 1:
                    towerAnim.AnimationName = "TurnRight";
                    bgAnim.AnimationName = "TurnLeft";
                    break;
                case -1:
                    towerAnim.AnimationName = "TurnLeft";
                    bgAnim.AnimationName = "TurnRight";
                    break;
            }
            
        }

        void ManageSpikes()
        {
            // Iterates backwards because spikes are removed during the loop.
            for (int i = spikes.Count - 1; i >= 0; i--)
            {
                var spike = spikes[i];
                // A spike past the right edge is removed only if things now move right or the
                // spike still moves right; one being pulled back left after a reversal is kept.
                // The left edge mirrors this.
                if (spike.transform.position.x > 19.2f)
                {
                    if (direction == 1 || spike.speed.x > 0f)
                    {
                        spikes.Remove(spike);
                        Destroy(spike.gameObject);
                        continue;
                    }
                }

                if (spike.transform.position.x < -19.2f)
                {
                    if (direction == -1 || spike.speed.x < 0f)
                    {
                        spikes.Remove(spike);
                        Destroy(spike.gameObject);
                        continue;
                    }
                }

                // Set after the edge checks, so they see last step's spike speed; a new spike gets
                // its speed on the next step.
                spike.speed = Vector2.zero.withX(speed / 2f);
            }

            switch (currentState)
            {
                case TicTicState.LOADING:
                case TicTicState.FULL_SPEED:
                    spikeSpawnTimer.Update(Time.deltaTime);
                    if (spikeSpawnTimer.Over())
                    {
                        var spike = Instantiate(spikePrefab);
                        // Spawns on the edge opposite to direction, e.g. x = -19.2 for direction
                        // 1, one unit inside the camera's height; the strict edge checks above
                        // keep it from being culled at once.
                        spike.transform.position = new Vector3(19.2f * -direction, Random.Range(-Camera.main.orthographicSize + 1f, Camera.main.orthographicSize - 1f));
                        spikes.Add(spike);

                        spikeSpawnTimer.period = spikeFullPeriod;
                        spikeSpawnTimer.Reset();
                    }
                    break;

                case TicTicState.IDLE:
                    // Restores the longer first-spike interval while idle; SLOW_DOWN touches
                    // neither period nor timer, so no spikes spawn then.
                    spikeSpawnTimer.period = spikeLoadPeriod;
                    break;
            }
        }

        void FixedUpdate()
        {
            // During the intro no timer, sound, platform or spike advances.
            if (gameManager.Intro)
                return;

            if (stompingPlatform)
            {

                // This local speed is the tween's angle distance, not the field. E.g. direction 1
                // from stompAngle 30 gives target -45 and distance -75, so the angle is 30 - 75 ×
                // Current().
                var stompTarget = -direction * 45f;
                var speed = stompTarget - stompAngle;
                stompingPlatformTimer.Update(Time.deltaTime);

                // FULL_SPEED writes no tilt itself, so this tween alone sets it there; x and y
                // come from this object's transform.
                clockPlatformRoot.transform.eulerAngles = transform.eulerAngles.withZ(stompAngle + speed * stompingPlatformTimer.Current());
                Debug.Log("ANGLE: " + clockPlatformRoot.transform.eulerAngles.z + " from " + stompAngle + " to " + (direction * 45f) + " rotating " + speed);

                if (stompingPlatformTimer.Over())
                {
                    stompingPlatform = false;
                }
            }

            switch (currentState)
            {
                case TicTicState.IDLE:
                    idleTimer.Update(Time.deltaTime);
                    // Leaving IDLE also needs isActive, so an inactive gimmick stays idle even
                    // when its timer is over.
                    if (idleTimer.Over()
                        && isActive)
                    {
                        currentState = TicTicState.LOADING;
                        loadingTimer.Reset();

                        StartAnims();
                        // Animations and pitch start at zero and LOADING ramps them up.
                        towerAnim.timeScale = 0f;
                        bgAnim.timeScale = 0f;
                        spikeSpawnTimer.Reset();

                        if (movingInstance == null)
                        {
                            movingInstance = SoundManager.CreateSoundInstance(movingEvent);
                            RuntimeManager.AttachInstanceToGameObject(movingInstance, transform, (Rigidbody)null);
                        }

                        movingInstance.setVolume(SoundManager.maxVolume);
                        movingInstance.setPitch(0f);
                        movingInstance.start();
                        movingInstance.release();
                    }
                    break;

                case TicTicState.LOADING:

                    if(movingInstance != null)
                    {
                        // LOADING reads loadingTimer.Current() before advancing the timer, so each
                        // step uses the previous step's progress.
                        movingInstance.setPitch(loadingTimer.Current() * soundMaxPitch);
                    }

                    minuteNail.transform.eulerAngles += Vector3.zero.withZ(-direction * loadingTimer.Current() * minuteMaxSpeed * Time.deltaTime);
                    hourNail.transform.eulerAngles += Vector3.zero.withZ(-direction * loadingTimer.Current() * hourMaxSpeed * Time.deltaTime);
                    speed = direction * maxSpeed * loadingTimer.Current();

                    // Tilts toward -45° for direction 1 or +45° for -1, the same end angle a stomp
                    // aims for.
                    clockPlatformRoot.transform.eulerAngles = transform.eulerAngles.withZ(-45f * direction * loadingTimer.Current());
                    towerAnim.timeScale = maxAnimSpeed * loadingTimer.Current();
                    bgAnim.timeScale = maxBgAnimSpeed * loadingTimer.Current();

                    loadingTimer.Update(Time.deltaTime);
                    if (loadingTimer.Over())
                    {
                        currentState = TicTicState.FULL_SPEED;
                        fullSpeedTimer.Reset();

                        if (movingInstance != null)
                        {
                            movingInstance.setPitch(soundMaxPitch);
                        }
                    }
                    break;

                case TicTicState.FULL_SPEED:
                    minuteNail.transform.eulerAngles += Vector3.zero.withZ(-direction * minuteMaxSpeed * Time.deltaTime);
                    hourNail.transform.eulerAngles += Vector3.zero.withZ(-direction * hourMaxSpeed * Time.deltaTime);
                    speed = direction * maxSpeed;

                    fullSpeedTimer.Update(Time.deltaTime);
                    if (fullSpeedTimer.Over())
                    {
                        currentState = TicTicState.SLOW_DOWN;
                        slowDownTimer.Reset();
                    }
                    break;

                case TicTicState.SLOW_DOWN:
                    if (movingInstance != null)
                    {
                        // Mirrors LOADING with 1 - Current() as the factor, so pitch, hands,
                        // speed, tilt and animation rates fall toward zero.
                        movingInstance.setPitch((1f - slowDownTimer.Current()) * soundMaxPitch);
                    }

                    minuteNail.transform.eulerAngles += Vector3.zero.withZ(-direction * minuteMaxSpeed * Time.deltaTime * (1f - slowDownTimer.Current()));
                    hourNail.transform.eulerAngles += Vector3.zero.withZ(-direction * hourMaxSpeed * Time.deltaTime * (1f - slowDownTimer.Current()));
                    speed = direction * maxSpeed * (1f - slowDownTimer.Current());

                    clockPlatformRoot.transform.eulerAngles = transform.eulerAngles.withZ(-45f * direction * (1f - slowDownTimer.Current()));
                    towerAnim.timeScale = maxAnimSpeed * (1f - slowDownTimer.Current());
                    bgAnim.timeScale = maxBgAnimSpeed * (1f - slowDownTimer.Current());

                    slowDownTimer.Update(Time.deltaTime);
                    if (slowDownTimer.Over())
                    {
                        currentState = TicTicState.IDLE;
                        idleTimer.Reset();
                        speed = 0f;
                        // Flipping here makes the next cycle, and its spike spawn side, run the
                        // opposite way.
                        direction = -direction;

                        towerAnim.AnimationName = "Stopped";
                        bgAnim.AnimationName = "stopped";

                        if (movingInstance != null)
                        {
                            // The next LOADING or stomp creates a fresh instance.
                            movingInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                            movingInstance.release();
                            movingInstance = null;
                        }
                    }
                    break;
            }

            // Platforms get this step's final speed, after the state logic and any stomp.
            foreach (var platform in platforms)
                platform.speed = new Vector2(speed, 0f);

            // Runs last so spikes use the speed and direction just computed.
            ManageSpikes();
        }
    }
}
