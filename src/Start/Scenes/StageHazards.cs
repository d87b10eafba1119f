// Each stage's own parts: its platforms and its hazard manager (the LevelGimmick the match manager
// tells about falls), by the index of GameConst.sceneNames.
using System;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using static Splash.Start.SceneKit;
using static Splash.Start.StageScene;

namespace Splash.Start
{
    /// <summary>
    /// Each stage builder adds its objects to the scene being built through the SceneKit helpers.
    /// It returns the component StageScene.Build stores as the manager's levelGimmick, or null when
    /// the stage has none: Kittymanjaro, Tomb of Mechanica and Cosmic Chaos. The builders that call
    /// GameObject.Find depend on StageScene.Build having made the game limit and the spawn before
    /// calling Build here.
    /// </summary>
    public static class StageHazards
    {
        /// <summary>The owls' stage climbs and falls with its camera.</summary>
        public static bool MovingStage(int stage)
        {
            // StageScene.Build passes this to StageCamera, which adds a MovingCamera only when it
            // is true. Index 2 is also the case Build sends to SerengHooty, which then moves that
            // same camera.
            return stage == 2;
        }

        public static LevelGimmick Build(int stage, LocalGameManager manager, Camera camera)
        {
            // The cases follow GameConst.sceneNames, since StageScene.RegisterAll gives each scene
            // its index in that array. Any index past 8, or below 0, falls to the default, so a
            // tenth scene name would get Cosmic Chaos.
            switch (stage)
            {
                case 0: return Kittymanjaro();
                case 1: return DiamondScrapZone();
                case 2: return SerengHooty(camera);
                case 3: return MorphingMansion();
                case 4: return StormTango();
                case 5: return TombOfMechanica();
                case 6: return LuchaSteps();
                case 7: return GambleRumble();
                case 8: return TicTocHavoc();
                default: return CosmicChaos();
            }
        }

        /// <summary>Every FMOD event path field of the component gets a placeholder path.</summary>
        public static T Events<T>(T c) where T : Component
        {
            // The paths are keyed by the runtime type's name, not by T:
            // Events(pipeAnim.Add<Pipe>()) uses "Pipe". The result is returned, so a builder can
            // wrap the call that creates a component and keep using what comes back.
            return c.Events(c.GetType().Name);
        }

        /// <summary>A platform drawn by a skeleton, solid on the given layer.</summary>
        static SkeletonAnimation AnimPlatform(string name, Transform parent, float x, float y, float width, string layer = "Ground")
        {
            SkeletonAnimation a = Anim(name, parent, x, y, "idle", true);
            a.gameObject.layer = LayerMask.NameToLayer(layer);
            // The box is centred on the object, so a platform placed at y is solid from y - 0.2 to
            // y + 0.2. A TangoPlatform at y 0, for example, has its top at 0.2.
            a.Add<BoxCollider2D>().size = new Vector2(width, 0.4f);
            return a;
        }

        /// <summary>Kitties climb the mountain's sides; they ignore the hazards option.</summary>
        static LevelGimmick Kittymanjaro()
        {
            Floor();
            KittyManager kitties = Make<KittyManager>("KittyManager");
            // The kitty prefab loops its climb animation, and KittyManager receives it by field
            // name.
            kitties.Set("kittyPrefab", Prefab(Anim("Kitty", null, 0f, 0f, "climb", true).gameObject));
            return null;
        }

        /// <summary>A pipe, its jet (found four levels above the jet's collider) and its animation.</summary>
        static Pipe PipeObject(string name, Transform parent, float x, float y, float angle)
        {
            SkeletonAnimation pipeAnim = Anim(name, parent, x, y, "idle");
            // Turning the pipe turns its whole hierarchy. At 180 degrees the jet's 1 up and the
            // water's 2 up both point down, so PipeTop at y 5.5 sprays toward the floor.
            pipeAnim.transform.localEulerAngles = new Vector3(0f, 0f, angle);
            pipeAnim.Add<PipeAnim>();
            Pipe pipe = Events(pipeAnim.Add<Pipe>());
            pipe.updatePipeDir = true;
            GameObject mount = Make("Jet", pipeAnim.transform);
            SkeletonAnimation jet = Anim("WaterJet", mount.transform, 0f, 1f);
            GameObject stream = Make("Stream", jet.transform, 0f, 0f, false);
            // The trigger is centred 2 out from the stream and is 4 long, so it covers from the
            // jet's origin to 4 units out along the pipe's direction.
            BoxCollider2D water = Make<BoxCollider2D>("Water", stream.transform, 0f, 2f);
            water.gameObject.layer = LayerMask.NameToLayer("Water");
            water.size = new Vector2(1f, 4f);
            water.isTrigger = true;
            pipe.Set("m_WaterJetAnim", jet);
            return pipe;
        }

