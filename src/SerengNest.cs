/*
 * A nest platform that carries a group of tiny owls and collapses after a player steps on it. The
 * first foot to enter starts a wobble timer and reports to SerengManager through DestroyNest. When
 * the wobble ends, FixedUpdate removes the physics body and collider, releases the feet standing
 * on it, frees each owl and plays the breaking animation; a second timer then hides the mesh. Once
 * the broken nest is more than 6 units from the camera's movingPos, CheckIsOnCamera rebuilds it
 * with a fresh owl group.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

namespace Splash
{
    public class SerengNest : SerengPlatform
    {
        [SerializeField] private GameObject tinyOwlsPrefab;

        /// <summary>
        /// The nest moves through wobbly, breaking and broken in that order; while any is set, a
        /// new foot does not restart the sequence.
        /// </summary>
        Chronometer wobblyTimer = new Chronometer(-1, 1);
        bool breaking = false;
        Chronometer breakingTimer = new Chronometer(-1, 1);
        bool broken = false;
        bool wobbly = false;

        /// <summary>
        /// Feet touching the nest, one entry each.
        /// </summary>
        List<Foot> footList = new List<Foot>();

        [FMODUnity.EventRef]
        [SerializeField] string fallingEvent;

        public SerengManager serengManager;

        protected override void Start()
        {
            // The owl group is expected as child 0; its own children carry SerengTinyOwl and are
            // freed when the nest breaks.
            GameObject owl = Instantiate(tinyOwlsPrefab);
            owl.transform.parent = transform;
            owl.transform.localPosition = Vector3.zero;
            base.Start();
        }

        public override void CheckIsOnCamera()
        {
            // Replaces the base check, so the collider is not toggled by visibility here; with the
            // camera at y 0, a broken nest at y 7 respawns since 0 + 6 < 7.
            if (zCamera.movingPos.y + 6 < transform.position.y || zCamera.movingPos.y - 6 > transform.position.y)
            {
                if (broken)
                {
                    // Restores what FixedUpdate removed or disabled, with the Rigidbody2D added
                    // back as kinematic.
                    Rigidbody2D rigidBody = gameObject.AddComponent<Rigidbody2D>();
                    rigidBody.isKinematic = true;
                    GetComponent<PlatformEffector2D>().enabled = true;
                    GetComponent<BoxCollider2D>().enabled = true;
                    GetComponent<MeshRenderer>().enabled = true;
                    broken = false;
                    // Destroy is deferred to the end of the frame, so the new group added below
                    // becomes child 0 once the old one is gone.
                    Destroy(transform.GetChild(0).gameObject);
                    GetComponent<SkeletonAnimation>().loop = true;
                    GetComponent<SkeletonAnimation>().AnimationName = "idle";

                    GameObject owl = Instantiate(tinyOwlsPrefab);
                    owl.transform.parent = transform;
                    owl.transform.localPosition = Vector3.zero;
                }

            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (wobbly)
            {
                wobblyTimer.Update(Time.deltaTime);
                if (wobblyTimer.Over())
                {
                    SoundManager.PlayOneShot(fallingEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1);
                    wobbly = false;
                    breaking = true;
                    breakingTimer.Reset();
                    Destroy(GetComponent<Rigidbody2D>());
                    GetComponent<PlatformEffector2D>().enabled = false;
                    GetComponent<BoxCollider2D>().enabled = false;
                    GetComponent<SkeletonAnimation>().loop = false;
                    GetComponent<SkeletonAnimation>().AnimationName = "breaking";

                    // Each tracked foot's counter drops by one, matching its single entry in
                    // footList.
                    foreach (var foot in footList)
                    {
                        foot.foot--;
                    }
                    footList.Clear();

                    // Runs backwards because FreeOwl detaches each owl from its parent, which
                    // shrinks childCount and shifts later indices.
                    for (int i = transform.GetChild(0).childCount - 1; i >= 0; --i)
                    {
                        transform.GetChild(0).GetChild(i).GetComponent<SerengTinyOwl>().FreeOwl();
                    }
                }
            }
            // Only after breakingTimer is Over is the mesh hidden and the nest marked broken,
            // which lets CheckIsOnCamera rebuild it.
            if (breaking)
            {
                breakingTimer.Update(Time.deltaTime);
                if (breakingTimer.Over() )
                {
                    GetComponent<MeshRenderer>().enabled = false;
                    broken = true;
                    breaking = false;
                }
            }

        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.gameObject.GetComponent<Foot>() != null)
            {
                // Only an intact nest reacts, so DestroyNest is reported once per collapse.
                if (!wobbly && !breaking && !broken)
                {
                    serengManager.DestroyNest();
                    wobbly = true;
                    wobblyTimer.Reset();
                    GetComponent<SkeletonAnimation>().AnimationName = "wobbly";
                }
                // Feet are tracked even during the wobble, so one that lands then is also released
                // when the nest breaks.
                if(!footList.Contains(collider.gameObject.GetComponent<Foot>()))
                {
                    footList.Add(collider.gameObject.GetComponent<Foot>());
                }
            }
        }
        void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.gameObject.GetComponent<Foot>() != null && footList.Contains(collider.gameObject.GetComponent<Foot>()))
            {
                footList.Remove(collider.gameObject.GetComponent<Foot>());
            }
        }
    }
}
