/*
 * Owns the pipes that are its direct children and fires them either all at once through Splash or,
 * on its own timer, a few at random. FixedUpdate skips when there is no gameManager, during the
 * intro, or while inactive. timingSplash disables the timed shots even though the timer keeps
 * advancing.
 */
using UnityEngine;
using FMODUnity;

namespace Splash
{
    public class PipeManager : LevelGimmick
    {
        Pipe[] m_PipeArray;

        [EventRef]
        [SerializeField] string alarmEvent;

        Chronometer splashTimer = new Chronometer(10, 20f);
        public bool timingSplash = true;


        // Use this for initialization
        protected override void Start() {
            base.Start();
            m_PipeArray = new Pipe[transform.childCount];
            for (int i = 0; i < m_PipeArray.Length; ++i)
            {
                m_PipeArray[i] = transform.GetChild(i).GetComponent<Pipe>();
            }
        }

        public void Splash() {
            // Unlike the timed shot, this fires every pipe and leaves the camera alone.
            SoundManager.PlayOneShot(alarmEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE);
            for(int i = 0; i < m_PipeArray.Length ; ++i) {
                m_PipeArray[i].BeginSplash();
            }
        }

        void FixedUpdate()
        {
            if (gameManager == null || gameManager.Intro || !isActive)
                return;
            splashTimer.Update(Time.deltaTime);
            if (splashTimer.Over() && timingSplash) {
                SoundManager.PlayOneShot(alarmEvent, Vector3.zero, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE);
                // Camera.main must carry a ZoomingCamera, or this call throws.
                Camera.main.GetComponent<ZoomingCamera>().ResetUnFocusTimer();
                // The integer form of Random.Range(1, 4) returns 1 to 3 and is redrawn at each
                // check. The first pipe always fires, a second fires with chance 2/3, and after
                // that a third with chance 1/3.
                for (int i = 0; i < Random.Range(1, 4); i++) {
                    // Any pipe can be picked here, and the same pipe can be picked twice.
                    int rdm = Random.Range(0, m_PipeArray.Length);
                    // Picking a pipe that is already alerting or shooting restarts it from ALERT.
                    m_PipeArray[rdm].BeginSplash();
                }
                splashTimer.Reset();
            }
        }
    }
}
