/*
 * Loads the stage stored in the shared game data in the background once StartLoading is called,
 * and holds activation until Update sees the load nearly complete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Splash
{
    public class LoadingScreen : MonoBehaviour
    {
        MenuDataManager menuDataManager;

        AsyncOperation async;
        void Start()
        {
            menuDataManager = GameObject.Find("GameData").GetComponent<MenuDataManager>();
        }

        /// <summary>
        /// Relies on Start having found MenuDataManager.
        /// </summary>
        public void StartLoading()
        {
            StartCoroutine(load());
        }

        IEnumerator load()
        {
            async = SceneManager.LoadSceneAsync(menuDataManager.gameData.stage);
            async.allowSceneActivation = false;

            yield return async;
        }

        void FixedUpdate()
        {
            SingletonScriptableObject<SoundManager>.Instance.FlushEmptySoundInstances();
        }

        void Update()
        {
            if (async != null && async.progress > 0.8f)
            {
                // Progress above 0.8 means only activation is left; the object named InControl is
                // destroyed just before activating.
                Destroy(GameObject.Find("InControl"));
                async.allowSceneActivation = true;
            }
        }
    }
}
