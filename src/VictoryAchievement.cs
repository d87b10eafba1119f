/*
 * Displays one achievement badge. Start turns the achievement value into an index into
 * achievementImgs and achievementTitles, shrinks long titles to fit and refreshes the text
 * outline. achievementTitles starts with English defaults, but it is static, so the first
 * UpdateLanguage call replaces it with localized uppercase titles for every badge.
 * achievementScore is a static table in the same index order and is not read here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Splash
{
    public class VictoryAchievement : MonoBehaviour, ILanguageUpdater
    {
        public Achievement achivement;
        /// <summary>
        /// One score per achievement index. The two static tables and the localized list each hold
        /// 29 entries and must stay aligned; the inline numbers mark indices 13 and 15.
        /// </summary>
        public static int[] achievementScore = new int[]
        {
            100,
            100,
            100,
            100,
            100,
            100,
            100,
            200,
            10,
            100,
            10,
            200,
            10,
            50,// 13
            10,
            50, // 15
            100,
            100,
            100,
            100,
            10,
            10,
            20,
            10,
            100,
            200,
            150,
            100,
            10
        };

        /// <summary>
        /// Overwritten by UpdateLanguage, so these English strings show only until it first runs.
        /// </summary>
        public static string[] achievementTitles = new string[]
        {
            "DAREDEVIL",
            "PRESS X TO WIN",
            "AIRHEART",
            "GROUNDED",
            "CAMERA SHY",
            "ITEM MADMAN",
            "DRY SPELL",
            "POUNDING IT",
            "GOLD STAR",
            "SUPER SOAKED",
            "TWITCHY FINGERS",
            "DAT GUY",
            "RIGGED",
            "PURIST",
            "DIAMOND CRAP",
            "SO CLOSE",
            "MEGAMAN",
            "BOMBERMAN",
            "SNIPER ELITE",
            "BUBBLE BOOBLE",
            "SUICIDE BOMBER",
            "USE YOUR SUPER!!!",
            "AVERAGE MAN",
            "FOR HONOR",
            "PUNCH OUT",
            "EXPEDITIVE",
            "WHACK-A-MOLE",
            "MISTER FREEZE",
            "AVALANCHE'D"
        };
        public Sprite[] achievementImgs;
        SpriteRenderer achievementRenderer;
        TextMesh achievementTextMesh;

        /// <summary>
        /// Titles longer than this many characters get a smaller character size.
        /// </summary>
        const int maxTextLength = 17;

        void Start()
        {
            achievementRenderer = transform.Find("AchievementImage").GetComponent<SpriteRenderer>();
            achievementTextMesh = transform.Find("AchievementText").GetComponent<TextMesh>();

            // Localizing before reading the title means the text comes from the current language,
            // not the English defaults.
            UpdateLanguage();
            achievementTextMesh.text = achievementTitles[(int)achivement].ToUpper();
            if (achievementTextMesh.text.Length > maxTextLength)
            {
                // Size scales by 17 divided by the length, so the text takes about the width of 17
                // characters; a 23-character title gets 17/23, about 0.74, of the size.
                achievementTextMesh.characterSize = achievementTextMesh.characterSize * maxTextLength / achievementTextMesh.text.Length;
            }
            // Outlines are rebuilt after the final text and size are set.
            TextOutline.UpdateOutlines(achievementTextMesh);

            achievementRenderer.sprite = achievementImgs[(int)achivement];
        }

        /// <summary>
        /// Rebuilds the static title table from TextLanguages in achievement order. It replaces the
        /// array only, so text already on a badge stays until it is set again.
        /// </summary>
        public void UpdateLanguage()
        {
            achievementTitles = new string[]
            {
                SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.daredevil).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.super_win).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.airheart).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.grounded).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.camera_shy).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.item_madman).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.dry_spell).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.pounding_it).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.gold_star).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.super_soaked).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.twitchy_fingers).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.dat_guy).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.rigged).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.purist).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.diamond_crap).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.so_close).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.mega_man).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.bomber_man).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.sniper_elite).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.bubble_bobble).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.suicide_bomber).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.use_your_super).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.avrage_man).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.for_honor).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.punch_out).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.expeditive).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.whackamole).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.mister_freeze).ToUpper(),
                 SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.avalanched).ToUpper()
            };
        }
    }
}
