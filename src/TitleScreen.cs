/*
 * Runs the intro sequence and the title screen. Up to three intro animations play in turn, a short
 * delay with a white image follows, and then the title animation and press-start prompt appear.
 * Start begins loading the menu scene in the background with activation held back. On the title
 * screen a start press shows the loading widget and starts GlobalConfig's load coroutine, and the
 * menu scene activates once GlobalConfig no longer reports loading.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Splash
{
    public class TitleScreen : MonoBehaviour
    {
        /// <summary>
        /// Values double as indices into introAnim: 0 to 2 are the intro animations and 3 is the
        /// title animation. DELAY_TITLE comes after them, so the default branch in Update covers
        /// only the intros.
        /// </summary>
        enum IntroState
        {
            INTRO1,
            INTRO2,
            INTRO3,
            TITLE_SCREEN,
            DELAY_TITLE
        }

        [SerializeField]
        GameObject whiteImg;
        [SerializeField]
        SpriteRenderer pressStartButton;

        IntroState state = 0;
        bool played = false;

        AsyncOperation async;

        bool loading = false;

        const int frame_hidden_period = 2;

        [SerializeField]
        Spine.Unity.SkeletonAnimation[] introAnim = new Spine.Unity.SkeletonAnimation[4];

        /// <summary>
        /// Gates the one-time title jingle, which plays once this runs out.
        /// </summary>
        Chronometer delayJingleTimer = new Chronometer(1f, 1f);
        Chronometer introTimer = new Chronometer(-1f, 0f);
        Chronometer delayTimer = new Chronometer(-1f, 0.5f);

        void Start()
        {
            Singleton<SplashInputManager>.Instance.InitControllers();

            // Only the first intro animation starts active; the others are enabled as the sequence
            // reaches them.
            foreach (var item in introAnim)
            {
                if (item != introAnim[0])
                    item.gameObject.SetActive(false);
            }

            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Intro", 0.5f);

            StartCoroutine(load());

            // Each intro step lasts as long as its animation's intro1 clip.
            introTimer.period = introAnim[0].GetAnimDuration("intro1");
            introTimer.Reset();
        }

        IEnumerator load()
        {
            async = SceneManager.LoadSceneAsync("NewMenu");
            async.allowSceneActivation = false;

            yield return async;
        }

        void FixedUpdate()
        {
        }

        void Update()
        {
            // Checked every frame in any state; loading is set by a start press on the title
            // screen.
            if (loading && !SingletonScriptableObject<GlobalConfig>.Instance.loading)
            {
                async.allowSceneActivation = true;
            }

            bool startPressed = Singleton<SplashInputManager>.Instance.GetButton(PlayerNumber.ALL, SplashInputManager.ButtonAction.START, SplashInputManager.ButtonStatus.WAS_PRESSED);

            // A start press from any player or the KMConfirm input button counts.
            startPressed = startPressed || Input.GetButtonDown("KMConfirm");

            switch (state)
            {
                case IntroState.TITLE_SCREEN:

                    delayJingleTimer.Update(Time.deltaTime);

                    if (delayJingleTimer.Over() && !played)
                    {
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.SBP_TITLE);
                        played = true;
                    }

                    // Checking loading stops a second press from starting the loading
                    // again.
                    if (startPressed && !loading)
                    {
                        SingletonScriptableObject<SoundManager>.Instance.PlaySound(SoundManager.GUISound.CONFIRM);

                        Singleton<LoadingWidget>.Instance.EnableLoading(SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.loading).ToUpper() + "...");
                        StartCoroutine(SingletonScriptableObject<GlobalConfig>.Instance.LoadCoroutine());
                        loading = true;

                        foreach (var item in introAnim)
                        {
                            item.gameObject.SetActive(false);
                        }

                        pressStartButton.gameObject.SetActive(false);
                    }
                    break;

                case IntroState.DELAY_TITLE:
                    delayTimer.Update(Time.deltaTime);
                    if (delayTimer.Over())
                        SwitchToTitleScreen();
                    break;

                default:
                    introTimer.Update(Time.deltaTime);

                    // When an intro animation finishes, the sequence moves to the next one. After
                    // the last, it goes to DELAY_TITLE with the white image shown instead of
                    // entering TITLE_SCREEN directly.
                    if (introTimer.Over())
                    {
                        state++;
                        if (state == IntroState.TITLE_SCREEN)
                        {
                            state = IntroState.DELAY_TITLE;
                            delayTimer.Reset();
                            whiteImg.SetActive(true);
                        }
                        else
                        {
                            introTimer.period = introAnim[(int)state].GetAnimDuration("intro1");
                            introTimer.Reset();
                            introAnim[(int)state].AnimationName = "intro1";
                            introAnim[(int)state].gameObject.SetActive(true);
                        }
                    }
                    else if (state == IntroState.INTRO1 && introTimer.time < 0.5f)
                    {
                        state++;
                        introTimer.period = introAnim[(int)state].GetAnimDuration("intro1");
                        introTimer.Reset();
                        introAnim[(int)state].AnimationName = "intro1";
                        introAnim[(int)state].gameObject.SetActive(true);
                    }

                    // A start press during any intro animation jumps to the title screen and skips
                    // the delay.
                    if (startPressed)
                    {
                        SwitchToTitleScreen();
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows the title animation from its start at the TITLE_SCREEN index and hides the
        /// animation just below it. Also moves the music parameters from intro to title and shows
        /// the press-start prompt.
        /// </summary>
        void SwitchToTitleScreen()
        {
            state = IntroState.TITLE_SCREEN;

            introAnim[(int)state].ResetAnimation();
            introAnim[(int)state].AnimationName = "titlescreen";
            introAnim[(int)state].gameObject.SetActive(true);

            introAnim[(int)state - 1].gameObject.SetActive(false);

            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Intro", 0f);
            SingletonScriptableObject<MusicManager>.Instance.SetParameter("Transition Title", 0.5f);

            pressStartButton.gameObject.SetActive(true);
        }
    }
}
