/*
 * Drives a level whose scenery rises and falls on a slow cosine wave and pauses at each end of the
 * swing. While moving, Update shifts every moving object and parallax layer by the change in
 * height. It adds the same shift to movingPos and copies that to the main camera's MovingCamera,
 * which the platforms read to decide whether they are in view. One flock of background owls is
 * spawned near the end of each pause, then flown and destroyed in FixedUpdate. FixedUpdate also
 * times the killring animation shown when a player falls, and nests report back through
 * DestroyNest.
 */
using FMODUnity;
using Spine.Unity;
using UnityEngine;

namespace Splash
{
    public class SerengManager : LevelGimmick
    {
        public GameObject killring;
        /// <summary>
        /// Its period is replaced in Start by the length of the killring animation, so the ring is
        /// hidden when that animation has run its course.
        /// </summary>
        private Chronometer ringingTimer = new Chronometer(-1, 0);
        private bool ringing = false;
        public GameObject[] movingObjects;

        /// <summary>
        /// Height is movingAmplitude - movingAmplitude * cos(2π * movingTime / movingPeriod),
        /// running from 0 up to twice the amplitude (21.6) and back over one period; movingTime
        /// only advances while the scenery moves.
        /// </summary>
        private float
            movingPeriod = 60,
            movingAmplitude = 10.8f,
            movingTime = 0;

        [SerializeField]
        private SerengPlatform[] platforms;

        public Parrallax[] movingParrallaxs;

        /// <summary>
        /// Set true by the pause at the top of the swing and false by the pause at the bottom; it
        /// also picks the side and direction of the owl flock.
        /// </summary>
        public bool stopDown = false;

        /// <summary>
        /// While this timer is not Over the scenery holds still; resetting it starts a pause.
        /// </summary>
        public Chronometer edgeStop = new Chronometer(15, 15);

        /// <summary>
        /// Cleared on every moving frame so that one flock spawns per pause.
        /// </summary>
        bool spawnedOwl = false;

        [SerializeField] private GameObject flyingOwlsPrefab;

        GameObject currentflyingOwls;

        [FMODUnity.EventRef]
        [SerializeField] string flyingBirdsEvent;

        /// <summary>
        /// Total vertical shift applied so far, shared with the camera and through it with every
        /// SerengPlatform visibility check.
        /// </summary>
        public Vector3 movingPos;

        Chronometer owlsMovingTimer = new Chronometer(-1, 5);

        int owlsDirection = 0;

        const int owlsNestToDestroy = 5;
        /// <summary>
        /// Counts nests reported through DestroyNest.
        /// </summary>
        int currentOwlsNestDestroyed;

        protected override void Start()
        {
            // The ring length is read before base.Start; every nest in platforms then gets a back
            // reference so it can report its collapse.
            ringingTimer.period = killring.GetComponent<SkeletonAnimation>().GetAnimDuration("killring");
            base.Start();
            foreach (var platform in platforms)
            {
                if (platform is SerengNest)
                {
                    platform.GetComponent<SerengNest>().serengManager = this;
                }
            }
        }

        public void DestroyNest()
        {
            currentOwlsNestDestroyed++;
            // Equality fires the achievement once, on the fifth nest; later nests count past it
            // without firing again.
            if (currentOwlsNestDestroyed == owlsNestToDestroy)
            {
                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.WERE_OWL_EXTERMINATORS);
            }
        }

        public override void PlayerFall()
        {
            RingingBell();
        }

