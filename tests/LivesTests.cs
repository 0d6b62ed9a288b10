using System;
using UnityEngine;
using Xunit;

// Lives through the LivesManager the boot scene keeps (config: 5 lives, a life every 1800 s, 2 extra slots).
public class LivesTests
{
    static LivesManager Lives { get { return LivesManager.instance; } }

    // Moves the stored refill stamp back, as if the seconds had passed with the game closed.
    static void PassSeconds(int seconds)
    {
        long stamp = long.Parse(PlayerPrefs.GetString(LivesManager.LAST_REFILL_TIMESTAMP));
        PlayerPrefs.SetString(LivesManager.LAST_REFILL_TIMESTAMP, (stamp - seconds * TimeSpan.TicksPerSecond).ToString());
    }

    [Fact]
    public void ALostLifeStartsTheTimerAndComesBackAfterTheRefillTime()
    {
        var run = GameRun.Start("wait 5");
        StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
        StubEngine.RunOnMain(LivesManager.instance.LooseOneLife);
        Assert.Contains("current_lives=3", run.Run("prefs"));
        Assert.Equal("30:00", Lives.GetTimeLeftMsg());

        PassSeconds(2400);
        Assert.Equal("4", Lives.GetCurrentLivesMsg());
        Assert.Equal("20:00", Lives.GetTimeLeftMsg());

        PassSeconds(1200);
        Assert.Equal("5", Lives.GetCurrentLivesMsg());
        Assert.Equal("Full", Lives.GetTimeLeftMsg());
    }

    [Fact]
    public void FullLivesStoreNoTimeForLater()
    {
        var run = GameRun.Start("wait 5");
        PassSeconds(10 * 3600);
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

        PlayerPrefs.SetString(LivesManager.UNLIMITED_LIVES_END_TIMESTAMP, (DateTime.Now.Ticks - 1).ToString());
        Assert.False(Lives.CanPlay());
    }

    [Fact]
    public void TheExtraSlotsRaiseTheMaxUpToTheirLimit()
    {
        var run = GameRun.Start("wait 5");
        StubEngine.RunOnMain(() => LivesManager.instance.GetExtraLifeSlot(1));
        Assert.False(Lives.IsMaxLives());
        Assert.True(Lives.CanGetExtraLifeSlot());

        StubEngine.RunOnMain(() => { LivesManager.instance.GetExtraLifeSlot(5); LivesManager.instance.RefillAllLives(); });
        Assert.False(Lives.CanGetExtraLifeSlot());
        Assert.Equal("7", Lives.GetCurrentLivesMsg());
        Assert.True(Lives.IsMaxLives());
    }
}