        /// <summary>Pipes around the scrap yard spray jets that push the fighters.</summary>
        static LevelGimmick DiamondScrapZone()
        {
            Floor();
            PipeManager pipes = Events(Make<PipeManager>("PipeManager"));
            // The left and right pipes sit at x -7 and 7, y -5, below the floor whose top is at
            // -3, and they point up. The top pipe hangs at y 5.5 and points down.
            PipeObject("PipeLeft", pipes.transform, -7f, -5f, 0f);
            PipeObject("PipeRight", pipes.transform, 7f, -5f, 0f);
            PipeObject("PipeTop", pipes.transform, 0f, 5.5f, 180f);
            SpriteRenderer snow = SpriteObject("SnowPipe", null, 8.5f, 2f);
            PolygonCollider2D ice = Make<PolygonCollider2D>("Ice", snow.transform);
            ice.gameObject.layer = LayerMask.NameToLayer("Icey");
            ice.isTrigger = true;
            // The ice trigger keeps the shape a new PolygonCollider2D gets by default and starts
            // disabled. SnowPipe holds it as m_Collider, along with the single Snow particle
            // system.
            ice.enabled = false;
            SnowPipe snowPipe = snow.Add<SnowPipe>();
            snowPipe.Set("m_Collider", ice);
            snowPipe.Set("iceyParticules", new[] { Make<ParticleSystem>("Snow", snow.transform) });
            PipeMaze maze = Make<PipeMaze>("PipeMaze");
            // The maze's two points, at (-2, 4) and (2, 4), are children of the maze, so moving
            // the maze moves them.
            maze.childPoints = new[] { Make("Point0", maze.transform, -2f, 4f).transform, Make("Point1", maze.transform, 2f, 4f).transform };
            // Only the PipeManager is returned; the snow pipe and the maze are not handed to the
            // match manager.
            return pipes;
        }

        /// <summary>
        /// A climbing stage: the camera, the limits, the spawn and the platforms move together;
        /// owl nests break under stomps.
        /// </summary>
        static LevelGimmick SerengHooty(Camera camera)
        {
            // This stage has no ledges. The level object is kept because it is one of the objects
            // the stage moves.
            GameObject level = Floor(false);
            SerengManager owls = Events(Make<SerengManager>("SerengManager"));
            owls.killring = Anim("KillRing", owls.transform, 0f, 0f, null, false, false).gameObject;
            owls.Set("flyingOwlsPrefab", Prefab(Anim("FlyingOwls", null, 0f, 0f, "going_up", true).gameObject));
            GameObject tinyOwls = Make("TinyOwls");
            // Three owls are placed at x -0.4, 0 and 0.4, y 0.3, with their colliders off. The
            // group is saved whole as the prefab each nest receives.
            for (int i = 0; i < 3; i++)
            {
                SkeletonAnimation owl = Anim("TinyOwl" + i, tinyOwls.transform, -0.4f + 0.4f * i, 0.3f, "idle", true);
                owl.Add<CircleCollider2D>().enabled = false;
                owl.Add<SerengTinyOwl>();
            }
            Prefab(tinyOwls);
            SerengPlatform[] platforms = new SerengPlatform[4];
            float[] xs = { -4f, 4f, -2f, 2f };
            for (int i = 0; i < 4; i++)
            {
                // Indices 0 and 1 are nests at x -4 and 4 on y 0; indices 2 and 3 are plain
                // platforms at x -2 and 2 on y 3.
                SkeletonAnimation p = AnimPlatform("Nest" + i, level.transform, xs[i], i < 2 ? 0f : 3f, 2.4f);
                // usedByEffector, together with the PlatformEffector2D, makes a one-way platform a
                // fighter can jump through from below. The kinematic body lets the stage move the
                // platform without gravity acting on it.
                p.GetComponent<BoxCollider2D>().usedByEffector = true;
                p.Add<Rigidbody2D>().isKinematic = true;
                p.Add<PlatformEffector2D>();
                if (i < 2)
                {
                    // A SerengNest is stored in the SerengPlatform array, so it must be a kind of
                    // SerengPlatform.
                    SerengNest nest = Events(p.Add<SerengNest>());
                    nest.Set("tinyOwlsPrefab", tinyOwls);
                    platforms[i] = nest;
                }
                else
                {
                    platforms[i] = p.Add<SerengPlatform>();
                }
            }
            owls.Set("platforms", platforms);
            Parrallax back = Make<Parrallax>("Parrallax");
            back.amplitude = 5f;
            owls.movingParrallaxs = new[] { back };
            // GameObject.Find returns null when no object has the name, so GameLimit and Spawn
            // must already exist; StageScene.Build makes them before it calls StageHazards.Build.
            // The camera is the one StageCamera gave a MovingCamera, since MovingStage is true
            // only for this stage.
            owls.movingObjects = new[] { level, GameObject.Find("GameLimit"), GameObject.Find("Spawn"), camera.gameObject };
            return owls;
        }

