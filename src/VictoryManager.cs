/*
 * Builds and animates the match results screen from this object's children: VictoryCharacter rows,
 * plus a child named press_start and the options panel, told apart by name and by reference.
 * ManageVictory copies per-slot results from the GameManager into rows placed by rank, writes name
 * and score text, hides unused rows, recentres the rest and destroys the GameManager's children.
 * Update plays the winner sound on the first active frame outside a transition, and only if
 * ManageVictory already stored the GameManager. After MenuButton sets switched, Update slides rows
 * and options while switchingTimer runs. Once it is over, Confirm, MoveUp and MoveDown pass to
 * VictoryOptions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
    public class VictoryManager : MenuParent
    {
        /// <summary>
        /// Set by MenuButton. It starts the slide in Update and opens input to the options panel.
        /// </summary>
        public bool switched;
        private bool quit;
        public GameObject options;
        public GameObject pressStart;
        public CharaSelectHandler charaSelectMenu;
        public LevelCursor stageSelectMenu;
        private GameManager gameManager;
        /// <summary>
        /// Set after the first announcement attempt, so the winner sound is tried once per object
        /// even when it was skipped.
        /// </summary>
        private bool announceWinner;
        /// <summary>
        /// Slot of the individual winner. In team mode it is 0 or 1 instead, picking which pair of
        /// slots fills the top rows. It stays -1 until set.
        /// </summary>
        private int winner = -1;
        /// <summary>
        /// In team mode, the slot of a losing player, or 0 or 2 in Time mode. It stays -1 if none
        /// is found, which makes winner 1.
        /// </summary>
        private int loser = -1;
        /// <summary>
        /// Times the switch animation. MenuButton resets it, Update advances it each frame, and
        /// forwarded input waits until Over().
        /// </summary>
        public Chronometer switchingTimer = new Chronometer(1f, 1f);

        protected override void Update()
        {
            base.Update();
            if (!isActive)
                return;
            if (quit)
                return;
            // Runs once, on the first active frame with no transition.
            if (!menuManager.transitioning && !announceWinner)
            {
                if (gameManager != null && !gameManager.isPause)
                {
                    List<int> winnerNumbers = new List<int>();
                    // Collects the 1-based player numbers of the leading rank 0 rows and stops at
                    // the first row with another rank. It relies on ManageVictory putting winners
                    // first.
                    for (int index = 0; index < transform.childCount; ++index)
                    {
                        VictoryCharacter victoryCharacter = transform.GetChild(index).gameObject.GetComponent<VictoryCharacter>();
                        if (victoryCharacter.rank == 0)
                            winnerNumbers.Add(victoryCharacter.playerNumber + 1);
                        else
                            break;
                    }
                    SingletonScriptableObject<SoundManager>.Instance.WinnerSound(winnerNumbers);
                }
                // Set even when paused or without a GameManager, so a later frame never announces.
                announceWinner = true;
            }
            if (!switched)
                return;
            // The animation runs only while the timer is not over; after that the layout stays
            // where it ended.
            if (!switchingTimer.Over())
            {
                int index = 0;
                foreach (Transform child in transform)
                {
                    // Options is skipped and not counted, so index counts the other children,
                    // press_start included. Child 0 stays still as the target.
                    if (!(child.gameObject == options))
                    {
                        if (index != 0)
                        {
                            // Speed is the current y gap to child 0 scaled by period / time. As
                            // the gap shrinks each frame the motion slows, easing each child
                            // toward child 0's height.
                            float speed = (transform.GetChild(0).localPosition.y - child.localPosition.y) * switchingTimer.period / switchingTimer.time;
                            child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y + speed * Time.deltaTime, 0.0f);
                        }
                        ++index;
                    }
                }
                // Alpha is 1 minus Current(), so the prompt fades as the timer advances.
                pressStart.GetComponent<SpriteRenderer>().color = Color.white.withAlpha(1f - switchingTimer.Current());
                pressStart.transform.GetChild(0).GetComponent<TextMesh>().color = Color.white.withAlpha(1f - switchingTimer.Current());
                // Options rises at 6 local units per second while the timer runs.
                options.transform.localPosition += new Vector3(0.0f, 6f * Time.deltaTime, 0.0f);
                // Advanced after drawing, so the first frame after Reset draws with the reset
                // value.
                switchingTimer.Update(Time.deltaTime);
            }
        }

        public void ManageVictory()
        {
            GameObject gameManagerObject = GameObject.Find("GameManager");
            if (!(gameManagerObject != null))
            {
                // Without a GameManager only winner is set; rows, text and layout are left as they
                // are.
                winner = 1;
            }
            else
            {
                gameManager = gameManagerObject.GetComponent<GameManager>();
                // An object without a GameManager component leaves everything unchanged.
                if (!(gameManager != null))
                    return;
                Destroy(gameManager.transform.Find("Announcer").gameObject);
                Singleton<SplashInputManager>.Instance.Vibrate(PlayerNumber.ALL, 0.0f);
                // shownCount counts the shown players, pausedRow the next row to fill when paused, and
                // tiesAtRank the ties already placed at each rank, used to offset rows.
                int shownCount = 0;
                int pausedRow = 0;
                int[] tiesAtRank = new int[4];
                // Only slots with a character that is AI-controlled or ready are placed. Other
                // slots add nothing to shownCount.
                for (int slot = 0; slot < gameManager.gameData.characters.Length; ++slot)
                {
                    if (gameManager.gameData.characters[slot] != CharaName.NONE && (gameManager.gameData.ia[slot] || gameManager.gameData.playerReady[slot]))
                    {
                        if (gameManager.gameData.characters[slot] != CharaName.NONE)
                        {
                            ++shownCount;
                            // A paused match shows rows in slot order with rank -1 and the Rank
                            // child hidden, since no ranking is computed.
                            if (gameManager.isPause)
                            {
                                VictoryCharacter entry = transform.GetChild(pausedRow).gameObject.GetComponent<VictoryCharacter>();
                                entry.charaName = gameManager.gameData.characters[slot];
                                entry.playerNumber = slot;
                                entry.teamNumber = gameManager.gameData.teamNumber[slot];
                                entry.playerName = gameManager.gameData.playerNames[slot];
                                int life = gameManager.lives[slot];
                                entry.rank = -1;
                                entry.fallen = life;
                                entry.kill = gameManager.kill[slot];
                                entry.transform.Find("Rank").gameObject.SetActive(false);
                                ++pausedRow;
                            }
                            else if (gameManager.gameData.versusMode == VersusMode.Versus || gameManager.gameData.versusMode == VersusMode.UnlinkTeamVersus)
                            {
                                if (gameManager.gameData.matchMode == MatchMode.LastStock)
                                {
                                    // A slot with lives left takes row 0 as rank 0 and becomes
                                    // winner.
                                    if (gameManager.lives[slot] > 0)
                                    {
                                        winner = slot;
                                        VictoryCharacter entry = transform.GetChild(0).gameObject.GetComponent<VictoryCharacter>();
                                        entry.charaName = gameManager.gameData.characters[slot];
                                        entry.playerNumber = slot;
                                        entry.teamNumber = gameManager.gameData.teamNumber[slot];
                                        entry.rank = 0;
                                        entry.playerName = gameManager.gameData.playerNames[slot];
                                        int life = gameManager.lives[slot];
                                        foreach (Achievement achievement in gameManager.achievements[slot])
                                            entry.AddAchievement(achievement);
                                        entry.fallen = life;
                                        entry.kill = gameManager.kill[slot];
                                    }
                                    else
                                    {
                                        // Rank equals the number of other players who survived at
                                        // least as long. Equal times give both players the same
                                        // rank, and tiesAtRank moves the second one to the next row.
                                        int lowerRank = 0;
                                        // Counts every other slot holding a character, whether or
                                        // not it was shown.
                                        for (int otherSlot = 0; otherSlot < gameManager.gameData.characters.Length; ++otherSlot)
                                        {
                                            if (gameManager.gameData.characters[otherSlot] != CharaName.NONE && slot != otherSlot && gameManager.timeSurvived[otherSlot] >= gameManager.timeSurvived[slot])
                                                ++lowerRank;
                                        }
                                        // Example: B and C both fell at 40 s, and survivor A's
                                        // recorded time is at least 40. B counts A and C, giving
                                        // rank 2 and row 2 + 0, and tiesAtRank[2] becomes 1. C,
                                        // also rank 2, then goes to row 3.
                                        int row = lowerRank + tiesAtRank[lowerRank];
                                        ++tiesAtRank[lowerRank];
                                        Debug.Log("Victory Screen index: " + row + " charName: " + gameManager.gameData.playerNames[slot]);
                                        VictoryCharacter entry = transform.GetChild(row).gameObject.GetComponent<VictoryCharacter>();
                                        entry.charaName = gameManager.gameData.characters[slot];
                                        entry.playerNumber = slot;
                                        entry.teamNumber = gameManager.gameData.teamNumber[slot];
                                        entry.rank = lowerRank;
                                        entry.playerName = gameManager.gameData.playerNames[slot];
                                        int life = gameManager.lives[slot];
                                        // With this guard, a slot without an achievement list
                                        // still gets its row filled.
                                        if (gameManager.achievements != null && gameManager.achievements[slot] != null)
                                        {
                                            foreach (Achievement achievement in gameManager.achievements[slot])
                                                entry.AddAchievement(achievement);
                                        }
                                        entry.fallen = life;
                                        entry.kill = gameManager.kill[slot];
                                    }
                                }
                                else if (gameManager.gameData.matchMode == MatchMode.Time)
                                {
                                    // Slots with rank 1 to 4 are placed by rank; any other value
                                    // falls to the else branch.
                                    if (gameManager.ranks[slot] > 0 && gameManager.ranks[slot] <= 4)
                                    {
                                        // lowerRank counts other slots with a smaller nonzero
                                        // rank, plus unranked slots (rank 0) on another team.
                                        // Example: ranks A 1, B 2, C 2 give B and C each lowerRank
                                        // 1. B takes row 1, and C goes to row 2 through
                                        // tiesAtRank[1].
                                        int lowerRank = 0;
                                        for (int otherSlot = 0; otherSlot < gameManager.gameData.characters.Length; ++otherSlot)
                                        {
                                            if (gameManager.gameData.characters[otherSlot] != CharaName.NONE && slot != otherSlot)
                                            {
                                                if (gameManager.ranks[otherSlot] != 0)
                                                {
                                                    if (gameManager.ranks[otherSlot] < gameManager.ranks[slot])
                                                        ++lowerRank;
                                                }
                                                else if (gameManager.gameData.teamNumber[slot] != gameManager.gameData.teamNumber[otherSlot])
                                                    ++lowerRank;
                                            }
                                        }
                                        int row = lowerRank + tiesAtRank[lowerRank];
                                        ++tiesAtRank[lowerRank];
                                        Debug.Log("Victory Screen index: " + row + " charName: " + gameManager.gameData.playerNames[slot]);
                                        VictoryCharacter entry = transform.GetChild(row).gameObject.GetComponent<VictoryCharacter>();
                                        entry.charaName = gameManager.gameData.characters[slot];
                                        entry.playerNumber = slot;
                                        entry.teamNumber = gameManager.gameData.teamNumber[slot];
                                        // The shown rank comes from ranks, not from lowerRank, so
                                        // tied slots show the same rank. Rank 1 becomes 0 and
                                        // marks the winner.
                                        entry.rank = gameManager.ranks[slot] - 1;
                                        if (entry.rank == 0)
                                            winner = slot;
                                        entry.playerName = gameManager.gameData.playerNames[slot];
                                        int life = gameManager.lives[slot];
                                        if (!gameManager.isPause && gameManager.achievements != null)
                                        {
                                            foreach (Achievement achievement in gameManager.achievements[slot])
                                                entry.AddAchievement(achievement);
                                        }
                                        entry.fallen = life;
                                        entry.kill = gameManager.kill[slot];
                                    }
                                    else
                                    {
                                        // Unranked slots stack from row 0 through tiesAtRank[0],
                                        // sharing that counter with ranked rank 0 rows, and show
                                        // as rank 0. The log prints 0 whatever the row.
                                        int row = tiesAtRank[0];
                                        ++tiesAtRank[0];
                                        Debug.Log("Victory Screen index: " + 0 + " charName: " + gameManager.gameData.playerNames[slot]);
                                        VictoryCharacter entry = transform.GetChild(row).gameObject.GetComponent<VictoryCharacter>();
                                        entry.charaName = gameManager.gameData.characters[slot];
                                        entry.playerNumber = slot;
                                        entry.teamNumber = gameManager.gameData.teamNumber[slot];
                                        entry.rank = 0;
                                        entry.playerName = gameManager.gameData.playerNames[slot];
                                        int life = gameManager.lives[slot];
                                        if (!gameManager.isPause && gameManager.achievements != null)
                                        {
                                            foreach (Achievement achievement in gameManager.achievements[slot])
                                                entry.AddAchievement(achievement);
                                        }
                                        entry.fallen = life;
                                        entry.kill = gameManager.kill[slot];
                                    }
                                }
                            }
                            else if (gameManager.gameData.versusMode == VersusMode.TeamVersus)
                            {
                                if (gameManager.gameData.matchMode == MatchMode.LastStock)
                                {
                                    // The first slot in slot order with no lives left is the
                                    // loser, and break ends the whole slot loop.
                                    if (gameManager.lives[slot] <= 0)
                                    {
                                        loser = slot;
                                        break;
                                    }
                                }
                                else if (gameManager.gameData.matchMode == MatchMode.Time)
                                {
                                    // Team 1 loses when its GetRankTeamDelta is smaller than or
                                    // equal to team 2's, giving loser 0; otherwise loser is 2.
                                    loser = gameManager.GetRankTeamDelta(1) <= gameManager.GetRankTeamDelta(2) ? 0 : 2;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (gameManager.gameData.versusMode == VersusMode.TeamVersus)
                {
                    // Team results always show four rows, whatever shownCount counted.
                    shownCount = 4;
                    // Slots 0 and 1 form one team and slots 2 and 3 the other. A loser in 2 or 3
                    // makes winner 0, and any other value, -1 included, makes winner 1.
                    winner = loser >= 2 ? 0 : 1;
                    // Rows 1 and 3 move to the heights of rows 0 and 2, so each team shares a
                    // line.
                    transform.GetChild(1).localPosition = new Vector3(transform.GetChild(1).localPosition.x, transform.GetChild(0).localPosition.y);
                    transform.GetChild(3).localPosition = new Vector3(transform.GetChild(3).localPosition.x, transform.GetChild(2).localPosition.y);
                    // The scale of row 1's first child is copied to the other rows, so all four
                    // match.
                    for (int index = 0; index < transform.childCount; ++index)
                    {
                        if (!(transform.GetChild(index).gameObject.name == "press_start") && !(transform.GetChild(index).gameObject == options) && index != 1)
                            transform.GetChild(index).gameObject.transform.GetChild(0).localScale = transform.GetChild(1).gameObject.transform.GetChild(0).localScale;
                    }
                    // Pair 0 fills rows 0 and 1 with the winning team, and pair 1 fills rows 2 and
                    // 3 with the other. The slot is (2 * pair + winner * 2) % 4. With winner 1,
                    // pair 0 takes slots 2 and 3, and pair 1 takes (2 + 2) % 4 = 0 and 1.
                    for (int pair = 0; pair < 2; ++pair)
                    {
                        VictoryCharacter firstEntry = transform.GetChild(2 * pair).gameObject.GetComponent<VictoryCharacter>();
                        firstEntry.charaName = gameManager.gameData.characters[(2 * pair + winner * 2) % 4];
                        firstEntry.playerNumber = (2 * pair + winner * 2) % 4;
                        firstEntry.teamNumber = gameManager.gameData.teamNumber[firstEntry.playerNumber];
                        // In Time mode the rank comes from ranks; otherwise the winning pair shows
                        // rank 0 and the losing pair rank 1.
                        if (gameManager.gameData.matchMode == MatchMode.Time)
                            firstEntry.rank = gameManager.ranks[firstEntry.playerNumber] - 1;
                        else
                            firstEntry.rank = pair;
                        firstEntry.playerName = gameManager.gameData.playerNames[(2 * pair + winner * 2) % 4];
                        firstEntry.fallen = gameManager.lives[(2 * pair + winner * 2) % 4];
                        firstEntry.kill = gameManager.kill[(2 * pair + winner * 2) % 4];
                        if (!gameManager.isPause && gameManager.achievements != null)
                        {
                            foreach (Achievement achievement in gameManager.achievements[firstEntry.playerNumber])
                                firstEntry.AddAchievement(achievement);
                        }
                        VictoryCharacter secondEntry = transform.GetChild(2 * pair + 1).gameObject.GetComponent<VictoryCharacter>();
                        secondEntry.charaName = gameManager.gameData.characters[(2 * pair + 1 + winner * 2) % 4];
                        secondEntry.playerNumber = (2 * pair + 1 + winner * 2) % 4;
                        secondEntry.teamNumber = gameManager.gameData.teamNumber[secondEntry.playerNumber];
                        secondEntry.playerName = gameManager.gameData.playerNames[(2 * pair + 1 + winner * 2) % 4];
                        // Uses the same rank rule as the first row of the pair.
                        if (gameManager.gameData.matchMode == MatchMode.Time)
                            secondEntry.rank = gameManager.ranks[secondEntry.playerNumber] - 1;
                        else
                            secondEntry.rank = pair;
                        if (!gameManager.isPause && gameManager.achievements != null)
                        {
                            foreach (Achievement achievement in gameManager.achievements[secondEntry.playerNumber])
                                secondEntry.AddAchievement(achievement);
                        }
                        secondEntry.fallen = gameManager.lives[(2 * pair + 1 + winner * 2) % 4];
                        secondEntry.kill = gameManager.kill[(2 * pair + 1 + winner * 2) % 4];
                    }
                }
                // rowsSeen counts result rows seen, rowsShown counts rows shown, and positionSum sums their
                // positions to find the centre.
                int rowsSeen = 0;
                int rowsShown = 0;
                Vector3 positionSum = Vector3.zero;
                foreach (Transform childEntry in transform)
                {
                    if (!(childEntry.gameObject.name == "press_start") && !(childEntry.gameObject == options))
                    {
                        // Rows past shownCount are hidden in the else branch, so with two shown
                        // players rows 2 and 3 disappear.
                        if (rowsSeen < shownCount)
                        {
                            TextMesh nameText = childEntry.Find("PlayerName").gameObject.GetComponent<TextMesh>();
                            TextMesh scoreText = childEntry.Find("Score").gameObject.GetComponent<TextMesh>();
                            // With no stored name, the localized player_1 word has its "1"
                            // removed, is uppercased and gets the 1-based slot number, so slot 2
                            // ends in 3.
                            if (!string.IsNullOrEmpty(childEntry.GetComponent<VictoryCharacter>().playerName))
                            {
                                nameText.text = childEntry.GetComponent<VictoryCharacter>().playerName;
                            }
                            else
                            {
                                nameText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.player_1).Replace("1", string.Empty).ToUpper() + (childEntry.GetComponent<VictoryCharacter>().playerNumber + 1);
                            }
                            if (gameManager.gameData.matchMode == MatchMode.Time)
                            {
                                // Appends to the text already on the row. Outs shows fallen
                                // negated, and fallen holds the lives value, so lives of -2 show
                                // as 2.
                                scoreText.text = scoreText.text + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.kill) + childEntry.GetComponent<VictoryCharacter>().kill + "\n" + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.outs) + -childEntry.GetComponent<VictoryCharacter>().fallen;
                            }
                            else if (gameManager.gameData.matchMode == MatchMode.LastStock && childEntry.GetComponent<VictoryCharacter>().rank != 0)
                            {
                                // Non-winners in last stock show survival time as minutes:seconds.
                                // Example: 125.7 s gives minutes 2 and seconds (int)(125.7 - 120)
                                // = 5, padded to 05, so 2:05.
                                float survivedTime = gameManager.timeSurvived[childEntry.GetComponent<VictoryCharacter>().playerNumber];
                                string minutesText = string.Empty + (int)(survivedTime / 60f);
                                string secondsText = string.Empty + (int)(survivedTime - (int)(survivedTime / 60f) * 60f);
                                if (secondsText.Length == 1)
                                    secondsText = "0" + secondsText;
                                scoreText.text = scoreText.text + (SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.time) + ": " + minutesText + ":" + secondsText + "\n" + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.kill) + gameManager.kill[childEntry.GetComponent<VictoryCharacter>().playerNumber]);
                            }
                            else if (gameManager.gameData.matchMode == MatchMode.LastStock)
                            {
                                // The rank 0 row in last stock shows kills only.
                                scoreText.text = scoreText.text + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.kill) + gameManager.kill[childEntry.GetComponent<VictoryCharacter>().playerNumber];
                            }
                            // Outlines are rebuilt from the new text of both fields.
                            TextOutline.UpdateOutlines(nameText);
                            TextOutline.UpdateOutlines(scoreText);
                            ++rowsShown;
                            // Only shown rows add to positionSum and rowsShown, which the centring
                            // below uses.
                            positionSum += childEntry.transform.localPosition;
                        }
                        else
                            childEntry.gameObject.SetActive(false);
                        ++rowsSeen;
                    }
                }
                // With fewer than four rows shown, the rows move so their average x sits at 0.
                // rowsShown is at least 1 here only when a row was shown, otherwise this divides by
                // zero.
                if (rowsShown < 4)
                {
                    // Example: two shown rows at x -3 and -1 give centre x -2, so both shift right
                    // by 2, to -1 and 1. Their y stays the same.
                    Vector3 centre = positionSum / rowsShown;
                    Vector3 shift = new Vector3(centre.x, 0.0f, 0.0f);
                    foreach (Transform childEntry in transform)
                    {
                        // The activeSelf check skips the rows hidden above.
                        if (!(childEntry.gameObject.name == "press_start") && !(childEntry.gameObject == options) && childEntry.gameObject.activeSelf)
                            childEntry.transform.localPosition -= shift;
                    }
                }
                // When paused, every visible row moves to row 0's world height, forming one line.
                if (gameManager.isPause)
                {
                    Vector3 position = transform.GetChild(0).position;
                    foreach (Transform childEntry in transform)
                    {
                        if (childEntry.gameObject.activeSelf && !(childEntry.gameObject.name == "press_start") && !(childEntry.gameObject == options))
                            childEntry.transform.position = new Vector3(childEntry.transform.position.x, position.y, 0.0f);
                    }
                }
                // Every child of the GameManager is destroyed, while the GameManager object itself
                // stays for VictoryOptions to read. Unity's Destroy takes effect at frame end, so
                // the loop still visits each child.
                foreach (Component childEntry in gameManager.transform)
                    Destroy(childEntry.gameObject);
            }
        }

        protected override void Confirm()
        {
            // Input waits until MenuButton has run and the slide has finished.
            if (!switched || !switchingTimer.Over())
                return;
            options.GetComponent<VictoryOptions>().Confirm();
        }

        protected override void Cancel()
        {
        }

        protected override void MenuButton()
        {
            // Only the first press starts the switch; later presses are ignored.
            if (switched)
                return;
            switched = true;
            // Restarts the slide timing as the options panel appears.
            switchingTimer.Reset();
            options.SetActive(true);
        }

        protected override void MoveDown()
        {
            if (!switched || !switchingTimer.Over())
                return;
            options.GetComponent<VictoryOptions>().MoveDown();
        }

        protected override void MoveUp()
        {
            if (!switched || !switchingTimer.Over())
                return;
            options.GetComponent<VictoryOptions>().MoveUp();
        }

        protected override void MoveLeft()
        {
        }

        protected override void MoveRight()
        {
        }
    }
}
