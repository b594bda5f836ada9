/*
 * Runs a minimap overlay under MelonLoader. Preferences and Harmony postfixes on POI enable and
 * disable are set up once, and the "Main" scene switches the overlay on and off. OnUpdate rebuilds
 * the shared MapMarkers list at most twice a second, and OnLateUpdate asks the MinimapView to draw
 * it each frame. Game calls run inside try blocks that route exceptions to fail, which hides the
 * view and keeps it hidden until the Main scene is initialized or unloaded again. When another
 * minimap mod is matched by name at startup, the overlay stays hidden for the whole session.
 */
using System;
using HarmonyLib;
using Il2CppInterop.Runtime;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.UI;
using Il2CppScheduleOne.UI.MainMenu;
using Il2CppScheduleOne.UI.Phone;
using Il2CppScheduleOne.UI.Phone.Map;
using Il2CppScheduleOne.PlayerScripts;
using MelonLoader;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ClearMinimap;

public sealed class Main : MelonMod
{
    MelonPreferences_Entry<float> map_size;
    MelonPreferences_Entry<bool> enabled;
    bool running;
    bool failed;
    bool conflict;
    /// <summary>
    /// Unscaled time before which OnUpdate skips the marker refresh; resetting it to zero forces a
    /// refresh on the first ready frame.
    /// </summary>
    float refresh_seconds;
    readonly MinimapView view = new();
    /// <summary>
    /// Starts at -1 so the first refresh always logs, even when zero objectives are found.
    /// </summary>
    int objective_count_previous = -1;

    public override void OnInitializeMelon()
    {
        MelonPreferences_Category settings = MelonPreferences.CreateCategory( "MultiMiniMap" );
        map_size = settings.CreateEntry( "size", 280f, "Minimap size" );
        enabled = settings.CreateEntry( "enabled", true, "Show minimap" );
        ModSettings.Settings.toggle("Multi MiniMap","Show minimap",enabled);
        // Passes 200 and 360 as the slider bounds for the size entry.
        ModSettings.Settings.slider("Multi MiniMap","Minimap size",map_size,200f,360f);
        // The postfixes keep the POI registry in MapMarkers in step with POIs being enabled and
        // disabled; the handlers are static because Harmony invokes patch methods without an
        // instance.
        HarmonyInstance.Patch( AccessTools.Method( typeof( POI ),nameof( POI.OnEnable ) ), postfix: new HarmonyMethod( typeof( Main ),nameof( register_point ) ) );
        HarmonyInstance.Patch( AccessTools.Method( typeof( POI ),nameof( POI.OnDisable ) ), postfix: new HarmonyMethod( typeof( Main ),nameof( unregister_point ) ) );
        foreach(MelonMod other in MelonMod.RegisteredMelons)
        {
            // This mod's own entry is skipped; conflict is never cleared afterwards, so a match
            // hides the overlay until relaunch.
            if(!ReferenceEquals(other,this)
                && (other.Info.Name.Equals("MinimapMod",StringComparison.OrdinalIgnoreCase)
                || other.Info.Name.Contains("SimpleMinimap",StringComparison.OrdinalIgnoreCase)
                || other.Info.Name.Contains("Expanded_Minimap",StringComparison.OrdinalIgnoreCase)
                || other.Info.Name.Contains("Expanded Minimap",StringComparison.OrdinalIgnoreCase)
                || other.Info.Name.Equals("Clear Minimap",StringComparison.OrdinalIgnoreCase)
                || other.Info.Name.Contains("ClearMinimap",StringComparison.OrdinalIgnoreCase)))
                conflict=true;
        }
        if(conflict)LoggerInstance.Warning( "Multi MiniMap: Disable the other minimap mod (including Clear Minimap), then relaunch. MultiMiniMap replaces ClearMinimap; this copy will stay hidden to avoid duplicate maps." );
    }

