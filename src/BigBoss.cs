/*
 * Runs a two-handed arcade boss as a state machine ticked from Update. Idle periods end in a
 * weighted random attack, a sideways move between three slots, or a laugh that spawns letter
 * objects. Rising damage on the shared lifebar cuts in with a hit that leads into a super phase.
 * In that phase the boss hides, spawns one of its super prefabs and deactivates itself until
 * UnSuper brings it back through SUPER_IN. Trigger contacts are filtered and turned into lifebar
 * damage from water, punches, lasers or supers.
 */
using UnityEngine;

namespace Splash
{
  public class BigBoss : MonoBehaviour
  {
    /// <summary>
    /// Two by default; the HARD branch of Update addresses hands[0] and hands[1] directly, so at
    /// least two entries are needed.
    /// </summary>
    [SerializeField] private BigBossHand[] hands = new BigBossHand[2];
    [SerializeField] private BigBossEye[] eyes;
    public enum BossPos
    {
      MIDDLE,
      LEFT,
      RIGHT,
      LENGTH
    }

    private BossPos bossPoss;
    private ArcadeManager arcadeManager;
    public ArcadeGameManager gameManager;
    private BossLifebar lifebar;

    /// <summary>
    /// Together with teamNumber, marks punches to ignore; water from a player with this number also
    /// earns that player no super charge.
    /// </summary>
    private PlayerNumber playerNumber = PlayerNumber.P4;
    public int teamNumber = 2;
    private Vector3 movePos = Vector3.right * 3;
    private Chronometer moveTimer = new Chronometer(-1,2.5f);

    /// <summary>
    /// Compared with animTimer.CurrentTime() during GWAHAHA. The same counter indexes letters, so
    /// both hold four entries.
    /// </summary>
    private float[] gwahahahaTimings = { 0.148f, 0.741f, 1.109f, 1.502f };
    private int gwahahahaIndex;
    private const int gwahahahaNmb = 4;
    private BigBossLetter[] letters = new BigBossLetter[gwahahahaNmb];
    [SerializeField] private BigBossLetter letterPrefab;
    /// <summary>
    /// Letter i is placed at the boss position plus this offset plus i times letterPrefabDistance;
    /// for i = 2 the offset is (1.5, -4.5, -4.5).
    /// </summary>
    private Vector3 letterOriginPos = -Vector3.one * 4.5f;
    private Vector3 letterPrefabDistance = Vector3.right * 3;

    private Rigidbody2D m_Body;
    private PolygonCollider2D m_Collider;
    private Spine.Unity.SkeletonAnimation m_Anim;
    private MeshRenderer m_Renderer;

    private Vector3 targetPos = Vector3.zero;

    /// <summary>
    /// Relative weights for ChooseAttack, indexed by BossAttack value. They sum to 30, so the first
    /// two each have a 1 in 3 chance and the last two 1 in 6.
    /// </summary>
    private int[] bossAttackProb = { 10, 10, 5, 5 };

    private Chronometer idleTimer = new Chronometer(3, 3);
    private Chronometer superTimer = new Chronometer(-1, 5);
    private Chronometer animTimer = new Chronometer(-1, 0);

    private BossState bossState;

    /// <summary>
    /// Multiplies the damage fraction in Update; together with superNmb it sets how many
    /// HIT-and-super cycles happen as life drops.
    /// </summary>
    public float totalSuperNmb = 5.2f;
    private int superNmb;
    [SerializeField] SuperBoss[] supers;

    private bool dead;

    [FMODUnity.EventRef]
    [SerializeField] private string bossDeathEvent;
    [FMODUnity.EventRef]
    public string bossExplosion2Event;
    [FMODUnity.EventRef]
    [SerializeField] private string bossGwahahaEvent;
    private FMOD.Studio.EventInstance gwahahaInstance;
    [FMODUnity.EventRef]
    [SerializeField] private string bossLaughEvent;
    [FMODUnity.EventRef]
    [SerializeField] private string bossPainBigEvent;
    [FMODUnity.EventRef]
    [SerializeField] private string bossPainSmallEvent;

