/*
 * Manages the timed power-ups a player character holds: a held gun, a mirror shield, a spike
 * helmet, a gold pack, super boost bursts and sentinel guns. GetNewItem switches on the item type,
 * sets the matching flag or gun and resets its Chronometer, and sends the shared pickup effects
 * through GetItem. Gift does the same with a randomly picked type. FixedUpdate then advances each
 * timer, scaled by the game's ItemDuration setting, plays sparkles near a timer's end and tears
 * the item down once its timer is over. RemoveItems clears every item at once, and Start must run
 * first because the other methods use the references it looks up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
    public class PlayerItems : MonoBehaviour
    {
        PlayerCharacter pChar;
        GameManager gameManager;
        ReserveBar m_ReserveBar;
        public bool breakingSpikeHelmet;
        public Chronometer mirrorTimer = new Chronometer(-1, 7.5f);
        public Chronometer spikeHelmetTimer = new Chronometer(-1, 12);
        public Chronometer breakSpikeHelmetTimer = new Chronometer(-1, 0.667f);
        public List<SentiGun> sentiGuns;
        public SentiGun sentiGunPrefab;
        public Chronometer m_SuperBoostTimer = new Chronometer(-1, 0.1f);
        /// <summary>
        /// Number of boost effects granted per pickup before ItemDuration scaling.
        /// </summary>
        public int m_SuperBoostNumber = 100;
        public int currentSuperBoostNumber;
        /// <summary>
        /// Shared by the mirror, held-gun and gold-pack countdowns; if more than one is near its
        /// end in the same step, this timer is advanced once for each of them.
        /// </summary>
        Chronometer sparkleTimer = new Chronometer(-1, 0.13f);
        public Chronometer mirrorReflectTimer = new Chronometer(-1, 0.167f) ;
        public Chronometer goldPackTimer = new Chronometer(-1, 7.5f);
        public Chronometer itemTimer = new Chronometer(-1, 10);

        public bool MirrorMode;
        public bool SpikeHelmet;
        public bool GoldPack;

        public GunMode gunMode = GunMode.NormalGun;

        void Start()
        {
            pChar = GetComponent<PlayerCharacter>();
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            // The stats list is indexed by playerNumber - 1, so player numbers start at 1: player
            // 2 reads stats[1].
            m_ReserveBar = gameManager.view.stats[(int)pChar.playerNumber - 1].transform.Find("ReserveBar").GetComponent<ReserveBar>();
            sentiGuns = new List<SentiGun>();
        }

        void FixedUpdate()
        {
            // Half feeds the timer twice the step and Twice feeds it half, so with a 0.02 fixed
            // step Half adds 0.04. A value outside these three cases leaves the timer unchanged
            // for this step. Time.deltaTime read inside FixedUpdate returns the fixed step. The
            // same mapping is repeated below for the mirror, super boost, held-gun and gold-pack
            // timers.
            switch(gameManager.gameData.itemDuration)
            {
                case ItemDuration.Default:
                    spikeHelmetTimer.Update(Time.deltaTime);
                    break;
                case ItemDuration.Half:
                    spikeHelmetTimer.Update(Time.deltaTime*2);
                    break;
                case ItemDuration.Twice:
                    spikeHelmetTimer.Update(Time.deltaTime / 2);
                    break;
            }

            // Only a helmet still marked active expires here; BreakHelmet clears SpikeHelmet, so a
            // broken helmet is hidden by the break timer below instead.
            if (SpikeHelmet)
            {
                if (spikeHelmetTimer.Over())
                {
                    DeactivateSpikeHelmet();
                }
            }

            // Advanced every step whether or not a break is running; it only matters after
            // BreakHelmet resets it.
            breakSpikeHelmetTimer.Update(Time.deltaTime);
            if (breakingSpikeHelmet)
            {
                if (breakSpikeHelmetTimer.Over())
                {
                    DeactivateSpikeHelmet();
                    breakingSpikeHelmet = false;
                }
            }

            // The MirrorMode guard makes this teardown run once per shield; the animation is put
            // back to looping idle so the next pickup starts from it.
            if (mirrorTimer.Over())
            {
                if (MirrorMode)
                {
                    MirrorMode = false;
                    pChar.mirror.GetComponent<Mirror>().inStream = false;
                    pChar.mirror.gameObject.SetActive(false);
                    pChar.mirror.GetComponent<Spine.Unity.SkeletonAnimation>().loop = true;
                    pChar.mirror.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "idle";
                }
            }
            else
            {
                // Sparkles while time is within one unit of period; with a period of 7.5 that is
                // whenever time exceeds 6.5.
                if(mirrorTimer.time + 1 > mirrorTimer.period)
                {
                    if(sparkleTimer.Over())
                    {
                        GetComponent<PlayerFX>().sparkleFX();
                        sparkleTimer.Reset();
                    }
                    else
                    {
                        sparkleTimer.Update(Time.deltaTime);
                    }
                }

                // Below 0.667 the shield plays its non-looping destroy animation; otherwise it
                // goes back to looping idle once mirrorReflectTimer is over.
                if(mirrorTimer.time < 0.667f)
                {
                    pChar.mirror.GetComponent<Spine.Unity.SkeletonAnimation>().loop = false;
                    pChar.mirror.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "destroy";
                }
                else
                {
                    mirrorReflectTimer.Update(Time.deltaTime);
                    if (mirrorReflectTimer.Over())
                    {
                        pChar.mirror.GetComponent<Spine.Unity.SkeletonAnimation>().loop = true;
                        pChar.mirror.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "idle";
                    }
                }
                switch (gameManager.gameData.itemDuration)
                {
                    case ItemDuration.Default:
                        mirrorTimer.Update(Time.deltaTime);
                        break;
                    case ItemDuration.Twice:
                        mirrorTimer.Update(Time.deltaTime/2);
                        break;
                    case ItemDuration.Half:
                        mirrorTimer.Update(Time.deltaTime*2);
                        break;
                }
            }

            // Walks backwards so RemoveAt does not shift entries not yet visited; a destroyed
            // Unity object compares equal to null, so destroyed sentinels are dropped here.
            for (int i = sentiGuns.Count - 1; i >-1 ; i--)
            {
                if (sentiGuns[i] == null)
                {
                    sentiGuns.RemoveAt(i);
                }
            }

            switch (gameManager.gameData.itemDuration)
            {
                case ItemDuration.Default:
                    m_SuperBoostTimer.Update(Time.deltaTime);
                    break;
                case ItemDuration.Half:
                    m_SuperBoostTimer.Update(Time.deltaTime*2);
                    break;
                case ItemDuration.Twice:
                    m_SuperBoostTimer.Update(Time.deltaTime / 2);
                    break;
            }

            // Spawns at most one boost effect per step, and only when the timer is over, each at a
            // random offset of up to 0.5 on x and y from the character centre; the count drops by
            // one each time until it reaches 0.
            if (m_SuperBoostTimer.Over())
            {
                if (currentSuperBoostNumber > 0)
                {
                    currentSuperBoostNumber--;
                    m_SuperBoostTimer.Reset();
                    GetComponent<PlayerFX>().superBoost(pChar.centerPosition + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), 0.0f), gameManager.view.stats[(int)pChar.playerNumber - 1], GetComponent<SuperManager>());
                }
            }

            // The held-gun countdown is frozen during the intro and while the character respawns.
            if(!gameManager.Intro && !pChar.isRespawning)
            {
                // && binds tighter than ||, so the gun reverts when the item timer is over, or
                // when a laser canon is held while the arm reports LaserMode.NONE.
                if (itemTimer.Over() || pChar.playerItems.gunMode == GunMode.LaserCanon && pChar.armController.laserMode == LaserMode.NONE)
                {
                    pChar.playerItems.setNormalGun();
                }
                else
                {
                    if (itemTimer.time + 1 > itemTimer.period)
                    {
                        if (sparkleTimer.Over())
                        {
                            GetComponent<PlayerFX>().sparkleFX();
                            sparkleTimer.Reset();
                        }
                        else
                        {
                            sparkleTimer.Update(Time.deltaTime);
                        }
                    }
                    float deltaTime = Time.deltaTime;
                    if(pChar.playerItems.gunMode == GunMode.ScatterGun || pChar.playerItems.gunMode == GunMode.MegaGun) 
                    {
                        // Scatter and mega guns advance the timer period/6 times as fast; with a
                        // period of 10, each step counts 10/6 times before ItemDuration scaling.
                        deltaTime = deltaTime*itemTimer.period/6;
                    }
                    switch (gameManager.gameData.itemDuration)
                    {
                        case ItemDuration.Default:
                            itemTimer.Update(deltaTime);
                            break;
                        case ItemDuration.Twice:
                            itemTimer.Update(deltaTime / 2);
                            break;
                        case ItemDuration.Half:
                            itemTimer.Update(deltaTime * 2);
                            break;
                    }
                }
            }
            
            // Guarded by GoldPack so it runs once; it queues a zero velocity at priority 3 in
            // PlayerPhysics and clears the dash, icey-dash and spike states along with their
            // timers.
            if (goldPackTimer.Over())
            {
                if (GoldPack)
                {
                    GoldPack = false;
                    transform.Find("GoldGlow").gameObject.SetActive(false);
                    GetComponent<PlayerPhysics>().SetVelocity(Vector2.zero, 3);
                    pChar.dashed = false;
                    pChar.doubleDashed = false;
                    pChar.dashedTimer.time = -1;
                    pChar.iceyDashed = false;
                    pChar.iceyDashedTimer.time = -1;
                    pChar.spiked = false;
                    pChar.spikeTimer.time = -1;
                }
            }
            else
            {
                if (goldPackTimer.time + 1 > goldPackTimer.period)
                {
                    if (sparkleTimer.Over())
                    {
                        GetComponent<PlayerFX>().sparkleFX();
                        sparkleTimer.Reset();
                    }
                    else
                    {
                        sparkleTimer.Update(Time.deltaTime);
                    }
                }

                switch (gameManager.gameData.itemDuration)
                {
                    case ItemDuration.Default:
                        goldPackTimer.Update(Time.deltaTime);
                        break;
                    case ItemDuration.Twice:
                        goldPackTimer.Update(Time.deltaTime / 2);
                        break;
                    case ItemDuration.Half:
                        goldPackTimer.Update(Time.deltaTime * 2);
                        break;
                }
            }
        }

        /// <summary>
        /// Clears every item without the expiry effects. Timers go back to -1, the helmet, glow and
        /// mirror are hidden, live sentinels are destroyed and the list emptied, and pending boosts
        /// are dropped. The gunMode field is left as it is.
        /// </summary>
        public void RemoveItems()
        {
            mirrorTimer.time = -1;
            MirrorMode = false;

            DeactivateSpikeHelmet();

            GoldPack = false;
            goldPackTimer.time = -1;
            transform.Find("GoldGlow").gameObject.SetActive(false);

            foreach (SentiGun sentiGun in sentiGuns)
            {
                if (sentiGun != null)
                {
                    Destroy(sentiGun.gameObject);
                }
            }

            sentiGuns.Clear();

            pChar.mirror.gameObject.SetActive(false);
            pChar.mirror.GetComponent<Mirror>().inStream = false;
            pChar.mirror.gameObject.SetActive(false);

            itemTimer.time = -1;

            m_SuperBoostTimer.time = -1;
            currentSuperBoostNumber = 0;
        }

        /// <summary>
        /// The achievement count and the pickup effects always run. Only when gun is true does it
        /// swap the arm's gun, switch the reserve bar, record gunMode and play the gun-catch sound.
        /// Callers for non-gun items pass NormalGun with gun set to false, so that argument is
        /// ignored.
        /// </summary>
        public void GetItem(Vector3 position, ItemType itemType, GunMode gunMode, bool gun = true)
        {
            this.GetComponent<PlayerAchievement>().catchAnItem();
            GetComponent<PlayerFX>().getItemFX(position);
            GetComponent<PlayerFX>().getItemTextFX(position, itemType);
            if (gun)
            {
                pChar.armController.ChangeGun(gunMode, pChar.playerNumber, pChar.teamNumber);
                m_ReserveBar.SetChangeGun(gunMode);
                this.gunMode = gunMode;
            }
            
            if (gun)
            {
                pChar.soundManager.PlaySound(PlayerSoundManager.PlayerSound.GUNCATCH);
            }
        }

        /// <summary>
        /// The bar's gun is switched only when it differs, so repeated calls only update barFill.
        /// </summary>
        public void UpdateReserveBar(GunMode gunMode, float percent)
        {
            if (gunMode != m_ReserveBar.gunMode)
            {
                m_ReserveBar.SetChangeGun(gunMode);
            }
            m_ReserveBar.barFill = percent;
        }

        public void GetNewItem(ItemType itemType, Vector3 position)
        {
            // Reset for every item type, including non-gun items, so any pickup restarts the held
            // gun's countdown.
            itemTimer.Reset();
            switch (itemType)
            {
                case ItemType.SUPERBOOST:
                    GetItem(position, itemType, GunMode.NormalGun, false);
                    m_SuperBoostTimer.Reset();
                    currentSuperBoostNumber = m_SuperBoostNumber;
                    // Integer scaling of the default 100: Twice gives 200 and Half gives 50.
                    switch (gameManager.gameData.itemDuration)
                    {
                        case ItemDuration.Twice:
                            currentSuperBoostNumber = currentSuperBoostNumber * 2;
                            break;
                        case ItemDuration.Half:
                            currentSuperBoostNumber = currentSuperBoostNumber / 2;
                            break;
                    }
                    pChar.soundManager.PlaySound(PlayerSoundManager.PlayerSound.SUPERBOOSTCATCH);
                    break;
                case ItemType.BUBBLEGUN:
                    GetItem(position, itemType, GunMode.BubbleGun);
                    break;
                case ItemType.DOUBLEGUN:
                    GetItem(position, itemType, GunMode.DoubleGun);
                    break;
                case ItemType.WATERBOMB:
                    GetItem(position, itemType, GunMode.WaterBombGun);
                    break;
                case ItemType.PUNCHGUN:
                    GetItem(position, itemType, GunMode.ScatterGun);
                    break;
                case ItemType.ICEYGUN:
                    GetItem(position, itemType, GunMode.IceyGun);
                    break;
                case ItemType.WATERCANON:
                    GetItem(position, itemType, GunMode.WaterCanon);
                    break;
                case ItemType.MIRRORSHIELD:
                    GetItem(position, itemType, GunMode.NormalGun, false);
                    pChar.mirror.gameObject.SetActive(true);
                    MirrorMode = true;
                    mirrorTimer.Reset();
                    pChar.soundManager.PlaySound(PlayerSoundManager.PlayerSound.SHIELDCATCH);
                    break;
                case ItemType.SPIKEHELMET:
                    GetItem(position, itemType, GunMode.NormalGun, false);
                    ActivateSpikeHelmet();
                    break;
                case ItemType.SENTIGUN:
                    // The new sentinel is added before counting, so count includes it. Entries
                    // destroyed since the last FixedUpdate are still in the list and are skipped
                    // by the null checks.
                    SentiGun currentGun = Instantiate(sentiGunPrefab);
                    currentGun.pChar = pChar;
                    int count = 0;
                    sentiGuns.Add(currentGun);

                    foreach(SentiGun sentiGun in sentiGuns)
                    {
                        if (sentiGun != null)
                        {
                            count++;
                        }
                    }

                    // Spreads the live sentinels evenly over one period. The first live one keeps
                    // time + deltaTime as the base, and the k-th after it gets a deltaTime chosen
                    // so its time + deltaTime equals base + period / count * k. With 3 live
                    // sentinels and a period of 1.5, the targets are base, base + 0.5 and base +
                    // 1.0.
                    int previousCount = 0;
                    float previousTime = 0;
                    for (int i = 0; i < sentiGuns.Count; i++)
                    {
                        if (sentiGuns[i] != null)
                        {
                            if(previousCount == 0)
                            {
                                previousTime = sentiGuns[i].time+ sentiGuns[i].deltaTime;
                            }
                            else
                            {
                                float newTime = previousTime + sentiGuns[i].period / count* previousCount;
                                sentiGuns[i].deltaTime = newTime - sentiGuns[i].time;
                            }
                            previousCount++;
                        }
                    }

                    GetItem(position, itemType, GunMode.NormalGun, false);
                    pChar.soundManager.PlaySound(PlayerSoundManager.PlayerSound.SENTINELCATCH);
                    break;
                case ItemType.GOLDPACK:
                    // GetItem touches no item state when gun is false, so the flag, timer and glow
                    // are set here directly.
                    GoldPack = true;
                    goldPackTimer.Reset();
                    transform.Find("GoldGlow").gameObject.SetActive(true);
                    GetItem(position, itemType, GunMode.NormalGun, false);
                    pChar.soundManager.PlaySound(PlayerSoundManager.PlayerSound.GOLDPACKCATCH);
                    break;
                case ItemType.MEGAGUN:
                    GetItem(position, itemType, GunMode.MegaGun);
                    break;
                case ItemType.HOMINGGUN:
                    GetItem(position, itemType, GunMode.HomingGun);
                    break;
                case ItemType.WATERINGCAN:
                    GetItem(position, itemType, GunMode.WateringCan);
                    break;
                case ItemType.LASERCANON:
                    GetItem(position, itemType, GunMode.LaserCanon);
                    break;
            }
        }

        public void Gift()
        {
            // Picks a type through itemsAvailable.random() and grants it at the player's own
            // position.
            ItemType itemType = pChar.gameManager.itemsAvailable.random();
            GetNewItem(itemType, transform.position);
        }

        /// <summary>
        /// Sets the default animation, replacing a "break" left by an earlier BreakHelmet, then
        /// pins the helmet to the player's HATBONE bone without following that bone's rotation.
        /// </summary>
        void ActivateSpikeHelmet()
        {
            pChar.playerAnim.skeletonAnim.transform.Find("SpikeHelmet").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "default";
            spikeHelmetTimer.Reset();
            SpikeHelmet = true;
            pChar.playerAnim.skeletonAnim.transform.Find("SpikeHelmet").gameObject.SetActive(true);
            pChar.playerAnim.skeletonAnim.transform.Find("SpikeHelmet").GetComponent<Spine.Unity.BoneFollower>().skeletonRenderer = pChar.playerAnim.skeletonAnim;
            pChar.playerAnim.skeletonAnim.transform.Find("SpikeHelmet").GetComponent<Spine.Unity.BoneFollower>().boneName = "HATBONE";
            pChar.playerAnim.skeletonAnim.transform.Find("SpikeHelmet").GetComponent<Spine.Unity.BoneFollower>().followBoneRotation = false;
        }

        void DeactivateSpikeHelmet()
        {
            pChar.playerAnim.skeletonAnim.transform.Find("SpikeHelmet").gameObject.SetActive(false);
            SpikeHelmet = false;
        }

        /// <summary>
        /// Starts the break animation and hands removal to breakSpikeHelmetTimer, which FixedUpdate
        /// checks; the helmet stays visible until that timer is over.
        /// </summary>
        public void BreakHelmet()
        {
            pChar.playerAnim.skeletonAnim.transform.Find("SpikeHelmet").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "break";
            SpikeHelmet = false;
            breakSpikeHelmetTimer.Reset();
            breakingSpikeHelmet = true;
        }

        /// <summary>
        /// Does nothing if the normal gun is already held; otherwise it resets the character's
        /// reserve water timer and fills the reserve bar to 1 before swapping the arm back.
        /// </summary>
        public void setNormalGun()
        {
            if (gunMode != GunMode.NormalGun)
            {
                gunMode = GunMode.NormalGun;
                pChar.reserveWaterTimer.Reset();
                UpdateReserveBar(GunMode.NormalGun, 1);
                pChar.armController.ChangeGun(gunMode, pChar.playerNumber, pChar.teamNumber);
            } 
        }
    }
}