        /// <summary>Four torch-lit platforms, one per player, fade out and come back.</summary>
        static LevelGimmick MorphingMansion()
        {
            Floor(false);
            GhostPlatformManager ghosts = Make<GhostPlatformManager>("GhostPlatformManager");
            // The x values are in the same order as Spawn's points, so playerNumber i + 1 puts
            // player 1's platform at -4.5, player 2's at 4.5, player 3's at -1.5 and player 4's at
            // 1.5, each over that player's spawn point.
            float[] xs = { -4.5f, 4.5f, -1.5f, 1.5f };
            for (int i = 0; i < 4; i++)
            {
                SpriteRenderer r = SpriteObject("GhostPlatform" + i, ghosts.transform, xs[i], 0.5f, true, Sprite("GhostPlatform", 2.4f, 0.4f));
                r.gameObject.layer = LayerMask.NameToLayer("Ground");
                BoxCollider2D box = r.Add<BoxCollider2D>();
                box.size = new Vector2(2.4f, 0.4f);
                box.usedByEffector = true;
                r.Add<PlatformEffector2D>();
                // The torch sits 0.6 above its platform and carries the spotlight as its child.
                SkeletonAnimation torch = Anim("torch", r.transform, 0f, 0.6f, "on", true);
                Make<Light>("Spotlight", torch.transform);
                GhostPlatform platform = Events(r.Add<GhostPlatform>());
                platform.Set("platformsImgs", Sprites("GhostPlatform", 4));
                platform.Set("playerNumber", i + 1);
            }
            // Boo has no parent, hangs at y 3 and starts on its hidden animation.
            ghosts.Set("m_SkeletonBoo", Anim("Boo", null, 0f, 3f, "hidden"));
            return ghosts;
        }

        /// <summary>Storms blow the fighters sideways; lampposts swing and clouds drift.</summary>
        static LevelGimmick StormTango()
        {
            GameObject level = Floor(false);
            StormManager storm = Events(Make<StormManager>("StormManager"));
            SkeletonAnimation[] platforms = new SkeletonAnimation[4];
            float[] xs = { -4.5f, 4.5f, -1.5f, 1.5f };
            for (int i = 0; i < 4; i++)
            {
                // These are four swinging platforms at y 0, in the same x order as the spawns,
                // collected for StormManager.
                platforms[i] = AnimPlatform("TangoPlatform" + i, level.transform, xs[i], 0f, 2.4f);
                platforms[i].Add<TangoPlatform>();
            }
            storm.platforms = platforms;
            storm.alert = SpriteObject("Alert", storm.transform, 0f, 0f, false).gameObject;
            // The back clouds scroll at y 3 and the front ones at y 2; the waves strip runs at y
            // -4.5, below the floor's top at -3.
            storm.clouds = new[] { Filler("CloudsBack", 3f), Filler("CloudsFront", 2f) };
            storm.waves = Filler("Waves", -4.5f);
            storm.Set("waterParticulePrefab", WataFX());
            Rigidbody2D lamp = Make<Rigidbody2D>("Lamppost", null, 0f, 1.5f);
            lamp.isKinematic = true;
            // As a kinematic body with a trigger circle, the lamppost detects fighters without
            // being pushed by them.
            lamp.Add<CircleCollider2D>().isTrigger = true;
            lamp.Add<Lamppost>();
            SpriteObject("Cloud", null, -6f, 4f).Add<Cloud>();
            return storm;
        }

