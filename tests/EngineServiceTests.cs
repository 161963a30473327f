using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Workflows;
using QualaZo.Plugins.DorteVio.Common.Services;

namespace QualaZo.Plugins.DorteVio.Tests;

public sealed class EngineServiceTests
{
    private readonly Engine m_engine = new();
    private readonly EngineService m_service = new();

    public EngineServiceTests()
    {
        m_service.Initialize(m_engine);
    }

    [Fact]
    public void GetEntities_OfATypeAndClass_KeepsOnlyThatClass()
    {
        m_engine.StoreEntity(new Role { Guid = Guid.NewGuid() }, false);
        m_engine.StoreEntity(new ParkingZone { Guid = Guid.NewGuid() }, false);

        Assert.Single(m_service.GetEntities<ParkingZone>(EntityType.ParkingZone));
        // Both types are stored, yet asking for ParkingZone entities as Role gives nothing, so the
        // type argument keeps only entities of that class.
        Assert.Empty(m_service.GetEntities<Role>(EntityType.ParkingZone));
    }

    [Fact]
    public async Task RetrieveReadDataById_FindsTheReadOfThatUnitAtThatTime_OrGivesNull()
    {
        var (unit, read, time) = (Guid.NewGuid(), Guid.NewGuid(), new DateTime(2026, 12, 18, 10, 15, 30));
        m_engine.AddLicensePlateRead(unit, read, time, "AB123CD");

        var found = await m_service.RetrieveReadDataByIdAsync(unit, read, time, 1000);

        Assert.Equal("AB123CD", found!.Rows[0]["Plate"]);
        // Asked from 5 seconds before the read, the service finds no row and gives null, not an
        // empty table.
        Assert.Null(await m_service.RetrieveReadDataByIdAsync(unit, read, time.AddSeconds(-5), 1000));
    }

    [Fact]
    public async Task FillUpCache_ReadsEveryPage()
    {
        // 2500 zones need several pages at any page size under 2500, so every page must be read
        // for all of them to end up cached.
        var zones = Enumerable.Range(0, 2500).Select(_ => new ParkingZone { Guid = Guid.NewGuid() }).ToList();
        zones.ForEach(zone => m_engine.StoreEntity(zone, false));

        await m_service.FillUpCacheForEntityTypeAsync(EntityType.ParkingZone);

        Assert.All(zones, zone => Assert.True(m_engine.IsCached(zone.Guid)));
    }

    [Fact]
    public async Task Request_IsAnsweredByItsHandler_UntilTheHandlerIsRemoved()
    {
        Action<string, RequestCompletion<int>> handler = (request, completion) => completion.SetResponse(request.Length);
        m_service.AddRequestHandler(handler);

        Assert.Equal(5, await m_service.SendRequestAsync<string, int>(Guid.NewGuid(), "hello", TimeSpan.FromSeconds(5)));

        m_service.RemoveRequestHandler(handler);
        await Assert.ThrowsAsync<InvalidOperationException>(() => m_service.SendRequestAsync<string, int>(Guid.NewGuid(), "hello"));
    }

    [Fact]
    public void EngineEvent_IsRelayed()
    {
        var sent = new EventReceivedEventArgs();
        EventReceivedEventArgs? received = null;
        m_service.EventReceived += (_, args) => received = args;

        m_engine.RaiseEvent(sent);

        // Same instance: the service passes the engine's event arguments on without copying them.
        Assert.Same(sent, received);
    }
}