    /// <summary>
    /// Caches components and finds the object named GameManager, whose arcadeManager and
    /// currentLifeBar are used from then on. Hands start IDLE with colliders off.
    /// </summary>
    private void Start()
    {
      m_Renderer = GetComponent<MeshRenderer>();
      m_Anim = GetComponent<Spine.Unity.SkeletonAnimation>();
      m_Body = GetComponent<Rigidbody2D>();
      m_Collider = GetComponent<PolygonCollider2D>();

      gameManager = GameObject.Find("GameManager").GetComponent<ArcadeGameManager>();
      arcadeManager = gameManager.arcadeManager;
      lifebar = gameManager.currentLifeBar;

      for (BigBossHandType i = BigBossHandType.LEFT; (int)i < hands.Length; ++i)
      {
        hands[(int)i].GetComponent<CircleCollider2D>().enabled = false;
        hands[(int)i].bossHandState = BossHandState.IDLE;
      }
    }

    /// <summary>
    /// True only if every hand reports IDLE, which is how ATTACKING returns to IDLE.
    /// </summary>
    private bool CheckHandIdle()
    {
      foreach (var hand in hands)
        if (hand.bossHandState != BossHandState.IDLE)
          return false;
      return true;
    }

    /// <summary>
    /// Roulette selection over bossAttackProb. With weights 10, 10, 5, 5 and a roulette of 22, the
    /// running sum goes 10, 20, then 25 &gt; 22, so index 2 is returned and cast to BossAttack.
    /// </summary>
    private BossAttack ChooseAttack()
    {
      var totalProb = 0;
      for (int i = 0; i < bossAttackProb.Length; ++i)
        totalProb += bossAttackProb[i];

      int roulette = Random.Range(0, totalProb);
      var accumulated = 0;
      var chosenAttack = 0;
      for (chosenAttack = 0; chosenAttack < bossAttackProb.Length; ++chosenAttack)
      {
        // The test is > roulette, so a roulette of 0 always lands on the first attack, and each
        // bucket holds exactly as many values as its weight.
        if (accumulated + bossAttackProb[chosenAttack] > roulette) break;
        accumulated += bossAttackProb[chosenAttack];
      }
      return (BossAttack)chosenAttack;
    }

    /// <summary>
    /// Starts the super phase after HIT: hands get SUPER and the exit animation plays. Physics and
    /// collider go off until UnSuper. superNmb counts this super for the threshold in Update.
    /// </summary>
    private void ActivateSuper()
    {
      foreach (var hand in hands)
        hand.SetNextAttack(BossAttack.SUPER);

      superTimer.Reset();
      SetState(BossState.SUPER_OUT);

      animTimer.Reset();
      m_Anim.AnimationName = "SuperPhaseOut";

      m_Body.simulated = false;
      m_Collider.enabled = false;

      ++superNmb;
    }

    /// <summary>
    /// The integer Random.Range excludes 3, so only supers 0 to 2 are drawn. The spawned super gets
    /// a reference to this boss, then the boss deactivates, which stops its Update.
    /// </summary>
    private void Super()
    {
      var rand = (BossSuper)Random.Range(0, 3);
      if (Debug.isDebugBuild)
        Debug.Log("Big Boss Throw " + rand);
      var super = Instantiate(supers[(int)rand]);
      super.bigBoss = this;
      gameObject.SetActive(false);
    }

    /// <summary>
    /// Reactivates the object first, then restores the hands, plays SUPER_IN and turns the collider
    /// and physics back on.
    /// </summary>
    public void UnSuper()
    {
      gameObject.SetActive(true);
      foreach (var hand in hands)
        hand.UnSuper();

      SetState(BossState.SUPER_IN);

      animTimer.Reset();

      idleTimer.Reset();
      m_Collider.enabled = true;
      m_Body.simulated = true;
    }

