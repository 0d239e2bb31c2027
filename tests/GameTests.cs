/*
 * Drives the game through the Scene helper as a player would, by tapping, touching, dragging,
 * pausing and waiting simulated seconds, then checks the player, the GameManager, the dots, the
 * interface and PlayerPrefs. Every test begins with cleared PlayerPrefs and a freshly built scene.
 * StartRound rebuilds the scene with the tutorial marked as seen, so the tap goes straight into a
 * round, and can change settings through a configure callback. The helper properties read the
 * current scene each time they are called, so they reflect any rebuild.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps static singletons, so tests run one at a time, each on a new scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// StartRound and several tests replace this scene, and every helper below reads whichever one
    /// is current.
    /// </summary>
    private Scene _scene;

    public GameTests()
    {
        // PlayerPrefs live in a file that outlasts each test, so a best score or seen-tutorial
        // flag left by an earlier test would change the menu and what the first tap starts.
        PlayerPrefs.DeleteAll();
        _scene = Scene.Build();
    }

    Player Player => _scene.player;
    GameManager Game => _scene.game;
    /// <summary>
    /// Parses the label's text, so it checks what is shown rather than an internal counter.
    /// </summary>
    int Score => int.Parse(_scene.score.text);
    /// <summary>
    /// Takes a snapshot of the dots container's children, so a dot removed later is missing only
    /// from the next read.
    /// </summary>
    Dot[] Dots => _scene.dots.Cast<Transform>().Select(t => t.GetComponent<Dot>()).ToArray();
    // World units a finger's move of one pixel makes on the 1080-wide screen.
    const float Pixel = 2 * 2.8125f / 1080;

    static Transform Find(Component parent, string name)
    {
        // Searches only direct children and throws if no child has that name.
        return parent.transform.Cast<Transform>().First(t => t.gameObject.name == name);
    }

    /// <summary>
    /// Storing the seen flag before the build makes the following tap start a play round instead of
    /// the tutorial.
    /// </summary>
    void StartRound(Action<Scene> configure = null)
    {
        PlayerPrefs.SetInt("PLAYERSEENTUTO", 1);
        _scene = Scene.Build(configure);
        _scene.Tap();
    }

    void TouchVirus()
    {
        // The first dot is given its virus scale and placed on the player; the short wait lets a
        // frame run so the contact can end the round, as the callers then assert.
        Dots[0].SetVirusScale(1);
        Dots[0].transform.position = Player.transform.position;
        _scene.Wait(0.05f);
    }

    [Fact]
    public void TapStartsARoundThatScoresAndSpawnsEveryTick()
    {
        // On a fresh scene the toggle is on, so turning it off makes the tap start a round and not
        // the tutorial.
        _scene.Tutorial();
        _scene.Tap();

        Assert.True(_scene.canvas.GetBool("hud"));
        Assert.Equal(9, Dots.Length);
        // Each wave opens with a giver and a taker.
        Assert.InRange(Dots.Count(d => d.IsGiver), 3, 6);
        // The score rises one per tick: it is 1 by 0.35 s and 2 by 0.65 s.
        _scene.Wait(0.35f);
        Assert.Equal(1, Score);
        _scene.Wait(0.3f);
        Assert.Equal(2, Score);
        _scene.Wait(1.4f);
        // By 2.05 s the field holds four more dots than the opening nine, exactly one of them a
        // virus.
        Assert.Equal(13, Dots.Length);
        Assert.Single(Dots, d => d.IsVirus);
    }

    [Fact]
    public void MenuShowsTheStoredBestAndTheTutorialToggleUntilSeen()
    {
        // With no stored best, GetInt gives 0, so the best panel stays hidden and the tutorial
        // toggle is offered.
        Assert.False(_scene.menuBestContainer.activeSelf);
        Assert.True(_scene.tutoToggle.activeSelf);

        PlayerPrefs.SetInt("BESTSCORE", 42);
        PlayerPrefs.SetInt("PLAYERSEENTUTO", 1);
        _scene = Scene.Build();
        Assert.True(_scene.menuBestContainer.activeSelf);
        Assert.Equal("42", _scene.menuBest.text);
        Assert.False(_scene.tutoToggle.activeSelf);
    }

    [Fact]
    public void ResetPlayerPrefClearsTheBestAndTheSeenTutorial()
    {
        PlayerPrefs.SetInt("BESTSCORE", 42);
        PlayerPrefs.SetInt("PLAYERSEENTUTO", 1);
        // The flag is set during the build, so both keys stored just before are cleared and the
        // menu looks as it does for a new player.
        _scene = Scene.Build(s => Scene.Set(s.game, "resetPlayerPref", true));

        Assert.Equal(0, PlayerPrefs.GetInt("BESTSCORE"));
        Assert.Equal(0, PlayerPrefs.GetInt("PLAYERSEENTUTO"));
        Assert.False(_scene.menuBestContainer.activeSelf);
        Assert.True(_scene.tutoToggle.activeSelf);
    }

    [Fact]
    public void TutorialToggleDecidesWhatTheNextTapStarts()
    {
        // Each call flips the toggle, so two calls leave it on and the tap starts the tutorial,
        // which begins with no dots.
        _scene.Tutorial();
        Assert.False(_scene.tutoToggle.activeSelf);
        _scene.Tutorial();
        Assert.True(_scene.tutoToggle.activeSelf);

        _scene.Tap();
        Assert.True(Game.inTuto);
        Assert.Empty(Dots);
    }

    [Fact]
    public void TutorialWaitsForATouchThenRepeatsEachLessonUntilLearnt()
    {
        // Fresh PrefS leave the tutorial unseen, so nothing spawns until the first touch and
        // pausing is disabled.
        _scene.Tap();
        _scene.Wait(1);
        Assert.Empty(Dots);
        Assert.False(_scene.pauseButton.interactable);

        // Away from the giver, which passes unabsorbed and is sent again.
        _scene.Touch(540);
        _scene.Move(1080);
        _scene.Wait(1.1f);
        Assert.Single(Dots);
        _scene.Wait(6);
        Assert.Equal(2, Dots.Length);

        // Back in the middle, in the giver's path, the player absorbs it and the virus lesson
        // starts.
        _scene.Move(540);
        _scene.Wait(6);
        Assert.True(Player.hasAbsorb);
        Assert.Single(Dots, d => d.IsVirus);

        // Into the virus: the player lives, and the lesson is repeated.
        _scene.Move(1080);
        _scene.Wait(6);
        Assert.True(Player.alive);
        Assert.Equal(2, Dots.Count(d => d.IsVirus));

        // With the player back in the middle, the repeated lesson passes; the tutorial ends,
        // re-enables pausing and stores the seen flag so later taps skip it.
        _scene.Move(540);
        _scene.Wait(6);
        Assert.False(Game.inTuto);
        Assert.True(_scene.pauseButton.interactable);
        Assert.Equal(1, PlayerPrefs.GetInt("PLAYERSEENTUTO"));
    }

    [Fact]
    public void DragMovesThePlayerByTheFingersMoveAndHoldsItAtTheEdges()
    {
        StartRound();
        _scene.Touch(540);
        _scene.Move(700);
        _scene.Wait(1);
        // A 160-pixel drag from the middle moves the player about 0.833 units right of its start
        // at x 0.
        Assert.Equal(160 * Pixel, Player.transform.position.x, 2);

        // A swipe past the edge, then back: the player answers at once.
        _scene.Release();
        _scene.Touch(100);
        _scene.Move(1080);
        _scene.Wait(1);
        // Dragging from 100 to 1080 asks for 980 pixels, about 5.1 units, so the player stops at
        // the limit.
        Assert.Equal(Game.screenXLimit.y, Player.transform.position.x, 2);
        _scene.Move(980);
        _scene.Wait(1);
        // Coming back 100 pixels moves it 100 pixels' worth from the limit, so the excess of the
        // swipe is not kept.
        Assert.Equal(Game.screenXLimit.y - 100 * Pixel, Player.transform.position.x, 2);
    }

    [Fact]
    public void GiversFeedThePlayerAndTakersDrainIt()
    {
        StartRound();
        var giver = Dots.First(d => d.IsGiver);
        var taker = Dots.First(d => !d.IsGiver);
        float giverScale = giver.scale, takerScale = taker.scale;

        giver.transform.position = Player.transform.position + Vector3.up * 0.5f;
        _scene.Wait(0.1f);
        Assert.True(Player.scale > 1);
        Assert.True(giver.scale < giverScale);
        Assert.True(Score > 0);
        giver.scale = 0.01f;
        _scene.Wait(0.05f);
        // A destroyed component compares equal to null, as Unity objects do.
        Assert.True(giver == null);

        // A large player gives the taker something to drain.
        Player.scale = 3;
        taker.transform.position = Player.transform.position + Vector3.up * 0.5f;
        _scene.Wait(0.1f);
        Assert.True(Player.scale < 3);
        Assert.True(taker.scale > takerScale);
        Assert.Contains(taker.transform, _scene.attractor.targets);
        taker.transform.position = Vector3.up * 3;
        _scene.Wait(0.05f);
        // Moved three units up, out of reach, the taker leaves the attractor's targets.
        Assert.DoesNotContain(taker.transform, _scene.attractor.targets);
    }

    [Fact]
    public void AloneThePlayerShrinksByTheCurveOrAtAConstantSpeed()
    {
        StartRound();
        Player.scale = 3;
        _scene.Wait(1);
        // The curve gives 0.2 + 0.8 * 3 / 10 a second at scale 3.
        Assert.InRange(Player.scale, 2.5f, 2.65f);

        // Without the curve the loss is 0.1 a second, so 3 becomes 2.9 after one second.
        StartRound(s => s.game.usePlayerDecreaseCurve = false);
        Player.scale = 3;
        _scene.Wait(1);
        Assert.Equal(2.9f, Player.scale, 2);
    }

    [Fact]
    public void ThePlayersSizeIsCappedAndKillsOnlyWhereThoseOptionsAreOn()
    {
        StartRound();
        Player.scale = 20;
        _scene.Wait(0.01f);
        // By default scale 20 is clamped to the maximum and scale 0 is raised to 1 without
        // killing.
        Assert.Equal(Game.playerMaxScale, Player.scale);
        Player.scale = 0;
        _scene.Wait(0.01f);
        Assert.Equal(1, Player.scale);
        Assert.True(Player.alive);

        StartRound(s => s.game.playerTooSmallDies = true);
        Player.scale = 0;
        _scene.Wait(0.01f);
        Assert.False(Player.alive);
        Assert.True(_scene.canvas.GetBool("end"));

        StartRound(s => s.game.playerTooBigDies = true);
        // With playerTooBigDies on, a scale of 5.5 is enough to kill.
        Player.scale = 5.5f;
        _scene.Wait(0.01f);
        Assert.False(Player.alive);
    }

    [Fact]
    public void DifficultyRampsWithTheRoundsTimeUpToItsMaximum()
    {
        // Difficulty reaches its maximum after 4 s and viruses are off: scroll speed goes from 2
        // to 4 and scale speed from 1 to 2, so about halfway they read 3 and 1.5.
        StartRound(s => Scene.Set(s.game, "_timeToDifficultyMax", 4f, "_virusEnable", false));
        Assert.Equal(2, Game.ScrollSpeed);
        Assert.Equal(1, Game.ScaleSpeed);
        _scene.Wait(2.05f);
        Assert.Equal(3, Game.ScrollSpeed);
        Assert.Equal(1.5f, Game.ScaleSpeed);

        _scene.Wait(3.9f);
        var before = Dots;
        _scene.Wait(0.1f);
        // Except counts only the dots that appeared during the last 0.1 s, one wave; the speeds
        // stay at their maximum past 4 s.
        Assert.InRange(Dots.Except(before).Count(), 5, 7);
        Assert.Equal(4, Game.ScrollSpeed);
        Assert.Equal(2, Game.ScaleSpeed);
    }

    [Fact]
    public void AVirusEndsTheRoundWithANewRecordThatIsStored()
    {
        StartRound();
        _scene.Wait(0.35f);
        // With no stored best, the best label stays hidden during the round.
        Assert.False(_scene.best.gameObject.activeSelf);
        TouchVirus();

        Assert.False(Player.alive);
        Assert.False(Game.inGame);
        Assert.True(_scene.canvas.GetBool("end"));
        Assert.False(_scene.canvas.GetBool("hud"));
        Assert.Equal("New Record", _scene.endTitle.text);
        Assert.Equal("1", _scene.endScore.text);
        // A new record hides the end screen's best panel, and the new best of 1 is shown on the
        // menu and stored.
        Assert.False(_scene.endBestContainer.activeSelf);
        Assert.Equal("1", _scene.menuBest.text);
        Assert.Equal(1, PlayerPrefs.GetInt("BESTSCORE"));
    }

    [Fact]
    public void ReachingTheOldBestTurnsTheScoreYellowButOnlyBeatingItIsARecord()
    {
        PlayerPrefs.SetInt("BESTSCORE", 2);
        StartRound();
        Assert.Equal("2", _scene.best.text);
        _scene.Wait(0.35f);
        Assert.Equal(Color.white, _scene.score.color);
        _scene.Wait(0.3f);
        Assert.Equal(2, Score);
        // Equalling the stored best of 2 turns the score yellow, but the end screen still says
        // Score and shows the old best.
        Assert.Equal(Color.yellow, _scene.score.color);

        TouchVirus();
        Assert.Equal("Score", _scene.endTitle.text);
        Assert.True(_scene.endBestContainer.activeSelf);
        Assert.Equal("2", _scene.endBest.text);
    }

    [Fact]
    public void PauseStopsTimeAndTheRoundUntilPausedAgain()
    {
        StartRound();
        _scene.Pause();
        float y = Dots[0].transform.position.y;
        _scene.Wait(1);
        Assert.True(_scene.pausePanel.activeSelf);
        // While paused the dots do not move and the first point, due at 0.35 s, is not scored.
        Assert.Equal(y, Dots[0].transform.position.y);
        Assert.Equal(0, Score);

        _scene.Pause();
        _scene.Wait(0.35f);
        Assert.False(_scene.pausePanel.activeSelf);
        Assert.Equal(1, Score);
    }

    [Fact]
    public void QuitGoesBackToTheMenuWithAClearFieldAndAResetPlayer()
    {
        // A bomb interval of exactly 1 s guarantees a bomb by 2.05 s, and the drag moves the
        // player off center, so the checks after Quit show both are reset.
        StartRound(s => Scene.Set(s.game, "_bombSpawnInterval", new Vector2(1, 1)));
        _scene.Touch(540);
        _scene.Move(700);
        _scene.Release();
        _scene.Wait(2.05f);
        Assert.True(Game.lastBombSpawned != null);
        _scene.Pause();

        _scene.Quit();
        Assert.Equal(1, Time.timeScale);
        Assert.True(_scene.canvas.GetBool("menu"));
        Assert.False(_scene.canvas.GetBool("hud"));
        Assert.Empty(Dots);
        Assert.True(Game.lastBombSpawned == null);
        Assert.Equal(0, Player.transform.position.x);
        Assert.Equal(1, Player.scale);

        // The tutorial is already seen, so a tap after quitting starts a round with the same nine
        // opening dots.
        _scene.Tap();
        Assert.True(_scene.canvas.GetBool("hud"));
        Assert.Equal(9, Dots.Length);
    }

    [Fact]
    public void TimeIsScoreShowsTheRoundsTime()
    {
        StartRound(s => s.game.TimeIsScore = true);
        _scene.Wait(2.5f);
        // The score counts whole seconds of the round: 2.5 s shows 2, and the end screen still
        // shows 2 after the virus contact.
        Assert.Equal(2, Score);
        TouchVirus();
        Assert.Equal("2", _scene.endScore.text);
    }

    [Fact]
    public void BombClearsTheDotsAroundItAndPushesViruses()
    {
        StartRound(s => Scene.Set(s.game, "_bombSpawnInterval", new Vector2(1, 1)));
        _scene.Wait(2.05f);
        var bomb = Game.lastBombSpawned;
        var giver = Dots.First(d => !d.IsVirus);
        var virus = Dots.First(d => d.IsVirus);
        // The giver and the virus sit 1.5 units to either side of and 1 unit above the bomb, close
        // enough to be caught when it goes off.
        bomb.position = new Vector3(0, -3, 0);
        giver.transform.position = new Vector3(-1.5f, -2, 0);
        virus.transform.position = new Vector3(1.5f, -2, 0);
        int score = Score;

        _scene.Wait(0.2f);
        Assert.True(bomb == null);
        Assert.False(giver.Alive);
        Assert.True(virus.Alive);
        _scene.Wait(1f);
        Assert.InRange(Player.scale, 2.9f, 3f);
        // The virus survives the blast but is pushed from x 1.5 to beyond 2.5 within a second.
        Assert.True(virus.transform.position.x > 2.5f);
        Assert.True(Score > score);
    }

    [Fact]
    public void ASmallDotReachingThePlayerIsAbsorbedForThirtyPercentOfItsScale()
    {
        // With the cap off the whole gain counts: 1 + 0.3 * 2 = 1.6.
        StartRound(s => s.game.capPlayerChangeSize = false);
        var small = new GameObject("SmallDot").AddComponent<SmallDot>();
        small.scale = 2;
        small.transform.position = Player.transform.position;
        _scene.Wait(0.01f);

        Assert.True(small == null);
        Assert.Equal(1.6f, Player.scale, 4);
    }

    [Fact]
    public void SpawnerHandsOutEverySpotOnceBeforeStartingAgain()
    {
        var xs = Enumerable.Range(0, 5).Select(_ => _scene.spawner.GivePos().x).ToList();
        // Five calls give five different x values, and a sixth repeats one of them, which shows
        // the spots are handed out again once all five are used.
        Assert.Equal(5, xs.Distinct().Count());
        Assert.Contains(_scene.spawner.GivePos().x, xs);
    }

    [Fact]
    public void EyesInnerDotsAndTheStrokeFollowTheirReferences()
    {
        var eye = Find(Player, "Eye");
        var stroke = Find(Player, "Stroke").GetComponent<MeshRenderer>();
        // Before any round, the stroke is drawn at order 2 on layer 1.
        Assert.Equal(2, stroke.sortingOrder);
        Assert.Equal(1, stroke.sortingLayerID);

        StartRound(s => Scene.Set(s.game, "_bombSpawnInterval", new Vector2(1, 1)));
        eye = Find(Player, "Eye");
        // The eye starts with the default forward of (0, 0, 1) and, once a bomb exists, faces it
        // in x and y.
        Assert.Equal(1, eye.forward.z);
        _scene.Wait(2.05f);
        var toBomb = (Game.lastBombSpawned.position - eye.position).normalized;
        Assert.Equal(toBomb.x, eye.forward.x, 3);
        Assert.Equal(toBomb.y, eye.forward.y, 3);

        var dot = Dots[0];
        var toPlayer = (Player.transform.position - Find(dot, "Eye").position).normalized;
        Assert.Equal(toPlayer.y, Find(dot, "Eye").forward.y, 2);
        // The inner dot is the body's scale minus 0.5; at a dot scale of 0.1 that difference would
        // be negative, but the inner stays at 0.
        Assert.Equal(Find(dot, "Body").localScale.x - 0.5f, Find(dot, "Inner").localScale.x, 2);
        dot.scale = 0.1f;
        _scene.Wait(1);
        Assert.Equal(0, Find(dot, "Inner").localScale.x);
    }

    [Fact]
    public void AttractorAppliesQueuedTargetsOnceAFrameAndDrawsParticlesToThem()
    {
        var target = new GameObject("Target").transform;
        target.position = new Vector3(2, 0, 0);
        var particles = _scene.attractor.GetComponent<ParticleSystem>();
        particles.Emit(2);
        _scene.attractor.targetsToBeAdded.Add(target);
        // A queued target is not used until a frame has run.
        Assert.Empty(_scene.attractor.targets);

        _scene.Wait(0.01f);
        Assert.Equal(new[] { target }, _scene.attractor.targets);
        var drawn = new ParticleSystem.Particle[2];
        Assert.Equal(2, particles.GetParticles(drawn));
        float start = Vector3.Distance(particles.transform.position, target.position);
        // Each particle ends at least 0.1 units nearer the target than the emitter's own position
        // is.
        Assert.All(drawn, p => Assert.InRange(Vector3.Distance(p.position, target.position), 0, start - 0.1f));
    }
}