        /// <summary>A strip of tiles repeated across the view.</summary>
        static BackgroundFiller Filler(string name, float y)
        {
            // Each strip starts at x -9.6 with one tile child, a base width of 4 and a horizontal
            // speed of 0.5.
            BackgroundFiller filler = Make<BackgroundFiller>(name, null, -9.6f, y);
            Anim(name + "Tile", filler.transform, 0f, 0f, "idle", true);
            filler.baseWidth = 4f;
            filler.move = true;
            filler.Set("xSpeed", 0.5f);
            return filler;
        }

        /// <summary>The tomb's four coloured platforms; its sentinel guns come with the item.</summary>
        static LevelGimmick TombOfMechanica()
        {
            GameObject level = Floor(false);
            MechanicaManager tomb = Make<MechanicaManager>("MechanicaManager");
            SkeletonAnimation[] platforms = new SkeletonAnimation[4];
            float[] xs = { -4.5f, 4.5f, -1.5f, 1.5f };
            for (int i = 0; i < 4; i++)
            {
                // These are plain skeleton platforms with no platform script; MechanicaManager
                // gets all four.
                platforms[i] = AnimPlatform("MechanicaPlatform" + i, level.transform, xs[i], 0f, 2.4f);
            }
            tomb.Set("platforms", platforms);
            // Returning null leaves levelGimmick empty even though a MechanicaManager is in the
            // scene.
            return null;
        }

        /// <summary>
        /// Two pans hang from the ends of a beam turning on a hinge, over a pit on either side of
        /// the floor: a fighter's weight sinks its pan, and a low pan has the big head spit fireballs.
        /// </summary>
        static LevelGimmick LuchaSteps()
        {
            // The level is built here instead of by Floor. A short floor 5 wide spans x -2.5 to
            // 2.5 with its top at -3. Each pit floor is 3 wide, centred at x -4.5 or 4.5, with its
            // top at -4.9, which is 1.9 lower.
            GameObject level = Make("Level");
            Ground("Floor", level.transform, 0f, -3.25f, 5f);
            Ground("PitLeft", level.transform, -4.5f, -5.15f, 3f);
            Ground("PitRight", level.transform, 4.5f, -5.15f, 3f);
            // The head starts on its closed animation at y 4 and carries the LuchaManager.
            SkeletonAnimation head = Anim("LuchaManager", null, 0f, 4f, "closed", true);
            // Every child of the head is a smoke puff.
            Anim("Smoke0", head.transform, -1f, 0f);
            Anim("Smoke1", head.transform, 1f, 0f);
            LuchaManager lucha = head.Add<LuchaManager>();
            Rigidbody2D anchor = Make<Rigidbody2D>("Anchor", null, 0f, 2f);
            // A HingeJoint2D with no connected body pins the anchor to its world point, (0, 2), so
            // the beam can only turn.
            anchor.Add<HingeJoint2D>();
            // Its ends, 4.5 out, as hard to move as a pan.
            anchor.inertia = 20f;
            GameObject[] pans = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                float x = i == 0 ? -4.5f : 4.5f;
                // The pans have no parent. Each sits at y -3.2, over a pit, at the same x as the
                // beam end it hangs from.
                SkeletonAnimation pan = AnimPlatform(i == 0 ? "BalanceLeft" : "BalanceRight", null, x, -3.2f, 2.6f);
                // Child 0: the lock the head opens while it fires.
                Anim("Lock", pan.transform, 0f, 0.3f, "idle", true);
                // The pan gets a dynamic body, so it sinks under a fighter's weight and is held up
                // only by its chain.
                pan.Add<Rigidbody2D>();
                DistanceJoint2D chain = pan.Add<DistanceJoint2D>();
                chain.connectedBody = anchor;
                // Turning auto-configuration off keeps connectedAnchor as set: (x, 0) in the
                // anchor's space, which is the beam's end 4.5 out on that side.
                chain.autoConfigureConnectedAnchor = false;
                chain.connectedAnchor = new Vector2(x, 0f);
                Events(pan.Add<LuchaPlatform>());
                pans[i] = pan.gameObject;
            }
            lucha.Set("luchaBalances", pans);
            lucha.Set("m_Anchor", anchor);
            lucha.Set("m_FireballPrefab", FireballPrefab());
            lucha.Set("superGlow", SpriteObject("SuperGlow", null, 0f, 4f, false).gameObject);
            return lucha;
        }