    /// <summary>
    /// Sets each state's animation, loop flag and sounds, and animTimer.period for the timed
    /// states. It never resets timers, so callers that need a fresh countdown call Reset
    /// afterwards.
    /// </summary>
    private void SetState(BossState state)
    {
      bossState = state;
      switch (bossState)
      {
        case BossState.IDLE:
          m_Anim.loop = true;
          m_Anim.AnimationName = "idle";
          break;
        case BossState.GWAHAHA:
          m_Anim.loop = false;
          m_Anim.AnimationName = "gwahahaha";
          animTimer.period = m_Anim.GetAnimDuration("gwahahaha");
          gwahahaInstance = SoundManager.CreateSoundInstance(bossGwahahaEvent);
          gwahahaInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
          gwahahaInstance.setVolume(SoundManager.maxVolume);
          gwahahaInstance.start();
          gwahahaInstance.release();
          break;
        case BossState.HIT:
          // Below 75 life the big pain sound plays; otherwise the small one.
          if (lifebar.currentLife < 75)
            SoundManager.PlayOneShot(bossPainBigEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1f);
          else
            SoundManager.PlayOneShot(bossPainSmallEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1f);
          m_Anim.loop = false;
          m_Anim.AnimationName = "hit";
          animTimer.period = m_Anim.GetAnimDuration("hit");
          break;
        case BossState.SUPER_OUT:
          m_Anim.loop = false;
          m_Anim.AnimationName = "SuperPhaseOut";
          animTimer.period = m_Anim.GetAnimDuration("SuperPhaseOut");
          break;
        case BossState.SUPER:
          m_Renderer.enabled = false;
          break;
        case BossState.SUPER_IN:
          m_Renderer.enabled = true;
          m_Anim.loop = false;
          m_Anim.AnimationName = "SuperPhaseIn";
          animTimer.period = m_Anim.GetAnimDuration("SuperPhaseIn");
          break;
        case BossState.ATTACKING:
          m_Anim.loop = true;
          m_Anim.AnimationName = "attacking";
          SoundManager.PlayOneShot(bossLaughEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1f);
          break;
        case BossState.LEFT:
          m_Anim.loop = true;
          m_Anim.AnimationName = "left";
          break;
        case BossState.RIGHT:
          m_Anim.loop = true;
          m_Anim.AnimationName = "right";
          break;
        case BossState.DEATH:
          m_Anim.loop = false;
          m_Anim.AnimationName = "death";
          break;
      }
    }

    /// <summary>
    /// From MIDDLE the direction is a coin flip; from an edge slot it always points back inward, so
    /// the boss stays within three slots. bossPoss and targetPos change now, and the LEFT and RIGHT
    /// cases of Update ease towards targetPos.
    /// </summary>
    private void InitMove()
    {
      BossState newState = BossState.IDLE;
      switch (bossPoss)
      {
        case BossPos.MIDDLE:
          if (Random.Range(0f, 1f) > 0.5f)
            newState = BossState.LEFT;
          else
          {
            newState = BossState.RIGHT;
          }
          break;
        case BossPos.LEFT:
          newState = BossState.RIGHT;
          break;
        case BossPos.RIGHT:
          newState = BossState.LEFT;
          break;
      }
      SetState(newState);

      switch (newState)
      {
        case BossState.LEFT:
          targetPos = transform.position - movePos;
          switch (bossPoss)
          {
            case BossPos.RIGHT:
              bossPoss = BossPos.MIDDLE;
              break;
            case BossPos.MIDDLE:
              bossPoss = BossPos.LEFT;
              break;
          }
          break;
        case BossState.RIGHT:
          switch (bossPoss)
          {
            case BossPos.LEFT:
              bossPoss = BossPos.MIDDLE;
              break;
            case BossPos.MIDDLE:
              bossPoss = BossPos.RIGHT;
              break;
          }
          targetPos = transform.position + movePos;
          break;
      }
      moveTimer.Reset();
    }

