/*
 * Tests drive the LivesManager that the boot scene keeps, after GameRun.Start reaches Home. They
 * read state through its message and query methods, change lives only through
 * StubEngine.RunOnMain, and move time by rewriting the stamps stored in PlayerPrefs.
 */
using System;
using UnityEngine;
using Xunit;

// Lives through the LivesManager the boot scene keeps (config: 5 lives, a life every 1800 s, 2 extra slots).
public class LivesTests
{
    static LivesManager Lives { get { return LivesManager.instance; } }

    [Fact]
    public void FullLivesStoreNoTimeForLater()
    {
        var run = GameRun.Start("wait 5");
        // The refill stamp is set ten hours back while lives are full. The later 30:00 shows that
        // the first lost life starts a whole 1800 s timer, with no credit for those hours.
        GameRun.Pass(LivesManager.LAST_REFILL_TIMESTAMP, 10 * 3600);
        Assert.Equal("5", Lives.GetCurrentLivesMsg());

        StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
        Assert.Equal("4", Lives.GetCurrentLivesMsg());
        Assert.Equal("30:00", Lives.GetTimeLeftMsg());
    }

    [Fact]
    public void NoPlayAtZeroLivesButUnlimitedTimeLetsPlayGoOnWithoutLosingLives()
    {
        var run = GameRun.Start("wait 5");
        for (int i = 0; i < 5; i++)
            StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
        Assert.Equal("0", Lives.GetCurrentLivesMsg());
        Assert.False(Lives.CanPlay());
        Assert.False(Lives.CanLooseLife());

        StubEngine.RunOnMain(() => LivesManager.instance.GetUnlimitedLives(60));
        Assert.True(Lives.CanPlay());
        Assert.False(Lives.CanLooseLife());
        Assert.False(Lives.CanGetUnlimitedLives());
        Assert.Equal("01:00", Lives.GetTimeLeftMsg());

        // An end stamp one tick before now ends the unlimited period, so CanPlay falls back to the
        // zero lives left.
        PlayerPrefs.SetString(LivesManager.UNLIMITED_LIVES_END_TIMESTAMP, (DateTime.Now.Ticks - 1).ToString());
        Assert.False(Lives.CanPlay());
    }

}
