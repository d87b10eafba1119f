/*
 * Loads a JSON table of interface text from StreamingAssets, keyed first by Language name and then
 * by TextCode name, and returns words in the language saved in PlayerPrefs. Changing the language
 * saves it and refreshes every MenuEntry. Chronometer is a separate countdown timer that runs from
 * a set time toward zero and reports elapsed progress against its period.
 */
using System;
using UnityEngine;
using System.IO;
using SimpleJSON;
using System.Text;

namespace Splash
{

    [CreateAssetMenu(fileName = "TextLanguages", menuName = "Singleton/TextLanguages")]
    public class TextLanguages : SingletonScriptableObject<TextLanguages>
    {
        public Language currentLanguage;

        [SerializeField] string jsonFilename;

        JSONNode jsonObject;

        /// <summary>
        /// Init must run before GetWord. If the file cannot be read, jsonObject stays null and
        /// every GetWord call returns an empty string.
        /// </summary>
        public override void Init()
        {
            this.jsonFilename = Application.streamingAssetsPath + "/Splash Blast Panic - Languages - Words.json";

            // LENGTH serves as the default when nothing is saved, so the first run stores and
            // applies ENG.
            this.currentLanguage = (Language)PlayerPrefs.GetInt("language", (int)Language.LENGTH);
            if (currentLanguage == Language.LENGTH)
            {
                SetCurrentLanguage(Language.ENG);
            }

            var fileContents = string.Empty;
            try
            {
                string line;
                using (StreamReader sr = new StreamReader(jsonFilename, Encoding.UTF8))
                {
                    // Lines are joined without newlines, which does not affect the JSON.
                    do
                    {
                        line = sr.ReadLine();
                        if (line != null) { fileContents += line; }
                    } while (line != null);
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                Debug.Log("{0}\n" + e.Message);
            }

            if (!string.IsNullOrEmpty(fileContents))
            {

                var obj = SimpleJSON.JSON.Parse(fileContents);
                jsonObject = obj;

                Debug.Log("Text Languages loaded");
            }
        }

        public string GetWordWithLanguage(TextCode textCode, Language language)
        {
            // Indexes by language and then by code with none of GetWord's null checks, so
            // jsonObject must already be loaded.
            return jsonObject[language.ToString()][textCode.ToString()];
        }

        public void SetCurrentLanguage(Language newLanguage)
        {            
            this.currentLanguage = newLanguage;
            PlayerPrefs.SetInt("language", (int)currentLanguage);
            
            // Only MenuEntry objects found by FindObjectsOfType are refreshed, and that call skips
            // inactive objects.
            var items = FindObjectsOfType<MenuEntry>();
            foreach (var item in items)
            {
                item.UpdateLanguage();
            }
        }

        public string GetWord(TextCode textCode)
        {
            if (jsonObject == null)
            {
                Debug.LogError("Language is null");
                return string.Empty;
            }
            if (jsonObject[this.currentLanguage.ToString()] == null)
            {
                Debug.LogError("Eroor no json for Language: " + currentLanguage.ToString());
                return string.Empty;
            }
            if (jsonObject[this.currentLanguage.ToString()][textCode.ToString()] == null)
            {
                Debug.LogError("Error json for Language: " + currentLanguage.ToString() + " does not contain: " + textCode.ToString());
                return string.Empty;
            }
            return jsonObject[this.currentLanguage.ToString()][textCode.ToString()];
        }

        public string LocalizeAnimName(string anim)
        {
            return anim;
        }

    } 

    /// <summary>
    /// time counts down toward zero, while period is the full length that Reset restores. A
    /// negative time means the timer is stopped or finished.
    /// </summary>
    [Serializable]
    public class Chronometer
    {
        public float period;
        public float time;

        public Chronometer(float initialTime, float constPeriod)
        {
            this.period = constPeriod;
            this.time = initialTime;
        }

        public void Update(float deltaTime)
        {
            // Stops subtracting once time has gone below zero, so it ends at most one deltaTime
            // under zero: 0.05 minus 0.1 leaves -0.05.
            if (this.time >= 0)
            {
                this.time -= deltaTime;
            }
        }

        public bool Over()
        {
            return this.time <= 0;
        }

        public void SetPeriod(float newPeriod)
        {
            // A period shorter than the time left stops the timer instead of shortening the run.
            if (newPeriod < this.time)
            {
                this.time = -1;
            }
            this.period = newPeriod;
        }


        public void Reset()
        {
            this.time = period;
        }


        public void Stop()
        {
            this.time = -1;
        }

        public float Current()
        {
            // Fraction of the period elapsed, clamped to 0..1: period 2 with 0.5 left gives 0.75.
            // period must be non-zero.
            float cur = (this.period - this.time) / this.period;
            if (cur < 0)
            {
                cur = 0;
            }
            if (cur > 1)
            {
                cur = 1;
            }
            return cur;
        }

        public float CurrentTime()
        {
            // Elapsed time without clamping, so after Stop with period 2 it gives 3.
            return this.period - this.time;
        }

        public float Remain()
        {
            // Raw time left, which is negative once the timer has finished or been stopped.
            return time;
        }
    }
}