    // Update is called once per frame
    void Update()
    {
      if (dead)
        return;

      // Checked before the transitioning guard, so the boss can still die during a transition; the
      // dead flag makes this run only once.
      if (lifebar.currentLife <= 0)
      {
        dead = true;
        m_Collider.enabled = false;
        SetState(BossState.DEATH);
        foreach (var hand in hands)
          hand.Death();
        foreach (var l in letters)
          if (l != null) Destroy(l.gameObject);
        m_Anim.timeScale = 2;
        SoundManager.PlayOneShot(bossDeathEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE, string.Empty, -1f);
        return;
      }

      if (gameManager.transitioning)
        return;

      // hitToMove ends at 1 or more exactly when the scaled damage minus superNmb is at least 1.
      // If 1 - currentLife / 150 gives 0.4, it scales to 2.08: with superNmb 1 the gap 1.08 keeps
      // it unreduced and HIT follows, while with superNmb 2 it becomes 0.08.
      float hitToMove = 1 - lifebar.currentLife / 150;
      hitToMove *= totalSuperNmb;
      if (hitToMove - superNmb < 1)
        hitToMove -= superNmb;

      switch (bossState)
      {
        case BossState.IDLE:
          if (hitToMove >= 1)
          {
            SetState(BossState.HIT);
            animTimer.Reset();
            break;
          }
          idleTimer.Update(Time.deltaTime);
          if (idleTimer.Over())
          {
            switch (arcadeManager.difficulty)
            {
              case ArcadeDifficulty.NORMAL:
                {
                  // In NORMAL both hands get the same attack, and idleTimer restarts even when a
                  // move begins.
                  var rand = ChooseAttack();
                  foreach (var hand in hands)
                    hand.SetNextAttack(rand);
                  switch (rand)
                  {
                    case BossAttack.FIRE:
                    case BossAttack.LASER:
                      SetState(BossState.ATTACKING);
                      break;
                    case BossAttack.MOVE:
                      InitMove();
                      break;
                    case BossAttack.GWAHAHA:
                      SetState(BossState.GWAHAHA);
                      animTimer.Reset();
                      break;
                  }
                  idleTimer.Reset();
                  break;
                }
              case ArcadeDifficulty.HARD:
                {
                  var rand1 = ChooseAttack();
                  var rand2 = ChooseAttack();
                  // MOVE outranks GWAHAHA, which outranks a dual-hand attack. The move branch
                  // leaves idleTimer to be reset when the move ends.
                  if (rand1 == BossAttack.MOVE || rand2 == BossAttack.MOVE)
                  {
                    InitMove();
                  }
                  else if (rand1 == BossAttack.GWAHAHA || rand2 == BossAttack.GWAHAHA)
                  {
                    SetState(BossState.GWAHAHA);
                    animTimer.Reset();
                    idleTimer.Reset();
                  }
                  else
                  {
                    hands[0].SetNextAttack(rand1);
                    hands[1].SetNextAttack(rand2);
                    SetState(BossState.ATTACKING);
                    idleTimer.Reset();
                  }
                  break;
                }
            }
          }
          break;
        case BossState.HIT:
          // When the hit animation ends, the boss goes straight into the super phase.
          animTimer.Update(Time.deltaTime);
          if (animTimer.Over())
          {
            ActivateSuper();
          }
          break;
        case BossState.ATTACKING:
          // After switching to HIT the case ends, so the hand-idle check below does not set the
          // state back to IDLE in the same frame.
          if (hitToMove >= 1)
          {
            SetState(BossState.HIT);
            animTimer.Reset();
            foreach (var h in hands)
              h.ResetToIdle();
            break;
          }
          if (CheckHandIdle())
          {
            SetState(BossState.IDLE);
          }
          break;
        case BossState.GWAHAHA:
          animTimer.Update(Time.deltaTime);
          if (animTimer.Over())
          {
            SetState(BossState.IDLE);
            animTimer.Reset();
            // Spawned letters are told to transition, and the index resets for the next laugh.
            foreach (var l in letters)
              if (l != null) l.SetTransition();
            gwahahahaIndex = 0;
          }
          else if (gwahahahaIndex < gwahahahaTimings.Length && gwahahahaTimings[gwahahahaIndex] < animTimer.CurrentTime())
          {
            var l = Instantiate(letterPrefab);
            l.transform.position = transform.position + letterOriginPos + letterPrefabDistance * gwahahahaIndex;
            letters[gwahahahaIndex] = l;
            if (gwahahahaIndex == 0)
              l.letter = BigBossLetter.Letter.GWA;
            else
              l.letter = BigBossLetter.Letter.HA;
            ++gwahahahaIndex;
          }
          break;
        case BossState.SUPER_IN:
          animTimer.Update(Time.deltaTime);
          if (animTimer.Over())
          {
            SetState(BossState.IDLE);
            idleTimer.Reset();
          }
          break;
        case BossState.SUPER_OUT:
          animTimer.Update(Time.deltaTime);
          if (animTimer.Over())
          {
            SetState(BossState.SUPER);
            Super();
          }
          break;
        case BossState.SUPER:
          // superTimer only advances while the object is active, because Unity does not call
          // Update on an inactive GameObject.
          superTimer.Update(Time.deltaTime);
          if (superTimer.Over())
          {
            UnSuper();
          }
          break;
        case BossState.LEFT:
          moveTimer.Update(Time.deltaTime);
          if (moveTimer.Over())
          {
            transform.position = targetPos;
            SetState(BossState.IDLE);
            idleTimer.Reset();
          }
          else
          {
            // Cosine easing: Current() 0 gives targetPos + movePos (the start), 0.5 gives the
            // midpoint and 1 gives targetPos.
            transform.position = targetPos + movePos * (Mathf.Cos(Mathf.PI * moveTimer.Current()) + 1) / 2;
          }
          break;
        case BossState.RIGHT:
          moveTimer.Update(Time.deltaTime);
          if (moveTimer.Over())
          {
            transform.position = targetPos;
            SetState(BossState.IDLE);
            idleTimer.Reset();
          }
          else
          {
            transform.position = targetPos - movePos * (Mathf.Cos(Mathf.PI * moveTimer.Current()) + 1) / 2;
          }
          break;
      }
    }