        static Fireball FireballPrefab()
        {
            // With zero gravity the fireball travels only on the velocity it is given. Its trigger
            // on the Fireball layer detects contact without pushing.
            SkeletonAnimation fire = Anim("Fireball", null, 0f, 0f, "idle", true);
            fire.gameObject.layer = LayerMask.NameToLayer("Fireball");
            fire.Add<Rigidbody2D>().gravityScale = 0f;
            fire.Add<CircleCollider2D>().isTrigger = true;
            Fireball fireball = Events(fire.Add<Fireball>());
            // Each call builds a separate prefab, so Lucha Steps and Gamble Rumble each get their
            // own.
            Prefab(fire.gameObject);
            return fireball;
        }

        /// <summary>
        /// A slot machine spun by stomping its platform: bonuses, hazards (fireballs, pipes, bombs)
        /// or moving platforms.
        /// </summary>
        static LevelGimmick GambleRumble()
        {
            Floor(false);
            CasinoManager casino = Events(Make<CasinoManager>("CasinoManager"));
            casino.Set("slotEvents", new string[(int)SlotResult.LENGTH]);
            Events(casino);
            casino.slotText = Label("SlotText", casino.transform, 0f, 3.5f);
            casino.slotMachine = Anim("SlotMachine", casino.transform, 0f, 3f, "idle", true);

            // The slot platform sits at y -1, with its top at -0.8, below the slot machine at y 3.
            SkeletonAnimation slot = AnimPlatform("SlotPlatform", casino.transform, 0f, -1f, 2f);
            slot.Add<Rigidbody2D>().isKinematic = true;
            SlotPlatform slotPlatform = slot.Add<SlotPlatform>();
            slotPlatform.Set("m_Anim", slot);
            slotPlatform.platformText = Label("PlatformText", slot.transform, 0f, -0.5f);
            casino.slotPlatform = slotPlatform;

            GameObject[] platforms = new GameObject[4];
            SkeletonAnimation[] spots = new SkeletonAnimation[4];
            float[] xs = { -4.5f, 4.5f, -1.5f, 1.5f };
            Vector3[] low = new Vector3[4], high = new Vector3[4];
            // The platforms' art: they vanish and come back within the half second of a shuffle.
            SkeletonDataAsset art = new SkeletonDataAsset();
            // Disappearing takes 0.2 s and reappearing 0.2 s, 0.4 s in all, which fits inside the
            // half-second shuffle. All four platforms share this one asset.
            art.GetSkeletonData(true).FindAnimation("disappear").duration = 0.2f;
            art.GetSkeletonData(true).FindAnimation("reappear").duration = 0.2f;
            for (int i = 0; i < 4; i++)
            {
                // High enough over the slot platform for a fighter to come down on it.
                GameObject holder = Make("PlatformHolder" + i, null, xs[i], 1f);
                SkeletonAnimation platform = AnimPlatform("CasinoPlatform" + i, holder.transform, 0f, 0f, 2.4f);
                platform.skeletonDataAsset = art;
                platforms[i] = platform.gameObject;
                spots[i] = Anim("FrontSpot" + i, casino.transform, xs[i], 1f);
                // Position set 0 keeps each platform at y 1 and set 1 raises it to 2.5, both at
                // that platform's own x.
                low[i] = new Vector3(xs[i], 1f, 0f);
                high[i] = new Vector3(xs[i], 2.5f, 0f);
            }
            casino.platforms = platforms;
            casino.frontSpots = spots;
            casino.spawnRoot = GameObject.Find("Spawn");
            casino.positions.Add(new CasinoManager.PlatformPositions { positions = low });
            casino.positions.Add(new CasinoManager.PlatformPositions { positions = high });

            // Its pipes fire only when the slot draws them.
            PipeManager pipes = Events(Make<PipeManager>("PipeManager"));
            pipes.timingSplash = false;
            PipeObject("PipeLeft", pipes.transform, -7f, -5f, 0f);
            PipeObject("PipeRight", pipes.transform, 7f, -5f, 0f);
            casino.pipeManager = pipes;
            casino.fireballPrefab = FireballPrefab();
            // The fireball backdrop sits far below the floor, at y -9.4.
            casino.fireballBG = SpriteObject("FireballBG", null, 0f, -9.4f).gameObject;
            // The bomb is built the same way as StageScene.BombWata does it, under the name
            // CasinoBomb.
            BombWater bomb = Shot<BombWater>("CasinoBomb", 0.5f);
            bomb.wataPrefab = FighterParts.Water();
            bomb.Set("m_SkeletonAnimation", bomb.GetComponent<SkeletonAnimation>());
            casino.bombWaterPrefab = bomb;
            return casino;
        }

