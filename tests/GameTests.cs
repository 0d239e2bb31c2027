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
}