    /// <summary>
    /// For non-water objects named with Contact, the Arm is found three parents up and the
    /// PlayerCharacter one level above it. Only a player matching both playerNumber and teamNumber
    /// is ignored; anyone else deals ScatterGun damage.
    /// </summary>
    public void ManagePunchCollision(GameObject collidingObject)
    {
      if (collidingObject.GetComponent<Wata>() == null)
      {
        var child = collidingObject;
        if (child.name.Contains("Contact"))
        {
          Arm arm = child.transform.parent.parent.parent.GetComponent<Arm>();
          PlayerCharacter player = arm.transform.parent.GetComponent<PlayerCharacter>();
          if (playerNumber == player.playerNumber && teamNumber == player.teamNumber)
            return;

          lifebar.Hit(GunMode.ScatterGun);
        }
      }
    }
    /// <summary>
    /// Water with origin NONE is ignored. Otherwise it damages with its gun mode and is finished,
    /// even without a gameManager. The origin number minus one indexes gameManager.players, and
    /// that player's SuperManager shoots too unless it is already in super mode.
    /// </summary>
    public void ManageWataCollision(GameObject collidingObject)
    {
      var wata = collidingObject.GetComponent<Wata>();
      if (wata == null) return;
      if (wata.originPlayerNumber != PlayerNumber.NONE)
      {
        if (gameManager != null)
        {
          gameManager.UpdateWataStat(wata.originPlayerNumber - 1, false, false, true);
          if (gameManager.players[(int)wata.originPlayerNumber - 1] != null
            && gameManager.players[(int)wata.originPlayerNumber - 1].GetComponent<SuperManager>() != null
            && wata.originPlayerNumber != playerNumber
            && !gameManager.players[(int)wata.originPlayerNumber - 1].GetComponent<SuperManager>().superMode)
            gameManager.players[(int)wata.originPlayerNumber - 1].GetComponent<SuperManager>().Shoot(wata.playerGunMode);
        }

        lifebar.Hit(wata.playerGunMode);
        wata.Finish();
      }
      return;
    }

    /// <summary>
    /// Acts on non-water, non-Contact objects whose great-grandparent name contains LaserCanon. The
    /// team comes from a MechanicaSentiGun when the canon sits under an object named Canon,
    /// otherwise from a PlayerCharacter, and same-team lasers do nothing.
    /// </summary>
    public void ManageLaserCanonCollision(GameObject collidingObject)
    {
      if (collidingObject.GetComponent<Wata>() == null)
      {
        var child = collidingObject;
        if (child.name.Contains("Contact")) return;
        if (child.transform.parent == null) return;

        GameObject player = child.transform.parent.parent.parent.gameObject;
        if (player.name.Contains("LaserCanon"))
        {
          int killerID = -1;
          if (player.transform.parent.name == "Canon")
            killerID = player.transform.parent.parent.GetComponent<MechanicaSentiGun>().super.m_TeamNumber;
          else
            killerID = player.transform.parent.parent.parent.GetComponent<PlayerCharacter>().teamNumber;

          if (killerID == teamNumber)
            return;

          if (Debug.isDebugBuild)
            Debug.Log("HIT BY LASER");

          lifebar.Hit(GunMode.LaserCanon);
        }

      }
    }

    /// <summary>
    /// Objects on a Water layer other than plain Water or this team's own layer (Water2 for
    /// teamNumber 2), and not named Bubble, go to all three handlers, each filtering for its own
    /// kind. The SuperCollision check is separate, so one trigger can also add a MegaGun hit.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
      var child = collision.gameObject;
      if ((LayerMask.LayerToName(child.layer).Contains("Water"))
        && (child.layer != LayerMask.NameToLayer("Water" + teamNumber))
        && (child.layer != LayerMask.NameToLayer("Water"))
        && (!child.name.Contains("Bubble")))
      {
        ManageLaserCanonCollision(child);
        ManagePunchCollision(child);
        ManageWataCollision(child);
      }

      if (child.GetComponent<SuperCollision>() != null)
      {
        lifebar.Hit(GunMode.MegaGun);
      }
    }
  }
}
