/*
 * Starts the plug-in on an in-memory engine whose role holds a JSON list of panel configurations
 * and whose single parking zone has 200 spaces, then checks three outputs: frames read back from
 * the LED panel script, warnings and errors written to the console, and the FluentScheduler
 * schedules. Each test opens its serial ports with LedPanels before calling Start, so the panels
 * exist when the plug-in first sends. The collection attribute keeps tests that share the static
 * JobManager from running in parallel.
 */
using FluentScheduler;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Newtonsoft.Json;
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Server;
using static QualaZo.Plugins.DorteVio.Common.Business.PanelStatus;

namespace QualaZo.Plugins.DorteVio.Tests;

/// <summary>The plug-in as the platform starts it, on the SDK stand-in's engine.</summary>
[Collection("JobManager")]
public sealed class PluginTests : IDisposable
{
    private static readonly Guid ZoneId = Guid.NewGuid();
    private static readonly Guid MissingZoneId = Guid.NewGuid();
    private readonly Engine m_engine = new();
    private readonly Role m_role = new() { Guid = Guid.NewGuid() };
    private readonly StringWriter m_log = new();
    private DorteVioPlugin? m_plugin;

    public PluginTests()
    {
        // Scheduler jobs and engine callbacks can write from other threads while a test reads the
        // log, so every write goes through a synchronized writer.
        Console.SetOut(TextWriter.Synchronized(m_log));
        // 150 of 200 spaces taken: a percent panel shows 50 free spaces and a count panel with
        // threshold 150 shows FULL.
        StoreZone(150);
        // Timer windows are built from the current minute, which must not change before they are used.
        if (DateTime.Now.Second > 55) Thread.Sleep(6000);
    }

    [Fact]
    public void Start_SendsEveryPanelItsState_AndSkipsAMissingZone()
    {
        using var panels = new LedPanels(21, 22);
        Start(Panel(21, 1, ZoneId), Panel(21, 2, ZoneId, unit: FullThresholdUnit.Count, threshold: 150),
            Panel(22, 3, ZoneId, Closed), Panel(22, 4, MissingZoneId));

        // Panel 4 points at a zone the engine does not hold, so only three frames arrive, sorted
        // by port and address.
        Assert.Equal(new[] { "COM21 address 1: \"  50\"", "COM21 address 2: FULL", "COM22 address 3: CLOSED" }, panels.Take(3));
        Assert.Contains($"[Warning] Parking {MissingZoneId} seems no longer to exist.", m_log.ToString());
    }

    [Fact]
    public void ZoneCountChange_ReachesEveryOpenPanelOfTheZone()
    {
        using var panels = new LedPanels(23, 24);
        Start(Panel(23, 1, ZoneId), Panel(23, 2, ZoneId, unit: FullThresholdUnit.Count, threshold: 160), Panel(24, 3, ZoneId, Closed));
        panels.Take(3);

        // At 160 vehicles the percent panel drops to 40 free spaces and the count panel reaches
        // its threshold of 160 exactly, which still shows FULL.
        StoreZone(160);

        Assert.Equal(new[] { "COM23 address 1: \"  40\"", "COM23 address 2: FULL" }, panels.Take(2));
        // The closed panel on COM24 must get nothing, checked over half a second.
        panels.AssertQuiet();
    }

    [Fact]
    public void ConfigChangeMadeElsewhere_ResendsEveryPanel_AndRebuildsTheSchedules()
    {
        using var panels = new LedPanels(25);
        Start(Panel(25, 1, ZoneId, Closed));
        panels.Take(1);
        var changed = Config(Panel(25, 1, ZoneId), Panel(25, 2, MissingZoneId, CustomTimer, Week(1, 2)));

        // A local update of the plug-in's own role and any update of another role must both be
        // ignored.
        m_engine.StoreEntity(new Role { Guid = m_role.Guid, SpecificConfiguration = changed }, isLocalUpdate: true);
        m_engine.StoreEntity(new Role { Guid = Guid.NewGuid(), SpecificConfiguration = changed }, isLocalUpdate: false);
        panels.AssertQuiet();
        // The first configuration has no timer panel, so no schedule exists yet.
        Assert.Empty(JobManager.AllSchedules);

        // Only a non-local update of this role's own configuration is applied.
        m_engine.StoreEntity(new Role { Guid = m_role.Guid, SpecificConfiguration = changed }, isLocalUpdate: false);

        // Panel 2 is outside its timer window, which starts a minute from now, so it shows OPEN
        // even though its zone is missing.
        Assert.Equal(new[] { "COM25 address 1: \"  50\"", "COM25 address 2: OPEN" }, panels.Take(2));
        // One timer panel with a window on each of the 7 days gives one closing and one opening
        // schedule per day: 14.
        Assert.Equal(14, JobManager.AllSchedules.Count());
    }

