/*
 * Checks running, jumping, dashing, spikes, flags, restart and the timer display against the
 * values Program.Level sets. The constructor clears static timer state, which could outlive a
 * test, then rebuilds Level 1 and plays one frame so each script's Start has run.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// Each test starts the example afresh and plays its frames through the stand-in.
public class GameTests
{
    public GameTests()
    {
        Timer.instance = null;
        foreach (Timer timer in Object.FindObjectsOfType<Timer>())
            Object.Destroy(timer.gameObject);
        Program.Start();
        Program.Play("1");
    }

    private static Rigidbody2D Body => Object.FindObjectsOfType<Rigidbody2D>()[0];
    private static Animator Animator => Object.FindObjectsOfType<Animator>()[0];

    [Fact]
    public void RunningMovesAtSpeedAndFacesTheWay()
    {
        Program.Play("10 LeftArrow");
        // -6 is movementSpeed 6 to the left, and a scale of -1 faces that way.
        Assert.Equal((-6f, -1f), (Body.velocity.x, Body.transform.localScale.x));
        Program.Play("1");
        Assert.Equal((0f, 1f), (Body.velocity.x, Body.transform.localScale.x));
    }

    [Fact]
    public void JumpIsHigherWhileSpaceIsHeldAndOnlyFromTheFloor()
    {
        Program.Play("1 Space");
        Assert.Equal(10, Body.velocity.y);
        Program.Play("5 Space");
        // jumpGravity 1.5 applies while Space stays held, gravity 3 once it is let go.
        Assert.Equal(1.5f, Body.gravityScale);
        Program.Play("1");
        Assert.Equal(3, Body.gravityScale);
        Program.Play("60");
        Body.transform.position = new Vector2(0, 3);
        Program.Play("1 Space");
        Assert.True(Body.velocity.y < 9);
    }

    [Fact]
    public void DashWaitsThenMovesAndNeedsLandingToRecharge()
    {
        Program.Play("1 LeftShift UpArrow RightArrow");
        Assert.Equal(0, Animator.GetFloat("DashOffset"));
        Program.Play("2");
        // dashDelay 0.05 s is three frames: during them the body hangs at its start height with no
        // gravity.
        Assert.Equal((true, 0f, 0f, 0.5f), (Animator.GetBool("Dashing"), Body.gravityScale, Body.velocity.y, Body.transform.position.y));
        Program.Play("1");
        // The up-right input normalised and scaled by dashSpeed 18 gives about 12.73 on each axis.
        float along = 18 * MathF.Sqrt(0.5f);
        Assert.Equal((along, along), (Body.velocity.x, Body.velocity.y));
        Program.Play("9");
        Assert.False(Animator.GetBool("Dashing"));
        Assert.Equal(along / 2, Body.velocity.y, 3);
        // maxDashes is 1, so a second dash in the air is refused until 60 frames have brought the
        // body down.
        Program.Play("1 LeftShift");
        Assert.False(Animator.GetBool("Dashing"));
        Program.Play("60");
        Program.Play("1 LeftShift");
        Assert.True(Animator.GetBool("Dashing"));
    }

    [Fact]
    public void DashIntoTheWallTurnsBack()
    {
        Program.Play("40 LeftArrow");
        Program.Play("5 LeftShift LeftArrow");
        // 40 frames at 6 units a second cover 4 units, enough to reach the wall at x = -4; the
        // dash then comes out at +18.
        Assert.Equal(18, Body.velocity.x);
    }

    [Fact]
    public void SpikeBuildsTheLevelAgain()
    {
        Program.Play("50 RightArrow");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        // 50 frames right reach the spike at x = 5, and the rebuilt level puts the player back
        // near x = 0.
        Assert.True(Body.transform.position.x < 1);
    }

    [Fact]
    public void FlagsLeadThroughTheScreens()
    {
        Timer first = Timer.instance;
        first.TryGetComponent(out TMP_Text text);
        Assert.StartsWith("Waiting Scene | Level 1: ", Program.Play("90 LeftArrow Space"));
        Assert.Equal((1, false), (first.nextScene, text.enabled));
        float stopped = first.time;
        Assert.StartsWith("Level 2 ", Program.Play("NextLevel"));
        Program.Play("2");
        Assert.True(first.time > stopped && text.enabled);
        Assert.Same(first, Assert.Single(Object.FindObjectsOfType<Timer>()));
        Assert.StartsWith("Congrats | Congratulations! ", Program.Play("90 LeftArrow Space"));
    }

    [Fact]
    public void RestartSetsTheTimerBackAndLoadsTheFirstLevel()
    {
        Program.Play("90 LeftArrow Space");
        Program.Play("NextLevel");
        Program.Play("1 R");
        Assert.Equal((0, 0f), (SceneManager.GetActiveScene().buildIndex, Timer.instance.time));
        Program.Play("1");
        Assert.True(Timer.instance.time > 0);
    }

    [Theory]
    [InlineData(3725.5f, "1h 2m 5.50s")]
    [InlineData(65, "1m 5.00s")]
    [InlineData(42.25f, "42.25s")]
    public void ScreenShowsHoursAndMinutesOnlyWhenThere(float time, string shown)
    {
        SceneManager.LoadScene("Congrats");
        Program.Play("1");
        Timer.instance.time = time;
        // 3725.5 s is 3600 + 120 + 5.5, shown as 1h 2m 5.50s; zero hours or minutes are left out.
        Assert.EndsWith("! " + shown, Program.Play("1"));
    }
}
