using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps static singletons, so tests run one at a time, each on a new scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private readonly Scene _scene;

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        _scene = Scene.Build();
    }

    int Dots => _scene.dots.Cast<Transform>().Count();
    Dot[] DotList => _scene.dots.Cast<Transform>().Select(t => t.GetComponent<Dot>()).ToArray();

    void StartRound()
    {
        _scene.Tutorial();
        _scene.Tap();
    }

    [Fact]
    public void TapStartsARoundThatScores()
    {
        _scene.Tutorial();
        _scene.Tap();
        _scene.Wait(2);

        Assert.True(_scene.canvas.GetBool("hud"));
        Assert.True(Dots > 0);
        Assert.True(int.Parse(_scene.score.text) > 0);
    }

    [Fact]
    public void BombClearsTheDotsAroundItAndPushesViruses()
    {
        Scene.Set(_scene.game, "_bombSpawnInterval", new Vector2(1, 1));
        StartRound();
        _scene.Wait(2.05f);
        var bomb = _scene.game.lastBombSpawned;
        var giver = DotList.First(d => !d.IsVirus);
        var virus = DotList.First(d => d.IsVirus);
        bomb.position = new Vector3(0, -3, 0);
        giver.transform.position = new Vector3(-1.5f, -2, 0);
        virus.transform.position = new Vector3(1.5f, -2, 0);
        int score = int.Parse(_scene.score.text);

        _scene.Wait(0.2f);
        Assert.True(bomb == null);
        Assert.False(giver.Alive);
        Assert.True(virus.Alive);
        _scene.Wait(1f);
        Assert.InRange(_scene.player.scale, 2.9f, 3f);
        Assert.True(virus.transform.position.x > 2.5f);
        Assert.True(int.Parse(_scene.score.text) > score);
    }
}