    public override void OnSceneWasInitialized( int buildIndex,string sceneName )
    {
        if( sceneName != "Main" ) return;
        running = true;
        failed = false;
        refresh_seconds = 0f;
        objective_count_previous=-1;
        LoggerInstance.Msg( "Multi MiniMap: Map enabled; screen-space overlay renderer; size and visibility are on the Mods settings tab." );
    }

    public override void OnSceneWasUnloaded( int buildIndex,string sceneName )
    {
        if( sceneName != "Main" ) return;
        running = false;
        failed = false;
        view.reset();
        MapMarkers.reset();
    }

    public override void OnUpdate()
    {
        try
        {
            // Unscaled time keeps the half-second refresh interval independent of the game's time
            // scale.
            if(!ready() || Time.unscaledTime < refresh_seconds)
                return;
            refresh_seconds = Time.unscaledTime + 0.5f;
            MapMarkers.refresh();
            int count=0;
            for(int index=0; index<MapMarkers.count; index++)
                if(MapMarkers.markers[index].kind == MarkerKind.Objective)count++;
            if(count!=objective_count_previous)
            {
                objective_count_previous=count;
                LoggerInstance.Msg( $"Multi MiniMap: Located tracked objectives={count}." );
            }
        }
        catch(Exception error)
        {
            fail( error );
        }
    }

    public override void OnLateUpdate()
    {
        // After a failure or a detected conflict the view is hidden every frame and no game state
        // is read.
        if(failed||conflict)
        {
            view.hide();
            return;
        }
        try
        {
            bool settings_open=Main.settings_open();
            bool ready=this.ready();
            // While the settings screen is open, the map is drawn even when not ready, disabled,
            // paused or with the phone open, and draw receives the ready flag.
            if(!settings_open)
            {
                if(!ready||!enabled.Value
                    ||(Singleton<PauseMenu>.InstanceExists&&Singleton<PauseMenu>.Instance.IsPaused)
                    ||(PlayerSingleton<Il2CppScheduleOne.UI.Phone.Phone>.InstanceExists&&PlayerSingleton<Il2CppScheduleOne.UI.Phone.Phone>.Instance.IsOpen)
                    ||!Player.Local.Health.IsAlive)
                {
                    view.hide();
                    return;
                }
            }
            // Scale follows screen height relative to 1080 rows, clamped: 720 gives about 0.67,
            // 2160 gives 2, and 600 is held at 0.65.
            float scale=Math.Clamp(Screen.height/1080f,.65f,2f);
            float size=MapProjection.size(map_size.Value);
            // Dividing width by scale keeps the square 16 scaled units from the right edge; at
            // 1920x1080 with a size of 280, x is 1920 - 280 - 16 = 1624.
            view.draw(new Rect(Screen.width/scale-size-16f,16f,size,size),ready,scale);
        }
        catch(Exception error)
        {
            fail( error );
        }
    }

    static bool settings_open()
    {
        MenuScreen current=MenuScreen.Current;
        // TryCast yields null unless the open screen is a SettingsScreen.
        return current!=null && current.IsOpen && current.TryCast<SettingsScreen>() != null;
    }

    /// <summary>
    /// Order matters: each InstanceExists or null check comes before the member access that depends
    /// on it.
    /// </summary>
    bool ready() => running
        && !failed
        && !conflict
        && Singleton<LoadManager>.InstanceExists
        && Singleton<LoadManager>.Instance.IsGameLoaded
        && Player.Local != null
        && Player.Local.Health != null
        && PlayerSingleton<MapApp>.InstanceExists
        && Singleton<MapPositionUtility>.InstanceExists
        && PlayerSingleton<MapApp>.Instance.BackgroundImage != null
        && PlayerSingleton<MapApp>.Instance.PoIContainer != null;

    static void register_point( POI __instance ) => MapMarkers.register_point( __instance );
    static void unregister_point( POI __instance ) => MapMarkers.unregister_point( __instance );

    void fail( Exception error )
    {
        // Only the first exception is logged; later ones return here while failed stays set.
        if( failed )
            return;
        failed = true;
        view.hide();
        LoggerInstance.Error( $"Multi MiniMap: Hidden after a game API failure: {error}" );
    }
}
