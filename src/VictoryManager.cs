using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
    /// <summary>
    /// Results screen: fills the VictoryCharacter children from GameManager, plays the winner sound
    /// once, then on the menu button slides the rows and reveals the options list.
    /// </summary>
    public class VictoryManager : MenuParent
    {
        public bool switched;
        private bool quit;
        public GameObject options;
        public GameObject pressStart;
        public CharaSelectHandler charaSelectMenu;
        public LevelCursor stageSelectMenu;
        private GameManager gameManager;
        private bool announceWinner;
        private int winner = -1;
        private int loser = -1;
        public Chronometer switchingTimer = new Chronometer(1f, 1f);

        protected override void Update()
        {
            base.Update();
            if (!isActive)
                return;
            if (quit)
                return;
            // Runs once per activation: announceWinner latches so the winner sound is not replayed
            // every frame.
            if (!menuManager.transitioning && !announceWinner)
            {
                if (gameManager != null && !gameManager.isPause)
                {
                    // Collects 1-based player numbers of every rank-0 entry; this relies on
                    // children being ordered by rank, so the loop stops at the first non-zero
                    // rank.
                    List<int> intList = new List<int>();
                    for (int index = 0; index < transform.childCount; ++index)
                    {
                        VictoryCharacter component = transform.GetChild(index).gameObject.GetComponent<VictoryCharacter>();
                        if (component.rank == 0)
                            intList.Add(component.playerNumber + 1);
                        else
                            break;
                    }
                    // An empty list is still passed when no child has rank 0, for example when
                    // child 0 was never filled.
                    SingletonScriptableObject<SoundManager>.Instance.WinnerSound(intList);
                }
                // Set even when gameManager is null or paused, so the announcement is skipped
                // rather than retried.
                announceWinner = true;
            }
            if (!switched)
                return;
            if (!switchingTimer.Over())
            {
                // index counts only the result rows, because the options child is skipped; row 0
                // stays still and every other row moves toward its height.
                int index = 0;
                foreach (Transform child in transform)
                {
                    if (!(child.gameObject == options))
                    {
                        if (index != 0)
                        {
                            // Speed is the distance to row 0 divided by the remaining time share,
                            // so rows arrive as the timer ends. Example: a 2 unit gap with period
                            // equal to time gives 2 units per second.
                            float num = (transform.GetChild(0).localPosition.y - child.localPosition.y) * switchingTimer.period / switchingTimer.time;
                            child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y + num * Time.deltaTime, 0.0f);
                        }
                        ++index;
                    }
                }
                // Fades the prompt as the timer runs: at Current() 0.25 the alpha is 0.75.
                pressStart.GetComponent<SpriteRenderer>().color = Color.white.withAlpha(1f - switchingTimer.Current());
                pressStart.transform.GetChild(0).GetComponent<TextMesh>().color = Color.white.withAlpha(1f - switchingTimer.Current());
                // Options scroll up at a fixed 6 units per second while the rows close up.
                options.transform.localPosition += new Vector3(0.0f, 6f * Time.deltaTime, 0.0f);
                switchingTimer.Update(Time.deltaTime);
            }
        }

        /// <summary>
        /// Fills the result rows from GameManager. It must run before GameManager's children are
        /// destroyed at the end of this method. Without a GameManager only winner is set to 1.
        /// </summary>
        public void ManageVictory()
        {
            GameObject gameObject = GameObject.Find("GameManager");
            if (!(gameObject != null))
            {
                winner = 1;
            }
            else
            {
                gameManager = gameObject.GetComponent<GameManager>();
                if (!(gameManager != null))
                    return;
                // Find returns null when there is no "Announcer" child, so this line throws in
                // that case.
                Destroy(gameManager.transform.Find("Announcer").gameObject);
                Singleton<SplashInputManager>.Instance.Vibrate(PlayerNumber.ALL, 0.0f);
                // num1 counts the shown players, num2 the next row to fill when paused, and
                // numArray the ties already placed at each rank, used to offset rows.
                int num1 = 0;
                int num2 = 0;
                int[] numArray = new int[4];
                for (int index1 = 0; index1 < gameManager.gameData.characters.Length; ++index1)
                {
                    // Only slots with a character that are AI or ready are listed; the inner check
                    // repeats the character test.
                    if (gameManager.gameData.characters[index1] != CharaName.NONE && (gameManager.gameData.ia[index1] || gameManager.gameData.playerReady[index1]))
                    {
                        if (gameManager.gameData.characters[index1] != CharaName.NONE)
                        {
                            ++num1;
                            // From the pause screen, rows are filled in slot order with rank -1
                            // and the Rank label hidden, because the match has no result yet.
                            if (gameManager.isPause)
                            {
                                VictoryCharacter component = transform.GetChild(num2).gameObject.GetComponent<VictoryCharacter>();
                                component.charaName = gameManager.gameData.characters[index1];
                                component.playerNumber = index1;
                                component.teamNumber = gameManager.gameData.teamNumber[index1];
                                component.playerName = gameManager.gameData.playerNames[index1];
                                int life = gameManager.lives[index1];
                                component.rank = -1;
                                component.fallen = life;
                                component.kill = gameManager.kill[index1];
                                component.transform.Find("Rank").gameObject.SetActive(false);
                                ++num2;
                            }
                            else if (gameManager.gameData.versusMode == VersusMode.Versus || gameManager.gameData.versusMode == VersusMode.UnlinkTeamVersus)
                            {
                                // Last stock: any player with lives left is the winner in row 0;
                                // if several have lives, each overwrites row 0.
                                if (gameManager.gameData.matchMode == MatchMode.LastStock)
                                {
                                    if (gameManager.lives[index1] > 0)
                                    {
                                        winner = index1;
                                        VictoryCharacter component = transform.GetChild(0).gameObject.GetComponent<VictoryCharacter>();
                                        component.charaName = gameManager.gameData.characters[index1];
                                        component.playerNumber = index1;
                                        component.teamNumber = gameManager.gameData.teamNumber[index1];
                                        component.rank = 0;
                                        component.playerName = gameManager.gameData.playerNames[index1];
                                        int life = gameManager.lives[index1];
                                        foreach (Achievement achievement in gameManager.achievements[index1])
                                            component.AddAchievement(achievement);
                                        component.fallen = life;
                                        component.kill = gameManager.kill[index1];
                                    }
                                    else
                                    {
                                        // Rank equals the number of other players who survived at
                                        // least as long. Equal times give both players the same
                                        // rank, and numArray moves the second one to the next row.
                                        int lowerRank = 0;
                                        for (int index2 = 0; index2 < gameManager.gameData.characters.Length; ++index2)
                                        {
                                            if (gameManager.gameData.characters[index2] != CharaName.NONE && index1 != index2 && gameManager.timeSurvived[index2] >= gameManager.timeSurvived[index1])
                                                ++lowerRank;
                                        }
                                        // Example: two players both at rank 1 land in rows 1 and
                                        // 2.
                                        int index3 = lowerRank + numArray[lowerRank];
                                        ++numArray[lowerRank];
                                        Debug.Log("Victory Screen index: " + index3 + " charName: " + gameManager.gameData.playerNames[index1]);
                                        VictoryCharacter component = transform.GetChild(index3).gameObject.GetComponent<VictoryCharacter>();
                                        component.charaName = gameManager.gameData.characters[index1];
                                        component.playerNumber = index1;
                                        component.teamNumber = gameManager.gameData.teamNumber[index1];
                                        component.rank = lowerRank;
                                        component.playerName = gameManager.gameData.playerNames[index1];
                                        int life = gameManager.lives[index1];
                                        if (gameManager.achievements != null && gameManager.achievements[index1] != null)
                                        {
                                            foreach (Achievement achievement in gameManager.achievements[index1])
                                                component.AddAchievement(achievement);
                                        }
                                        component.fallen = life;
                                        component.kill = gameManager.kill[index1];
                                    }
                                }
                                else if (gameManager.gameData.matchMode == MatchMode.Time)
                                {
                                    // Time mode: ranks from GameManager are 1-based and only 1 to
                                    // 4 count; any other rank is treated as a tie for first below.
                                    if (gameManager.ranks[index1] > 0 && gameManager.ranks[index1] <= 4)
                                    {
                                        int lowerRank = 0;
                                        // Players with rank 0 count as ahead only when they are on
                                        // another team.
                                        for (int index2 = 0; index2 < gameManager.gameData.characters.Length; ++index2)
                                        {
                                            if (gameManager.gameData.characters[index2] != CharaName.NONE && index1 != index2)
                                            {
                                                if (gameManager.ranks[index2] != 0)
                                                {
                                                    if (gameManager.ranks[index2] < gameManager.ranks[index1])
                                                        ++lowerRank;
                                                }
                                                else if (gameManager.gameData.teamNumber[index1] != gameManager.gameData.teamNumber[index2])
                                                    ++lowerRank;
                                            }
                                        }
                                        int index3 = lowerRank + numArray[lowerRank];
                                        ++numArray[lowerRank];
                                        Debug.Log("Victory Screen index: " + index3 + " charName: " + gameManager.gameData.playerNames[index1]);
                                        VictoryCharacter component = transform.GetChild(index3).gameObject.GetComponent<VictoryCharacter>();
                                        component.charaName = gameManager.gameData.characters[index1];
                                        component.playerNumber = index1;
                                        component.teamNumber = gameManager.gameData.teamNumber[index1];
                                        // The stored rank is 1-based, so subtracting 1 gives the
                                        // 0-based row rank; 0 marks the winner.
                                        component.rank = gameManager.ranks[index1] - 1;
                                        if (component.rank == 0)
                                            winner = index1;
                                        component.playerName = gameManager.gameData.playerNames[index1];
                                        int life = gameManager.lives[index1];
                                        if (!gameManager.isPause && gameManager.achievements != null)
                                        {
                                            foreach (Achievement achievement in gameManager.achievements[index1])
                                                component.AddAchievement(achievement);
                                        }
                                        component.fallen = life;
                                        component.kill = gameManager.kill[index1];
                                    }
                                    else
                                    {
                                        // Unranked players share rank 0 and fill rows from 0 in
                                        // order of arrival.
                                        int index2 = numArray[0];
                                        ++numArray[0];
                                        Debug.Log("Victory Screen index: " + 0 + " charName: " + gameManager.gameData.playerNames[index1]);
                                        VictoryCharacter component = transform.GetChild(index2).gameObject.GetComponent<VictoryCharacter>();
                                        component.charaName = gameManager.gameData.characters[index1];
                                        component.playerNumber = index1;
                                        component.teamNumber = gameManager.gameData.teamNumber[index1];
                                        component.rank = 0;
                                        component.playerName = gameManager.gameData.playerNames[index1];
                                        int life = gameManager.lives[index1];
                                        if (!gameManager.isPause && gameManager.achievements != null)
                                        {
                                            foreach (Achievement achievement in gameManager.achievements[index1])
                                                component.AddAchievement(achievement);
                                        }
                                        component.fallen = life;
                                        component.kill = gameManager.kill[index1];
                                    }
                                }
                            }
                            else if (gameManager.gameData.versusMode == VersusMode.TeamVersus)
                            {
                                if (gameManager.gameData.matchMode == MatchMode.LastStock)
                                {
                                    // Team last stock: the first dead player found marks the
                                    // losing side and ends the scan.
                                    if (gameManager.lives[index1] <= 0)
                                    {
                                        loser = index1;
                                        break;
                                    }
                                }
                                else if (gameManager.gameData.matchMode == MatchMode.Time)
                                {
                                    // Stores 0 or 2 as a player index so that the winner formula
                                    // below picks team 1 or team 0.
                                    loser = gameManager.GetRankTeamDelta(1) <= gameManager.GetRankTeamDelta(2) ? 0 : 2;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (gameManager.gameData.versusMode == VersusMode.TeamVersus)
                {
                    // Team results always show four rows, whatever num1 counted.
                    num1 = 4;
                    // winner here is a team index, 0 or 1: a loser index of 2 or more means team 0
                    // won.
                    winner = loser >= 2 ? 0 : 1;
                    // Pairs rows 0 and 1 and rows 2 and 3 at the same height so teammates stand
                    // side by side; all rows take the scale of row 1.
                    transform.GetChild(1).localPosition = new Vector3(transform.GetChild(1).localPosition.x, transform.GetChild(0).localPosition.y);
                    transform.GetChild(3).localPosition = new Vector3(transform.GetChild(3).localPosition.x, transform.GetChild(2).localPosition.y);
                    for (int index = 0; index < transform.childCount; ++index)
                    {
                        if (!(transform.GetChild(index).gameObject.name == "press_start") && !(transform.GetChild(index).gameObject == options) && index != 1)
                            transform.GetChild(index).gameObject.transform.GetChild(0).localScale = transform.GetChild(1).gameObject.transform.GetChild(0).localScale;
                    }
                    for (int index1 = 0; index1 < 2; ++index1)
                    {
                        VictoryCharacter component1 = transform.GetChild(2 * index1).gameObject.GetComponent<VictoryCharacter>();
                        // The winning team fills rows 0 and 1 and the other team rows 2 and 3,
                        // which assumes teams are slots 0-1 and 2-3. Example: winner 1 maps rows 0
                        // to 3 to slots 2, 3, 0, 1.
                        component1.charaName = gameManager.gameData.characters[(2 * index1 + winner * 2) % 4];
                        component1.playerNumber = (2 * index1 + winner * 2) % 4;
                        component1.teamNumber = gameManager.gameData.teamNumber[component1.playerNumber];
                        if (gameManager.gameData.matchMode == MatchMode.Time)
                            component1.rank = gameManager.ranks[component1.playerNumber] - 1;
                        else
                            component1.rank = index1;
                        component1.playerName = gameManager.gameData.playerNames[(2 * index1 + winner * 2) % 4];
                        component1.fallen = gameManager.lives[(2 * index1 + winner * 2) % 4];
                        component1.kill = gameManager.kill[(2 * index1 + winner * 2) % 4];
                        if (!gameManager.isPause && gameManager.achievements != null)
                        {
                            foreach (Achievement achievement in gameManager.achievements[component1.playerNumber])
                                component1.AddAchievement(achievement);
                        }
                        VictoryCharacter component2 = transform.GetChild(2 * index1 + 1).gameObject.GetComponent<VictoryCharacter>();
                        component2.charaName = gameManager.gameData.characters[(2 * index1 + 1 + winner * 2) % 4];
                        component2.playerNumber = (2 * index1 + 1 + winner * 2) % 4;
                        component2.teamNumber = gameManager.gameData.teamNumber[component2.playerNumber];
                        component2.playerName = gameManager.gameData.playerNames[(2 * index1 + 1 + winner * 2) % 4];
                        if (gameManager.gameData.matchMode == MatchMode.Time)
                            component2.rank = gameManager.ranks[component2.playerNumber] - 1;
                        else
                            component2.rank = index1;
                        if (!gameManager.isPause && gameManager.achievements != null)
                        {
                            foreach (Achievement achievement in gameManager.achievements[component2.playerNumber])
                                component2.AddAchievement(achievement);
                        }
                        component2.fallen = gameManager.lives[(2 * index1 + 1 + winner * 2) % 4];
                        component2.kill = gameManager.kill[(2 * index1 + 1 + winner * 2) % 4];
                    }
                }
                // num3 counts result rows seen, num4 counts rows shown, and zero sums their
                // positions to find the centre.
                int num3 = 0;
                int num4 = 0;
                Vector3 zero = Vector3.zero;
                foreach (Transform childEntry in transform)
                {
                    if (!(childEntry.gameObject.name == "press_start") && !(childEntry.gameObject == options))
                    {
                        if (num3 < num1)
                        {
                            TextMesh component1 = childEntry.Find("PlayerName").gameObject.GetComponent<TextMesh>();
                            TextMesh component2 = childEntry.Find("Score").gameObject.GetComponent<TextMesh>();
                            if (!string.IsNullOrEmpty(childEntry.GetComponent<VictoryCharacter>().playerName))
                            {
                                component1.text = childEntry.GetComponent<VictoryCharacter>().playerName;
                            }
                            else
                            {
                                // The fallback label takes the localized "player 1" text, removes
                                // the digit and appends the 1-based slot number.
                                component1.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.player_1).Replace("1", string.Empty).ToUpper() + (childEntry.GetComponent<VictoryCharacter>().playerNumber + 1);
                            }
                            if (gameManager.gameData.matchMode == MatchMode.Time)
                            {
                                TextMesh textMesh = component2;
                                // Adds to the existing Score text. Fallen is negated for display,
                                // which gives its size when fallen is not positive.
                                textMesh.text = textMesh.text + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.kill) + childEntry.GetComponent<VictoryCharacter>().kill + "\n" + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.outs) + -childEntry.GetComponent<VictoryCharacter>().fallen;
                            }
                            else if (gameManager.gameData.matchMode == MatchMode.LastStock && childEntry.GetComponent<VictoryCharacter>().rank != 0)
                            {
                                float f = gameManager.timeSurvived[childEntry.GetComponent<VictoryCharacter>().playerNumber];
                                // Example: 125.7 seconds shows as "2:05".
                                string str1 = string.Empty + (int)(f / 60f);
                                string str2 = string.Empty + (int)(f - (int)(f / 60f) * 60f);
                                if (str2.Length == 1)
                                    str2 = "0" + str2;
                                TextMesh textMesh = component2;
                                string text = textMesh.text;
                                textMesh.text = text + (SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.time) + ": " + str1 + ":" + str2 + "\n" + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.kill) + gameManager.kill[childEntry.GetComponent<VictoryCharacter>().playerNumber]);
                            }
                            else if (gameManager.gameData.matchMode == MatchMode.LastStock)
                            {
                                component2.text = component2.text + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.kill) + gameManager.kill[childEntry.GetComponent<VictoryCharacter>().playerNumber];
                            }
                            TextOutline.UpdateOutlines(component1);
                            TextOutline.UpdateOutlines(component2);
                            ++num4;
                            zero += childEntry.transform.localPosition;
                        }
                        else
                            childEntry.gameObject.SetActive(false);
                        ++num3;
                    }
                }
                // With fewer than four rows shown, the rows move so their average x sits at 0.
                // num4 is at least 1 here only when a row was shown, otherwise this divides by
                // zero.
                if (num4 < 4)
                {
                    Vector3 vector3 = zero / num4;
                    Vector3 vector2 = new Vector3(vector3.x, 0.0f, 0.0f);
                    foreach (Transform childEntry in transform)
                    {
                        if (!(childEntry.gameObject.name == "press_start") && !(childEntry.gameObject == options) && childEntry.gameObject.activeSelf)
                            childEntry.transform.localPosition -= vector2;
                    }
                }
                // Paused results put all rows on row 0's line, because no ranking order applies.
                if (gameManager.isPause)
                {
                    Vector3 position = transform.GetChild(0).position;
                    foreach (Transform childEntry in transform)
                    {
                        if (childEntry.gameObject.activeSelf && !(childEntry.gameObject.name == "press_start") && !(childEntry.gameObject == options))
                            childEntry.transform.position = new Vector3(childEntry.transform.position.x, position.y, 0.0f);
                    }
                }
                // Clears GameManager's children after their data has been read above.
                foreach (Component childEntry in gameManager.transform)
                    Destroy(childEntry.gameObject);
            }
        }

        /// <summary>
        /// Input reaches the options only after the menu button was pressed and the slide has
        /// finished.
        /// </summary>
        protected override void Confirm()
        {
            if (!switched || !switchingTimer.Over())
                return;
            options.GetComponent<VictoryOptions>().Confirm();
        }

        protected override void Cancel()
        {
        }

        /// <summary>
        /// The first press starts the slide; later presses are ignored.
        /// </summary>
        protected override void MenuButton()
        {
            if (switched)
                return;
            switched = true;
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
