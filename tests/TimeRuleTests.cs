/*
 * Checks two timer helpers. HasActiveTimerNow is tested against windows that start and end near
 * the current minute on every day, including windows that end before they start and so run
 * overnight. IsTimeSuperiorTo is tested against a fixed base time.
 */
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Server.Helpers;

namespace QualaZo.Plugins.DorteVio.Tests;

public sealed class TimeRuleTests
{
    [Theory]
    [InlineData(0, 1, true, true)]
    [InlineData(1, 2, true, false)]
    [InlineData(0, -1, true, true)]
    [InlineData(2, 1, true, true)]
    [InlineData(0, 1, false, false)]
    public void CustomTimer_IsActiveInsideAnActiveWindow_OvernightOnesIncluded(int fromMinutes, int toMinutes, bool isActive, bool expected)
    {
        // From -1 and 2-to-1 windows wrap past midnight, so they contain the current minute. A
        // window from 1 to 2 minutes ahead does not.
        if (DateTime.Now.Second > 55) Thread.Sleep(6000);
        var week = PluginTests.Week(fromMinutes, toMinutes);
        foreach (var window in week) window.IsActive = isActive;

        Assert.Equal(expected, PanelTimerSettingsHelper.HasActiveTimerNow(new PanelConfig { PanelTimerSettings = week }));
    }

    [Theory]
    [InlineData("2026-12-18 10:15:30", false)]
    [InlineData("2026-12-18 10:15:31", true)]
    [InlineData("2026-12-18 10:14:59", false)]
    [InlineData("2026-12-19 00:00:00", true)]
    [InlineData("2026-11-20 10:15:30", false)]
    [InlineData("2027-01-18 09:00:00", true)]
    public void IsTimeSuperiorTo_IsTrueOnlyPastTheBaseTime(string time, bool expected)
    {
        // The full date and time are compared: an equal time is false, and a later date wins even
        // with an earlier clock time.
        Assert.Equal(expected, DateTime.Parse(time).IsTimeSuperiorTo(new DateTime(2026, 12, 18, 10, 15, 30)));
    }
}