        /// <summary>
        /// The clock tower: platforms circle on its hands, spikes sweep across and stomping a
        /// podium turns the clock.
        /// </summary>
        static LevelGimmick TicTocHavoc()
        {
            Floor(false);
            TicTacManager clock = Events(Make<TicTacManager>("TicTacManager"));
            MovingPlatform[] platforms = new MovingPlatform[3];
            // Three platforms on the MovingPlatform layer step up from left to right: (-6, 1), (0,
            // 2) and (6, 3).
            for (int i = 0; i < platforms.Length; i++)
            {
                SkeletonAnimation p = AnimPlatform("TicTacPlatform" + i, null, -6f + 6f * i, 1f + i, 2.4f, "MovingPlatform");
                p.Add<Rigidbody2D>().isKinematic = true;
                platforms[i] = p.Add<TicTacPlatform>();
            }
            clock.Set("platforms", platforms);

            Rigidbody2D spike = Make<Rigidbody2D>("Spikes");
            // The body is kinematic, so neither gravity nor forces move the spikes; their trigger
            // detects fighters.
            spike.isKinematic = true;
            spike.Add<SpriteRenderer>().sprite = Sprite("Spikes", 1f, 1f);
            spike.Add<BoxCollider2D>().isTrigger = true;
            clock.Set("spikePrefab", spike.Add<Spikes>());
            Prefab(spike.gameObject);

            GameObject root = Make("ClockPlatformRoot", null, 0f, 0f);
            for (int i = 0; i < 2; i++)
            {
                SkeletonAnimation podium = AnimPlatform("ClockPlatform" + i, root.transform, i == 0 ? -3f : 3f, 2.5f, 2f);
                // Each podium sits at x -3 or 3, y 2.5, under the shared root, and gets the clock
                // manager directly.
                podium.Add<ClockPlatform>().Set("ticTacManager", clock);
            }
            clock.Set("clockPlatformRoot", root);
            clock.Set("towerAnim", Anim("Tower", null, 0f, 0f, "idle", true));
            clock.Set("bgAnim", Anim("ClockBackground", null, 0f, 0f, "idle", true));
            // Both nails share the point (0, 3).
            clock.Set("minuteNail", SpriteObject("MinuteNail", null, 0f, 3f).gameObject);
            clock.Set("hourNail", SpriteObject("HourNail", null, 0f, 3f).gameObject);
            return clock;
        }

        /// <summary>Space: falling light lines and a scrolling star field; no hazard.</summary>
        static LevelGimmick CosmicChaos()
        {
            Floor();
            FallingLine lines = Make<FallingLine>("FallingLine");
            for (int i = 0; i < 3; i++)
            {
                // Three thin lines, 0.1 by 2, are placed at x -6, 0 and 6, y 3, as children of
                // FallingLine.
                SpriteObject("Line" + i, lines.transform, -6f + 6f * i, 3f, true, Sprite("Line", 0.1f, 2f));
            }
            MovingBackground back = Make<MovingBackground>("MovingBackground");
            SpriteObject("Reference", back.transform);
            return null;
        }
    }
}