    [Fact]
    public void TimerJobs_CloseAndOpenAtTheWindowEdges_AFailingJobIsLogged_AndStopEndsTheScheduler()
    {
        using var panels = new LedPanels(26, 28);
        Start(Panel(26, 1, ZoneId, CustomTimer, Week(1, 2)), Panel(28, 2, ZoneId, CustomTimer, Week(0, 1)),
            Panel(26, 300, MissingZoneId, CustomTimer, Week(1, 2)));
        // Panel 2's window started this minute, so it is closed now, while panel 1's window starts
        // next minute.
        Assert.Equal(new[] { "COM26 address 1: \"  50\"", "COM28 address 2: CLOSED" }, panels.Take(2));

        // At the next minute boundary panel 1's window opens and panel 2's ends, so both change
        // within 70 seconds.
        Assert.Equal(new[] { "COM26 address 1: CLOSED", "COM28 address 2: OPEN" }, panels.Take(2, seconds: 70));
        // The job for panel 300 fails because its zone is missing, and the failure is written to
        // the log rather than stopping the other jobs.
        Assert.True(SpinWait.SpinUntil(() => m_log.ToString().Contains("[Error] An error occurred in one of the cleanup jobs: "), 5000));

        m_plugin!.Dispose();
        // Once the plug-in is disposed, the scheduler is stopped and reading its schedules throws.
        Assert.ThrowsAny<Exception>(() => JobManager.AllSchedules);
    }

    [Theory]
    [InlineData(DayOfWeek.Monday, 10, 0, 12, 0, DayOfWeek.Monday)]
    [InlineData(DayOfWeek.Friday, 22, 30, 22, 15, DayOfWeek.Saturday)]
    [InlineData(DayOfWeek.Saturday, 22, 0, 6, 0, DayOfWeek.Sunday)]
    public void TimerWindow_ClosesOnItsDay_AndOpensOnTheDayItEnds(DayOfWeek day, ushort fromHours, ushort fromMinutes,
        ushort toHours, ushort toMinutes, DayOfWeek openingDay)
    {
        var window = new PanelTimerSettings
        {
            IsActive = true, DayOfWeek = day, FromHours = fromHours, FromMinutes = fromMinutes, ToHours = toHours, ToMinutes = toMinutes
        };
        // The zone is missing, so only the schedules are checked and no panel output is read.
        Start(Panel(27, 1, MissingZoneId, CustomTimer, [window]));

        var runs = JobManager.AllSchedules.Select(schedule => (schedule.NextRun.DayOfWeek, schedule.NextRun.Hour, schedule.NextRun.Minute));
        // A window whose end is earlier than its start ends on the next day: Friday 22:30 to 22:15
        // opens on Saturday, and Saturday 22:00 to 6:00 opens on Sunday.
        Assert.Equal(new[] { (day, (int)fromHours, (int)fromMinutes), (openingDay, toHours, toMinutes) }.Order(), runs.Order());
    }

    public void Dispose()
    {
        m_plugin?.Dispose();
    }

    /// <summary>A window on every day of the week, from and to these minutes after the current one.</summary>
    internal static PanelTimerSettings[] Week(int fromMinutes, int toMinutes)
    {
        // Both window edges come from one reading of the clock. Adding minutes may cross midnight,
        // but every day of the week gets the same window, so the result stays correct.
        var now = DateTime.Now;
        var (from, to) = (now.AddMinutes(fromMinutes), now.AddMinutes(toMinutes));
        return Enum.GetValues<DayOfWeek>().Select(day => new PanelTimerSettings
        {
            IsActive = true, DayOfWeek = day,
            FromHours = (ushort)from.Hour, FromMinutes = (ushort)from.Minute, ToHours = (ushort)to.Hour, ToMinutes = (ushort)to.Minute
        }).ToArray();
    }

    /// <summary>A percent panel shows the free spaces, a count panel the occupied ones.</summary>
    private static PanelConfig Panel(ushort port, ushort address, Guid zone, PanelStatus status = Open, PanelTimerSettings[]? timers = null,
        FullThresholdUnit unit = FullThresholdUnit.Percentage, ushort threshold = 90)
    {
        return new PanelConfig
        {
            Name = $"Panel {address}", ComPort = port, Address = address, ParkingZoneId = zone, PanelStatus = status,
            PanelTimerSettings = timers ?? [], FullThresholdUnit = unit, FullThreshold = threshold,
            DisplayBehavior = unit == FullThresholdUnit.Count ? DisplayBehavior.OccupiedSpaces : DisplayBehavior.SpacesAvailable
        };
    }

    private static string Config(params PanelConfig[] panels)
    {
        return JsonConvert.SerializeObject(new PluginConfig { PanelConfigs = panels });
    }

    private void StoreZone(int vehicles)
    {
        var zone = new ParkingZone { Guid = ZoneId, Name = "North" };
        zone.Occupancy.Capacity = 200;
        zone.Occupancy.Vehicles = vehicles;
        m_engine.StoreEntity(zone, isLocalUpdate: false);
    }

    private void Start(params PanelConfig[] panels)
    {
        // The role is stored as a local update before the plug-in starts, so Start finds the
        // configuration by the role's GUID without it counting as a change.
        m_role.SpecificConfiguration = Config(panels);
        m_engine.StoreEntity(m_role, isLocalUpdate: true);
        m_plugin = new DorteVioPlugin();
        m_plugin.Start(m_engine, m_role.Guid);
    }
}
