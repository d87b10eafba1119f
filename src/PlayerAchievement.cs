/*
 * Tracks one player's match statistics and, at match end, awards titles by comparing them with
 * every other player's tracker. FixedUpdate builds air, ground and off-camera streaks, watches
 * opponents' super mode to count supers survived, and keeps the late-lead flag. Other gameplay
 * code raises the public counters and calls isInAir, isOutCamera, catchAnItem and AddSuperKill.
 * EndGameCheck should run once after play ends, when every tracker in
 * gameManager.playerAchievements holds its final values. Start must run before FixedUpdate or
 * AddSuperKill, since both read gameManager and pChar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Splash
{
    public class PlayerAchievement : MonoBehaviour
    {

        /// <summary>
        /// Titles awarded to this player. Start empties the list and only EndGameCheck fills it.
        /// That method appends without clearing, so calling it again adds the same titles a second
        /// time.
        /// </summary>
        public List<Achievement> achievements;
        private GameManager gameManager;
        private PlayerCharacter pChar;

        // InAir
        public float inAirValidationTime = 10f;
        /// <summary>
        /// Longest air streak in seconds. It is written only once a streak passes
        /// inAirValidationTime, so it stays 0 while every streak is shorter. Other players'
        /// EndGameCheck reads it.
        /// </summary>
        public float maxInAir;
        private bool inAir = false;
        /// <summary>
        /// Length of the air streak now running. It drops to 0 on any counted frame spent on the
        /// ground.
        /// </summary>
        private float currentInAirTime;

        // OutCamera
        public float outCameraValidationTime = 5f;
        /// <summary>
        /// Longest off-camera streak, recorded only past outCameraValidationTime, the same way as
        /// maxInAir.
        /// </summary>
        public float maxOutCamera;
        private bool outCamera = false;
        private float currentOutCameraTime;

        // Ground
        public float groundValidationTime = 10f;
        /// <summary>
        /// Longest ground streak, recorded only past groundValidationTime.
        /// </summary>
        public float maxOnGround;
        /// <summary>
        /// The ground streak now running. It drops to 0 on any counted frame spent in the air.
        /// </summary>
        private float currentGroundTime;

        // Item
        private const int itemValidationNmb = 5;
        /// <summary>
        /// Raised by catchAnItem. It decides ITEMMADMAN, and a value of zero gives PURIST when
        /// items are enabled.
        /// </summary>
        public int currentItemNumber;

        // Stomp
        private const int stompValidationNmb = 5;
        /// <summary>
        /// Public counter that other code raises. It decides POUNDINGIT once it reaches 5 and no
        /// opponent has more.
        /// </summary>
        public int currentStompNumber;

        // Twitchy fingers
        private const float twitchyRatioValidation = 0.85f;

        // Dat Guy
        private const int datRatioValidation = 10;

        // Rigged
        private const float riggedRatioValidation = 0.25f;


        // Destructor OnTheSameTime
        private const int superKillValidation = 3;
        /// <summary>
        /// Super kills over the whole match, compared with the other players for SUPERWIN.
        /// </summary>
        public int currentSuperNumber;
        /// <summary>
        /// Nothing in this class resets it. DESTRUCTOR fires only at the moment it equals
        /// superKillValidation.
        /// </summary>
        public int superAtTheSameTime;

        /// <summary>
        /// Summed over all present trackers to form the match total that the DRYSPELL and
        /// SUPERSOAKED shares use.
        /// </summary>
        public int wataHit;
        /// <summary>
        /// Taken out of the total when the 3- and 4-player against-ratio is computed.
        /// </summary>
        public int playerShot;

        private const float dryRatio = 0.2f;
        private const float wetRatio = 0.8f;

        // Survivor

        public bool minuteFirst = false; // in minutefirst
        /// <summary>
        /// Sixty-second window used in three places: the late-lead rule in both modes, the
        /// lead-loss allowance in Stock, and the EXPEDITIVE survival-time check.
        /// </summary>
        private const float soCloseValidationTime = 60f; // the nb of second
        /// <summary>
        /// Seconds spent not leading since the last Stock-mode step in which this player led alone.
        /// It grows only while minuteFirst is set.
        /// </summary>
        private float lastFirst = 0;

        /// <summary>
        /// This flag, killedSuperMode and superPlayerNumber follow one opponent's super-mode
        /// episode at a time.
        /// </summary>
        private bool wasSuperMode = false;
        private bool killedSuperMode = false;
        /// <summary>
        /// Opponent super-mode episodes that ended without this player respawning during them.
        /// DAREDEVIL needs 3.
        /// </summary>
        public int currentSurvivalSuper;
        private const int survivalSuperValidation = 3;
        /// <summary>
        /// The followed opponent's 1-based player number, or 0 when no opponent is followed.
        /// </summary>
        private int superPlayerNumber = 0;

        // Class Kill
        public int stompKill;
        public int megaKill;
        private const int megaMinimun = 2;
        public int bomberKill;
        private const int bomberMinimum = 2;
        public int sniperKill;
        private const int sniperMinimum = 2;
        public int bubbleKill;
        private const int bubbleMinimum = 2;
        public int punchKill;
        private const int punchMinimum = 3;
        /// <summary>
        /// Arcade games need only one punch kill for PUNCHOUT instead of three.
        /// </summary>
        private const int punchMinimumArcade = 1;
        public int iceyKill;
        private const int iceyMinimum = 2;

        /// <summary>
        /// WHACK_A_MOLE needs stompKill to equal this value and be nonzero, meaning every kill was
        /// a stomp kill.
        /// </summary>
        public int totalKill;

        /// <summary>
        /// Any nonzero count qualifies for SUICIDEBOMBER unless another player has a higher count.
        /// suicideIceyFall works the same way for AVALANCHED.
        /// </summary>
        public int suicideBombFall;
        public int suicideIceyFall;

        /// <summary>
        /// FCKINGX needs this flag set and superUse still 0 when the match ends.
        /// </summary>
        public bool couldUseSuper = false;
        public int superUse;

        /// <summary>
        /// Looks up the scene object named GameManager and the PlayerCharacter on this same object.
        /// Every other method depends on both.
        /// </summary>
        void Start()
        {
            achievements = new List<Achievement>();
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            pChar = GetComponent<PlayerCharacter>();
        }

        public void AddSuperKill()
        {
            currentSuperNumber++;
            superAtTheSameTime++;

            // playerNumber is 1-based, so it is reduced by one to index the per-player arrays.
            // Players flagged in gameData.ia never unlock the global achievement. Because the test
            // is equality, it fires once when the count reaches 3 and not again at 4.
            if(superAtTheSameTime == superKillValidation && !gameManager.gameData.ia[((int)pChar.playerNumber)-1])
            {
                SingletonScriptableObject<AchievementSystem>.Instance.ActivateAchievement(GlobalAchievement.DESTRUCTOR);
            }
        }

        /// <summary>
        /// isInAir and isOutCamera only store the flag. FixedUpdate does the streak timing.
        /// </summary>
        public void isInAir(bool inAir)
        {
            this.inAir = inAir;
        }

        public void isOutCamera(bool outCamera)
        {
            this.outCamera = outCamera;
        }


        public void catchAnItem()
        {
            currentItemNumber++;
        }

        /// <summary>
        /// Works in three phases. First it sets flags from this player's own thresholds. Next it
        /// clears a flag whenever another present player beats this one. Finally it applies the
        /// arcade overrides and appends titles in a fixed order. Comparisons use strictly greater,
        /// so tied players share a title.
        /// </summary>
        public void EndGameCheck()
        {
            // A Time-mode late lead never advances lastFirst, so it always survives here. In Stock
            // it survives only if less than 60 seconds of not leading have built up since the
            // player last led alone.
            if (minuteFirst)
                minuteFirst = lastFirst < soCloseValidationTime;

            /// INIT
            bool megaKillGood = megaKill >= megaMinimun;
            bool bomberKillGood = bomberKill >= bomberMinimum;
            bool sniperKillGood = sniperKill >= sniperMinimum;
            bool bubbleKillGood = bubbleKill >= bubbleMinimum;
            bool bombSuicide = suicideBombFall > 0;
            bool punchKillGood = punchKill >= punchMinimum;

           // Arcade matches lower the punch threshold before the comparisons below.
           if (gameManager is ArcadeGameManager)
            {
              punchKillGood = punchKill >= punchMinimumArcade;
            }

            bool softClass = false;
            bool stompClass = false;
            bool iceyKillGood = iceyKill >= iceyMinimum;
            bool iceySuicide = suicideIceyFall > 0;

            /// INIT SOFT CLASS
            bool pure = false;

            /// INIT CHECK DIFFERENT 
            bool datNumber = true;
            bool inAirChec = true;
            bool groundChecker = true;
            bool itemMan = true;
            bool stompChecker = true;
            bool outCameraChecker = true;
            bool twitchyChecker = true;
            bool superChecker = true;

            /// INIT CHECK

            float playerTwitchy = 1 - ((float)gameManager.autoAimWataStat[((int)pChar.playerNumber) - 1, 2] / (float)gameManager.autoAimWataStat[((int)pChar.playerNumber) - 1, 0]);
            int playerDatCount = 0;
            // Score for DATGUY and FORHONOR. In Time mode it is kills plus the lives value. In
            // Stock it is kills minus lives lost: stock 5, lives 2, kills 4 gives 4 - 3 = 1.
            if (gameManager.gameData.matchMode == MatchMode.Time)
            {
                playerDatCount = gameManager.kill[((int)pChar.playerNumber) - 1] + gameManager.lives[((int)pChar.playerNumber) - 1];
            }
            else if (gameManager.gameData.matchMode == MatchMode.Stock)
            {
                playerDatCount = gameManager.kill[((int)pChar.playerNumber) - 1] - (gameManager.gameData.stockNumber-gameManager.lives[((int)pChar.playerNumber) - 1]); // we remove the point we lose when we die
                // EXPEDITIVE: this player's team ranks first while this player's timeSurvived is
                // under 60 seconds.
                if (gameManager.GetTeamRank(pChar.teamNumber) == 1 && gameManager.timeSurvived[((int)pChar.playerNumber) - 1] < soCloseValidationTime)
                    softClass = true;
            }

            /// INIT CLASS

            bool drySpell = false;
            bool superSoaked = false;

            /// INIT DRY / WET

            int totalWata = 0;

            // Null trackers are skipped, so the total covers only present players.
            foreach (PlayerAchievement pA in gameManager.playerAchievements)
            {
                if (pA == null) continue;
                totalWata += pA.wataHit;
            }

            // Share of all hits in the match. The against-ratio removes this player's playerShot
            // from the denominator. For example, wataHit 30, total 100 and playerShot 20 give 0.30
            // and 0.375.
            float wataRatio = (float)wataHit / (float)totalWata;
            float wataRatioAgainst = (float)wataHit / (float)(totalWata-playerShot);

            // Zero kills never count as a stomp-only match.
            if (stompKill != 0 && stompKill == totalKill)
                stompClass = true;


            // Thresholds depend on player count. Two players use the plain share for both titles;
            // 3 and 4 use the against-ratio for SUPERSOAKED. Any other count sets neither title.
            if (gameManager.nmbOfPlayers == 2)
            {
                if (wataRatio < 0.44f)
                    drySpell = true;
                if (wataRatio > 0.56f)
                    superSoaked = true;
            }
            else if (gameManager.nmbOfPlayers == 3)
            {
                if (wataRatio < 0.293333f)
                    drySpell = true;
                if (wataRatioAgainst > 0.666f)
                    superSoaked = true;
            }
            else if (gameManager.nmbOfPlayers == 4)
            {
                if (wataRatio < 0.22f)
                    drySpell = true;
                if (wataRatioAgainst > 0.5f)
                    superSoaked = true;
            }

            // Checks every other occupied slot. The own-threshold checks clear flags only inside
            // this loop. With no opponent present, the flags keep their starting value of true.
            for (int i = 0; i < 4; i++)
            {
                if (gameManager.players[i] == null || gameManager.players[i].GetComponent<PlayerCharacter>() == null) continue;

                // Relies on playerAchievements being indexed by slot, the same way as players.
                PlayerAchievement comp = gameManager.playerAchievements[i];

                if (comp == this) continue;

                // This player's value must first reach the minimum, or the title is cleared. After
                // that, any opponent with a strictly larger value clears it. The same pattern
                // repeats for ground, off-camera, items, stomps, twitchy, score and super kills.
                if (maxInAir >= inAirValidationTime)
                {
                    if (comp.maxInAir > maxInAir)
                        inAirChec = false;
                }
                else
                {
                    inAirChec = false;
                }

                if (maxOnGround >= groundValidationTime)
                {
                    if (comp.maxOnGround > maxOnGround)
                        groundChecker = false;
                }
                else
                {
                    groundChecker = false;
                }

                if (maxOutCamera >= outCameraValidationTime)
                {
                    if (comp.maxOutCamera > maxOutCamera)
                        outCameraChecker = false;
                }
                else
                {
                    outCameraChecker = false;
                }

                if(currentItemNumber >= itemValidationNmb)
                {
                    if (comp.currentItemNumber > currentItemNumber)
                        itemMan = false;
                }
                else
                {
                    itemMan = false;
                }

                if (currentStompNumber >= stompValidationNmb)
                {
                    if (comp.currentStompNumber > currentStompNumber)
                        stompChecker = false;
                }
                else
                {
                    stompChecker = false;
                }

                if (playerTwitchy >= twitchyRatioValidation)
                {
                    // The opponent's twitchy value uses the same formula with slot i as the row.
                    float compTwitchy = 1 - ((float)gameManager.autoAimWataStat[i, 2] / (float)gameManager.autoAimWataStat[i, 0]); 

                    if (compTwitchy > playerTwitchy)
                        twitchyChecker = false;
                }
                else
                    twitchyChecker = false;

                if (playerDatCount >= datRatioValidation)
                {
                    int compDatCount = 0;

                    // The opponent's score uses the same mode-dependent formula, with slot i as
                    // the array index.
                    if (gameManager.gameData.matchMode == MatchMode.Time)
                    {
                        compDatCount = gameManager.kill[i] + gameManager.lives[i];
                    }
                    else if (gameManager.gameData.matchMode == MatchMode.Stock)
                    {
                        compDatCount = gameManager.kill[i] - (gameManager.gameData.stockNumber - gameManager.lives[i]); // we remove the point we lose when we die
                    }

                    if (compDatCount > playerDatCount)
                        datNumber = false;
                }
                else
                {
                    datNumber = false;
                }

                if (currentSuperNumber >= superKillValidation)
                {
                    if (comp.currentSuperNumber > currentSuperNumber)
                        superChecker = false;
                }
                else
                {
                    superChecker = false;
                }

                // DRYSPELL goes only to the lowest share: any opponent with a smaller share clears
                // it.
                if(drySpell && (comp.wataHit) / (float)totalWata < wataRatio)
                {
                    drySpell = false;
                }

                // SUPERSOAKED goes only to the highest ratio. In 2-player matches the ratios use
                // the full total. Otherwise each opponent's ratio leaves out that opponent's own
                // playerShot.
                if(superSoaked)
                {
                    if (gameManager.nmbOfPlayers == 2)
                    {
                        if ((comp.wataHit) / (float)totalWata > wataRatio)
                            superSoaked = false;
                    }
                    else if((comp.wataHit / (float)(totalWata - comp.playerShot)) > wataRatioAgainst)
                        superSoaked = false;
                }

                // Kill-class and suicide titles go to whoever has the most, with ties shared, once
                // this player has met the minimum (a nonzero count for suicides).
                if (megaKillGood && comp.megaKill > megaKill)
                    megaKillGood = false;
                if (bomberKillGood && comp.bomberKill > bomberKill)
                    bomberKillGood = false;
                if (sniperKillGood && comp.sniperKill > sniperKill)
                    sniperKillGood = false;
                if(bombSuicide && comp.suicideBombFall > suicideBombFall)
                    bombSuicide = false;
                if (iceySuicide && comp.suicideIceyFall > suicideIceyFall)
                    iceySuicide = false;
                if (iceyKillGood && comp.iceyKill > iceyKill)
                    iceyKillGood = false;
                if (bubbleKillGood && comp.bubbleKill > bubbleKill)
                    bubbleKillGood = false;
                if (punchKillGood && comp.punchKill > punchKill)
                    punchKillGood = false;
            }

            // WE CHECK SEPERATLY IF WE ARE IN ARCADE SO WE DONT GET A HUGE CHUNK OF INCONPREHENSIBLE CODE

            if (gameManager is ArcadeGameManager)
            {
                // Target and corridor arcade stages override the comparative results. Air, ground
                // and off-camera then depend on the streak running at match end rather than the
                // recorded maximum. The other flags are switched off.
                switch (ArcadeManager.instance.arcadeIndex)
                {
                    case ArcadeIndex.SERENG_TARGET:
                    case ArcadeIndex.STORM_TARGET:
                    case ArcadeIndex.MECHANICA_CORRIDOR:
                        datNumber = false;
                        inAirChec = false;
                        groundChecker = currentGroundTime > groundValidationTime;
                        inAirChec = currentInAirTime > inAirValidationTime;
                        itemMan = false;
                        stompChecker = false;
                        softClass = false;
                        twitchyChecker = false;
                        outCameraChecker = currentOutCameraTime > outCameraValidationTime;
                        pure = false;
                        superChecker = false;
                        break;
                }
            }





            // Set after the arcade block, so PURIST still applies on those stages.
            if (gameManager.gameData.itemMode != ItemMode.NONE && currentItemNumber == 0) //if it is zero means no items were taken
                pure = true;

            // Without usePlayData these stay 1 and 0, so the ratio is 0 and RIGGED cannot be
            // given. With it, the denominator is the number of recorded deaths: 2 gimmick deaths
            // out of 6 gives 0.33, which is above 0.25.
            int superPlayerTotalNumber = 1;
            int playerSuicideCaused = 0;
            if (SingletonScriptableObject<GlobalConfig>.Instance.usePlayData)
            {
                superPlayerTotalNumber = 0;
                foreach (DeathStat gd in gameManager.deathStat[((int)pChar.playerNumber) - 1])
                {
                    if (gd.deathType == DeathType.LEVEL_GIMMICK)
                        playerSuicideCaused++;
                    superPlayerTotalNumber++;
                }
            }

            // SOCLOSE in Time mode needs the late lead and a final rank other than first. In Stock
            // it needs the lead kept and zero lives left.
            if (gameManager.gameData.matchMode == MatchMode.Time)
            {
                if (minuteFirst && gameManager.GetRank(pChar.playerNumber) != 1)
                    achievements.Add(Achievement.SOCLOSE);
            }
            else
            {
                if (gameManager.gameData.matchMode == MatchMode.Stock)
                {
                    if (minuteFirst && gameManager.lives[((int)pChar.playerNumber) - 1] == 0)
                        achievements.Add(Achievement.SOCLOSE);
                }
            }

            // Strictly above 0.25, so exactly one gimmick death in four does not qualify.
            if ((float)playerSuicideCaused / (float)superPlayerTotalNumber > riggedRatioValidation)
                achievements.Add(Achievement.RIGGED);

            if (currentSurvivalSuper >= survivalSuperValidation)
                achievements.Add(Achievement.DAREDEVIL);
            if (couldUseSuper && superUse == 0)
                achievements.Add(Achievement.FCKINGX);

            if (datNumber)
                achievements.Add(Achievement.DATGUY);
            // FORHONOR needs a score of -10 or below and does not depend on the DATGUY comparison.
            if (playerDatCount <= -datRatioValidation)
                achievements.Add(Achievement.FORHONOR);
            if(inAirChec)
                achievements.Add(Achievement.AIRHEART);
            if(groundChecker)
                achievements.Add(Achievement.GROUNDED);
            if (itemMan)
                achievements.Add(Achievement.ITEMMADMAN);
            if (stompChecker)
                achievements.Add(Achievement.POUNDINGIT);
            if (softClass)
                achievements.Add(Achievement.EXPEDITIVE);
            if (stompClass)
                achievements.Add(Achievement.WHACK_A_MOLE);


            // GOLDSTAR for zero kills, except on the target and corridor arcade stages.
            if (gameManager is ArcadeGameManager)
            {
                switch (ArcadeManager.instance.arcadeIndex)
                {
                    case ArcadeIndex.SERENG_TARGET:
                    case ArcadeIndex.STORM_TARGET:
                    case ArcadeIndex.MECHANICA_CORRIDOR:
                        break;
                    default:
                        if (gameManager.kill[((int)pChar.playerNumber) - 1] == 0)
                            achievements.Add(Achievement.GOLDSTAR);
                        break;
                }
            }
            else if (gameManager.kill[((int)pChar.playerNumber) - 1] == 0)
                achievements.Add(Achievement.GOLDSTAR);

            if (bombSuicide)
                achievements.Add(Achievement.SUICIDEBOMBER);

            if (iceySuicide)
                achievements.Add(Achievement.AVALANCHED);


            if(iceyKillGood)
                achievements.Add(Achievement.MISTER_FREEZE);
            if(megaKillGood)
                achievements.Add(Achievement.MEGAMAN);
            if (bomberKillGood)
                achievements.Add(Achievement.BOMBERMAN);
            if (sniperKillGood)
                achievements.Add(Achievement.SNIPERELITE);
            if (bubbleKillGood)
                achievements.Add(Achievement.BUBBLEBOBBLE);
            if (punchKillGood)
                achievements.Add(Achievement.PUNCHOUT);

            if (twitchyChecker)
                achievements.Add(Achievement.TWITCHYFINGERS);

            if (outCameraChecker)
                achievements.Add(Achievement.CAMERASHY);

            if (superChecker)
                achievements.Add(Achievement.SUPERWIN);

            if (drySpell)
                achievements.Add(Achievement.DRYSPELL);
            if (superSoaked)
                achievements.Add(Achievement.SUPERSOAKED);

            if (pure)
                achievements.Add(Achievement.PURIST);

            // AVERAGEMAN only when nothing else was earned, and again not on those stages. It must
            // stay last so that Count reflects every other title.
            if (gameManager is ArcadeGameManager)
            {
                switch (ArcadeManager.instance.arcadeIndex)
                {
                    case ArcadeIndex.SERENG_TARGET:
                    case ArcadeIndex.STORM_TARGET:
                    case ArcadeIndex.MECHANICA_CORRIDOR:
                        break;
                    default:
                        if (achievements.Count == 0)
                            achievements.Add(Achievement.AVERAGEMAN);
                        break;
                }
            }
            else if (achievements.Count == 0)
                achievements.Add(Achievement.AVERAGEMAN);
        }

        /// <summary>
        /// Each physics step does three things in order: follows opponents' super mode, updates the
        /// late-lead flag, then times streaks.
        /// </summary>
        void FixedUpdate()
        {
            // While an opponent is in super mode and this player is not respawning, that opponent
            // is remembered. A respawn during the same episode marks it as killed. When the
            // remembered opponent leaves super mode, a survival is counted unless killed, and the
            // state is cleared. Only one opponent is held, so a later one overwrites it.
            for (int i = 0; i < gameManager.players.Length; i++)
            {
                if(gameManager.players[i] != null && i != ((int)pChar.playerNumber)-1 && gameManager.players[i].GetComponent<SuperManager>() != null)
                {
                    if(gameManager.players[i].GetComponent<SuperManager>().superMode && !pChar.isRespawning){
                        wasSuperMode = true;
                        superPlayerNumber = i+1;
                    }else if(gameManager.players[i].GetComponent<SuperManager>().superMode && pChar.isRespawning && wasSuperMode && superPlayerNumber == i+1)
                    {
                        killedSuperMode = true;
                    }
                    if(!gameManager.players[i].GetComponent<SuperManager>().superMode && superPlayerNumber == i+1)
                    {
                        superPlayerNumber = 0;
                        if (!killedSuperMode){
                            currentSurvivalSuper++;
                        }
                        killedSuperMode = false;
                        wasSuperMode = false;
                    }
                }
            }

            if (gameManager.gameData.matchMode == MatchMode.Stock)
            {
                // Leading in Stock means strictly more lives than every other enabled player, so a
                // tie clears it. While leading, lastFirst restarts at 0.
                bool survivorClass = true;
                foreach (GameObject playerObject in gameManager.players)
                {
                    if (playerObject == null) continue;
                    PlayerCharacter pCharLocal = playerObject.GetComponent<PlayerCharacter>();
                    if (pCharLocal == null || !pCharLocal.enabled || pCharLocal == pChar)
                        continue;
                    if (gameManager.lives[((int)pCharLocal.playerNumber) - 1] >= gameManager.lives[((int)pChar.playerNumber) - 1])
                        survivorClass = false;
                }

                if (survivorClass)
                {
                    minuteFirst = true;
                    lastFirst = 0;
                }
                else
                {
                    if (minuteFirst) lastFirst += Time.deltaTime;
                }
            }
            else if (gameManager.gameData.matchMode == MatchMode.Time)
            {
                // Set once the player ranks first with under 60 seconds remaining. Nothing here
                // clears it in Time mode.
                if (gameManager.remainingTime < soCloseValidationTime && gameManager.GetRank(pChar.playerNumber) == 1)
                    minuteFirst = true;
            }

            // Streaks are frozen, not reset, during respawn and the intro.
            if (!pChar.isRespawning && !gameManager.Intro)
            {
                if (outCamera)
                {
                    currentOutCameraTime += Time.deltaTime;
                    // Only streaks past the threshold are recorded, so a shorter best streak
                    // leaves the maximum at 0.
                    if (currentOutCameraTime > outCameraValidationTime && currentOutCameraTime > maxOutCamera)
                        maxOutCamera = currentOutCameraTime;
                }
                else
                {
                    currentOutCameraTime = 0;
                }

                if (inAir)
                {
                    currentInAirTime += Time.deltaTime;
                    if (currentInAirTime > inAirValidationTime && currentInAirTime > maxInAir)
                        maxInAir = currentInAirTime;
                    // Air and ground streaks exclude each other: each resets the other.
                    currentGroundTime = 0;
                }
                else
                {
                    currentGroundTime += Time.deltaTime;
                    if (currentGroundTime > groundValidationTime && currentGroundTime > maxOnGround)
                        maxOnGround = currentGroundTime;
                    currentInAirTime = 0;
                }
            }
        }

        public static int totalWataShot;
    }
}
