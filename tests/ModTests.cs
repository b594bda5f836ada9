/*
 * Tests drive the mod through Session's host calls, stepping frames with play and reading the
 * overlay back through frame and drawn. Each test starts with load, which first unloads the
 * previous mod's Main scene. Console output, the stub logger's included, lands in the instance's
 * log so it can be matched by text.
 */
using System.Text.RegularExpressions;
using ClearMinimap;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.Property;
using Il2CppScheduleOne.Quests;
using Il2CppScheduleOne.UI;
using Il2CppScheduleOne.UI.MainMenu;
using Il2CppScheduleOne.UI.Phone;
using Il2CppScheduleOne.UI.Phone.Map;
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Session;

// The mod's state is static, as in the game, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization=true)]
[assembly: MelonInfo(typeof(Other),"SimpleMinimap","1.0.0","someone")]

// Another minimap mod, for the conflict test.
public sealed class Other : MelonMod {}

public class ModTests
{
    readonly StringWriter log=new();

    public ModTests() => Console.SetOut(log);

    /// <summary>
    /// OnEnable alone puts the point on the map, and OnDisable alone takes it off within 0.6
    /// seconds of frames.
    /// </summary>
    [Fact]
    public void load_patches_points_in_as_enabled_and_out_as_disabled()
    {
        load();
        start();
        POI barn=point("Barn",30f,0f);
        barn.OnEnable();
        play(0.1f);
        Assert.Contains("Barn",drawn().Keys);
        barn.OnDisable();
        play(0.6f);
        Assert.Empty(drawn());
    }

    /// <summary>
    /// Other registers as SimpleMinimap before Main loads; after a populated second, no frame has
    /// been built.
    /// </summary>
    [Fact]
    public void conflict_warns_and_keeps_the_overlay_hidden_all_session()
    {
        load(typeof(Other).Assembly);
        start();
        populate();
        play(1f);
        Assert.Contains("[Warning] Multi MiniMap: Disable the other minimap mod",log.ToString());
        Assert.Null(frame());
    }

    /// <summary>
    /// Barn's OnEnable ran before the unload and is not repeated, so the next Main scene draws the
    /// frame without it.
    /// </summary>
    [Fact]
    public void scene_main_arms_and_its_unload_clears_view_markers_and_points()
    {
        load();
        start();
        point("Barn",30f,0f).OnEnable();
        play(0.1f);
        Assert.Contains("Map enabled",log.ToString());
        Assert.Contains("Barn",drawn().Keys);
        mod.OnSceneWasUnloaded(1,"Main");
        Assert.Equal(0,MapMarkers.count);
        mod.OnSceneWasInitialized(2,"Menu");
        play(0.1f);
        Assert.Null(frame());
        mod.OnSceneWasInitialized(1,"Main");
        play(0.1f);
        Assert.Empty(drawn());
        Assert.NotNull(frame());
    }

    /// <summary>
    /// Two Deliver contracts give one Deal, and the garage with its point gives one Home. The
    /// two-line name loses its line break and is cut to 24 characters, 'Downtown parking garage ';
    /// its sprite is the Icon layer, not a Background or the Outline.
    /// </summary>
    [Fact]
    public void markers_collect_each_kind_once_cut_to_one_line_and_log_the_objective_count_per_change()
    {
        load();
        start();
        populate();
        // A property's registered point is a repeated source, a teammate nowhere is refused.
        Property garage=spawn<Property>("Garage",10f,0f);
        garage.propertyName="Garage";
        (garage.PoI=point("Garage point",10f,0f)).OnEnable();
        Property.OwnedProperties.Add(garage);
        point("Downtown\nparking garage level two",0f,40f).OnEnable();
        Player.PlayerList.Add(spawn<Player>("Lost",float.NaN,0f));
        play(1f);
        MapMarker[] markers=MapMarkers.markers[..MapMarkers.count];
        Assert.Equal(["Sam (down)","Deal","Find the stash","Motel room","Garage","Gas-Mart","Downtown parking garage "],markers.Select(marker => marker.label));
        Assert.Equal([MarkerKind.Teammate,MarkerKind.Deal,MarkerKind.Objective,MarkerKind.Home,MarkerKind.Home,MarkerKind.Location,MarkerKind.Location],markers.Select(marker => marker.kind));
        Assert.Equal("Icon",markers[^1].sprite.name);
        // The stash's entry going inactive drops objectives from 1 to 0, and each value is logged
        // once, not once per frame.
        Quest.ActiveQuests[^1].Entries[0].State=EQuestState.Inactive;
        play(1f);
        Assert.Equal(["objectives=1","objectives=0"],Regex.Matches(log.ToString(),"objectives=\\d").Select(match => match.Value));
    }

