/*
 * Checks smaller parts one at a time on the loaded level: a fire breather's rate, crosshair
 * clamping, touch-button timing, a path-walking civilian and the ad network order list. Some tests
 * build their own objects with Level.Make and Level.Add, and the fire breather runs after Play so
 * that time moves.
 */
using System.Linq;
using SelteMex;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PartsTests : LevelTest
{
    [Fact]
    public void FireBreatherShootsAtTheLaunchersRate()
    {
        Play();
        Spawned.count = 0;
        GameObject flame = Level.Make("Flame");
        Level.Add<Spawned>(flame);
        Engine.MakePrefab(flame);
        GameObject breather = Level.Make("FireBreather");
        // Three flames in 1.2 s at FireRate 0.5 mean one shot on the first frame and then one
        // every half second.
        WeaponLauncher gun = Level.Add<WeaponLauncher>(breather, w => { w.Projectile = flame; w.FireRate = 0.5f; });
        Level.Add<FireBreatherController>(breather, f => f.gun = gun);
        Engine.Run(1.2f);
        Assert.Equal(3, Spawned.count);
    }

    [Fact]
    public void CrosshairClampsItsPositionOntoOrigin()
    {
        GameObject origin = Level.Make("Origin");
        Level.Add<CrosshairMovment>(Level.Make("Crosshair", null, new Vector3(1200, -100, 5)), c => c.OriginTransform = origin.transform);
        Engine.Step();
        // The origin is moved to (993, -82.9938, 5): z passes through from the crosshair's 5,
        // while x and y come out well inside its (1200, -100).
        Assert.Equal(new Vector3(993, -82.9938f, 5), origin.transform.localPosition);
    }

    [Fact]
    public void TouchButtonIsDownAndUpOnlyTheFrameAfter()
    {
        MyButton button = level.Buttons.JumpBtn.GetComponent<MyButton>();
        Engine.Step();
        // Pointer events show one frame late: GetButtonDown reads true only on the step after
        // PointerDown, and GetButtonUp only on the step after PointerUp, each for a single frame.
        EventSystem.PointerDown(button.gameObject);
        Assert.False(button.GetButtonDown());
        Engine.Step();
        Assert.True(button.GetButtonDown());
        Assert.True(button.GetButton());
        Engine.Step();
        Assert.False(button.GetButtonDown());
        Assert.True(button.GetButton());
        EventSystem.PointerUp(button.gameObject);
        Engine.Step();
        Assert.True(button.GetButtonUp());
        Assert.False(button.GetButton());
        Engine.Step();
        Assert.False(button.GetButtonUp());
    }

    [Fact]
    public void CivilianSpawnsAtThePathStartAndWalksIt()
    {
        Engine.Step();
        hoMove walker = Object.FindObjectOfType<hoMove>();
        Assert.Equal(new Vector3(10, 0, 10), walker.transform.position);
        Assert.Same(level.Civilians.Paths[0], walker.pathContainer);
        Engine.Run(0.4f);
        Assert.True(walker.transform.position.x > 10);
    }

    [Fact]
    public void AdOrderKeepsEntriesInCallOrderWithDuplicates()
    {
        NativeInsterAdOrder order = new NativeInsterAdOrder();
        // Calls to addata append without merging, so the repeated (7, mopub, 2) entry is kept
        // twice in call order.
        order.addata(7, "mopub", 2);
        order.addata(3, "admob", 1);
        order.addata(7, "mopub", 2);
        Assert.Equal(new[] { "7 mopub 2", "3 admob 1", "7 mopub 2" },
            order.idnetowrk.adnetwork.Select(a => a.mp_id + " " + a.network_adname + " " + a.netowrk_adorder));
    }
}