        // Update is called once per frame
        protected void Update()
        {
            if (!gameManager.Intro && isActive)
            {
                if (edgeStop.Over())
                {
                    float nextY;
                    float curY;
                    // Height before and after advancing movingTime; their difference is this
                    // frame's step. At movingTime 15 the height is 10.8 and at 30 it is 21.6, so
                    // the step is positive on the way up and negative on the way back.
                    nextY = -movingAmplitude * Mathf.Cos(2 * Mathf.PI / movingPeriod * movingTime) + movingAmplitude;
                    movingTime += Time.deltaTime;
                    curY = -movingAmplitude * Mathf.Cos(2 * Mathf.PI / movingPeriod * movingTime) + movingAmplitude;
                    foreach (var obj in movingObjects)
                    {
                        if (obj != null)
                    {
                        obj.transform.position += new Vector3(0, curY - nextY, 0);
                    }
                    }
                    foreach (var obj in movingParrallaxs)
                    {
                        // Parallax layers move by step * (1 - amplitude / movingAmplitude):
                        // amplitude 0 follows the scenery fully, amplitude 10.8 stays in place.
                        obj.transform.position += new Vector3(0, curY - nextY, 0) - new Vector3(0, curY - nextY, 0) / movingAmplitude * obj.amplitude;
                    }
                    movingPos += new Vector3(0, curY - nextY, 0);
                    // Within 1% of either end of the swing a pause starts; stopDown keeps the same
                    // end from retriggering in the frames still inside that band once the pause is
                    // over.
                    if (-Mathf.Cos(2 * Mathf.PI / movingPeriod * movingTime) > 0.99f && !stopDown)
                    {
                        edgeStop.Reset();
                        stopDown = true;
                    }
                    else if (-Mathf.Cos(2 * Mathf.PI / movingPeriod * movingTime) < -0.99f && stopDown)
                    {
                        edgeStop.Reset();
                        stopDown = false;
                    }
                    spawnedOwl = false;
                }
            else
                {
                    edgeStop.Update(Time.deltaTime);
                    // The flock appears when less than one unit of the pause remains, once per
                    // pause.
                    if (!spawnedOwl && edgeStop.Remain() < 1)
                    {
                        int direction = 0;
                        if(stopDown)
                    {
                            direction = -1;
                    }
                    else
                    {
                            direction = 1;
                        }
                        // After the top pause direction is -1, so the flock starts at (-10,
                        // movingPos.y + 5.4); after the bottom pause it starts at (10, movingPos.y
                        // - 5.4).
                        SpawnBGOwls(new Vector3(direction * 10, movingPos.y - direction * 5.4f, 0), stopDown);
                        spawnedOwl = true;
                    }
                }


            }
            // Runs even during the intro or while inactive, so the camera always holds the current
            // shift.
            if (Camera.main.GetComponent<MovingCamera>() != null)
            {
                Camera.main.GetComponent<MovingCamera>().movingPos = movingPos;
            }
        }

        void FixedUpdate()
        {
            // The ring stays on until its animation length has elapsed, then its object is
            // switched off.
            if (ringing)
            {
                ringingTimer.Update(Time.deltaTime);
                if (ringingTimer.Over())
                {
                    ringing = false;
                    killring.SetActive(false);
                }
            }
            // Destroyed platforms are skipped; each live one compares itself with the camera's
            // movingPos.
            foreach (var platform in platforms)
            {
                if (platform != null)
                {
                    platform.CheckIsOnCamera();
                }
            }

            // The flock drifts by (-5, 2.5) * owlsDirection per second until owlsMovingTimer is
            // Over; once Destroy takes effect Unity's null check sees the field as null and this
            // block stops.
            if(currentflyingOwls != null)
            {
                owlsMovingTimer.Update(Time.deltaTime);
                if (owlsMovingTimer.Over())
                {
                    Destroy(currentflyingOwls);
                }
                else
                {
                    currentflyingOwls.transform.position += new Vector3(-5 * owlsDirection, 2.5f * owlsDirection, 0) * Time.deltaTime;
                }
            }
        }

        public void RingingBell()
        {
            // Restarted non-looping on every call, so a second fall while ringing replays the
            // animation and restarts the timer.
            killring.GetComponent<SkeletonAnimation>().ResetAnimation(true);
            killring.GetComponent<SkeletonAnimation>().loop = false;
            killring.GetComponent<SkeletonAnimation>().AnimationName = "killring";
            ringing = true;
            ringingTimer.Reset();
            killring.SetActive(true);
        }

        public void SpawnBGOwls(Vector3 position, bool down)
        {
            // Each call replaces currentflyingOwls, so only the newest flock is moved and
            // destroyed. down true plays going_up with owlsDirection -1, a velocity of (5, -2.5);
            // down false plays going_down at (-5, 2.5).
            currentflyingOwls = Instantiate(flyingOwlsPrefab);
            currentflyingOwls.transform.position = position;

            SoundManager.PlayOneShot(flyingBirdsEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
            if (down)
            {
                currentflyingOwls.GetComponent<SkeletonAnimation>().AnimationName = "going_up";
                owlsDirection = -1;
            }
            else
            {
                currentflyingOwls.GetComponent<SkeletonAnimation>().AnimationName = "going_down";
                owlsDirection = 1;
            }
            owlsMovingTimer.Reset();
        }
    }
}