    [Fact]
    public void overlay_sits_top_right_keeps_far_markers_at_the_edge_and_hides_when_it_must()
    {
        load();
        start();
        point("East",40f,0f).OnEnable();
        point("Far",5000f,0f).OnEnable();
        Screen.width=3840;
        Screen.height=2160;
        play(0.1f);
        // Twice the reference height doubles the units: the rect is the same in units.
        RectTransform rect=frame();
        // 280 units wide, at 1920 - 280 - 16 = 1624 from the left and 16 down.
        Assert.Equal((1920f-280f-16f,-16f,280f),(rect.anchoredPosition.x,rect.anchoredPosition.y,rect.sizeDelta.x));
        // East at 40 m is 40 units right; Far at 5000 is pulled in to 280/2 - 7 = 133.
        Assert.Equal([(40f,0f),(133f,0f)],drawn().Values.Select(place => (place.x,place.y)));
        // Pause, an open phone, death and an unloaded game each remove the frame until undone.
        foreach(Action<bool> hide in new Action<bool>[] { on => Singleton<PauseMenu>.Instance.IsPaused=on,on => PlayerSingleton<Phone>.Instance.IsOpen=on,
            on => Player.Local.Health.IsAlive=!on,on => Singleton<LoadManager>.Instance.IsGameLoaded=!on })
        {
            hide(true);
            play(0.1f);
            Assert.Null(frame());
            hide(false);
            play(0.1f);
            Assert.NotNull(frame());
        }
    }

    [Fact]
    public void mods_tab_sets_the_preferences_and_previews_the_overlay()
    {
        load();
        SettingsScreen screen=settings();
        SettingsScreen.SettingsCategory mods=screen.Categories[^1];
        // ShowCategory with the Mods index activates its panel and deactivates Display's.
        mods.Button.onClick.Invoke();
        Assert.Equal((true,false),(mods.Panel.activeSelf,screen.Categories[0].Panel.activeSelf));
        // The last are this load's; earlier loads in this process added theirs.
        mods.Panel.transform.GetComponentsInChildren<Toggle>(true)[^1].isOn=false;
        mods.Panel.transform.GetComponentsInChildren<Slider>(true)[^1].value=340f;
        MenuScreen.Current=screen;
        screen.IsOpen=true;
        // With no game loaded, open settings still get the bare frame at 340 units.
        mod.OnLateUpdate();
        Assert.Equal(340f,frame().sizeDelta.x);
        start();
        Singleton<PauseMenu>.Instance.IsPaused=true;
        play(0.1f);
        Assert.NotNull(frame());
        Singleton<PauseMenu>.Instance.IsPaused=false;
        screen.IsOpen=false;
        play(0.1f);
        Assert.Null(frame());
    }

    /// <summary>
    /// Contracts set to null, or a background Image with no GameObject, whose rectTransform throws,
    /// both make the mod fail: one 'Hidden after a game API failure' line and no frame, until start
    /// loads Main again.
    /// </summary>
    [Fact]
    public void failure_in_update_or_draw_hides_with_one_error_until_the_next_main_load()
    {
        foreach(Action fault in new Action[] { () => Contract.Contracts=null,() => PlayerSingleton<MapApp>.Instance.BackgroundImage=new() })
        {
            // Cleared each round, so Single counts only this fault's messages.
            log.GetStringBuilder().Clear();
            load();
            start();
            fault();
            play(2f);
            Assert.Single(Regex.Matches(log.ToString(),"Hidden after a game API failure"));
            Assert.Null(frame());
            start();
            play(0.1f);
            Assert.NotNull(frame());
        }
    }
}
