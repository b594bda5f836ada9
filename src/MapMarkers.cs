/*
 * Collects the points of interest the minimap shows into the fixed markers array, which other code
 * reads by index up to count. A registry of enabled POIs, fed by Harmony postfixes, is kept in
 * points. Each refresh rebuilds markers from scratch in a fixed order: other players, active deals
 * without a dealer, tracked quest entries, owned properties, then registered POIs. add drops a
 * marker whose source pointer is already present, so the earlier category wins when one POI is
 * reached twice, such as a teammate's POI that is also in the registry. Each marker takes the
 * sprite and colour of its POI's foreground icon when one is found, otherwise no sprite and white.
 */
using System;
using Il2CppInterop.Runtime;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.Property;
using Il2CppScheduleOne.Quests;
using UnityEngine;
using UnityEngine.UI;

namespace ClearMinimap;

/// <summary>
/// source is the native pointer used as identity for de-duplication; it comes from the POI when
/// there is one, otherwise from the owning game object.
/// </summary>
readonly record struct MapMarker(Vector3 position,string label,MarkerKind kind,nint source,Sprite sprite,Transform target,Color tint);

static class MapMarkers
{
    /// <summary>
    /// Both arrays share this cap: at most 256 registered POIs and 256 markers per refresh, with
    /// extras dropped silently.
    /// </summary>
    const int marker_cap = 256;
    static readonly POI[] points = new POI[marker_cap];
    public static readonly MapMarker[] markers = new MapMarker[marker_cap];
    /// <summary>
    /// Number of leading entries in markers filled by the last refresh.
    /// </summary>
    public static int count { get; private set; }

    public static void reset()
    {
        Array.Clear(points,0,points.Length);
        Array.Clear(markers,0,markers.Length);
        count=0;
    }

    public static void register_point(POI point)
    {
        if(point==null)return;
        int free=-1;
        for(int index=0; index<points.Length; index++)
        {
            // An already registered POI returns at once; otherwise the first empty slot is used,
            // and the POI is dropped when all 256 are taken.
            if(points[index]==point)return;
            if(points[index]==null && free<0)free=index;
        }
        if(free>=0)points[free]=point;
    }

    public static void unregister_point(POI point)
    {
        for(int index=0; index<points.Length; index++)
            if(points[index]==point)points[index]=null;
    }

    public static void refresh()
    {
        // Only the slots filled last time need clearing, since add writes from index 0.
        Array.Clear( markers,0,count );
        count=0;
        // Other players.
        Player local=Player.Local;
        // Each source list is capped (16 players, 32 deals, 32 quests with 16 entries each, 32
        // properties) to bound the work per refresh.
        int players=Math.Min(Player.PlayerList.Count,16);
        for(int index=0; index<players; index++)
        {
            Player player=Player.PlayerList[index];
            if(player==null||player==local)continue;
            string text=player.PlayerName;
            // A dead teammate keeps a marker, labelled with the suffix.
            if(player.Health!=null&&!player.Health.IsAlive)text+=" (down)";
            Image icon=foreground_image(player.PoI);
            add(new MapMarker(player.transform.position,text,MarkerKind.Teammate,player.PoI!=null?player.PoI.Pointer:player.Pointer,icon?.sprite,player.transform,icon!=null?icon.color:Color.white));
        }
        // Active deals without a dealer that have a delivery location.
        int deals=Math.Min(Contract.Contracts.Count,32);
        for(int index=0; index<deals; index++)
        {
            Contract deal=Contract.Contracts[index];
            if(deal==null||deal.State!=EQuestState.Active)continue;
            // Deals handled by a dealer, or without a delivery location, get no marker.
            if(deal.Dealer!=null||deal.DeliveryLocation==null)continue;
            Transform target=deal.DeliveryLocation.CustomerStandPoint;
            if(target==null)continue;
            // The first entry's POI supplies the icon and identity; without it the contract's own
            // pointer is used.
            POI poi=deal.Entries!=null&&deal.Entries.Count>0&&deal.Entries[0]!=null?deal.Entries[0].PoI:null;
            Image icon=foreground_image(poi);
            add(new MapMarker(target.position,"Deal",MarkerKind.Deal,poi!=null?poi.Pointer:deal.Pointer,icon?.sprite,target,icon!=null?icon.color:Color.white));
        }
        // Tracked quest objectives with a known world POI/location.
        int quests=Math.Min(Quest.ActiveQuests.Count,32);
        for(int index=0; index<quests && count<markers.Length; index++)
        {
            Quest quest=Quest.ActiveQuests[index];
            // Contracts are Quests too, so they are skipped here and covered only by the deals
            // pass.
            if(quest==null||quest.TryCast<Contract>()!=null||quest.State!=EQuestState.Active||!quest.IsTracked||quest.Entries==null)continue;
            int entries=Math.Min(quest.Entries.Count,16);
            for(int entry_index=0; entry_index<entries && count<markers.Length; entry_index++)
            {
                QuestEntry entry=quest.Entries[entry_index];
                if(entry==null||entry.State!=EQuestState.Active)continue;
                POI poi=entry.PoI;
                // Falls back to the entry's location transform when the entry has no POI.
                Transform target=poi!=null?poi.transform:entry.PoILocation;
                if(target==null)continue;
                Image icon=foreground_image(poi);
                add(new MapMarker(target.position,entry.Title,MarkerKind.Objective,poi!=null?poi.Pointer:entry.Pointer,icon?.sprite,target,icon!=null?icon.color:Color.white));
            }
        }
        // Owned properties.
        int properties=Math.Min(Property.OwnedProperties.Count,32);
        for(int index=0; index<properties; index++)
        {
            Property property=Property.OwnedProperties[index];
            if(property==null)continue;
            Vector3 target=property.PoI!=null?property.PoI.transform.position:property.transform.position;
            Image icon=foreground_image(property.PoI);
            add(new MapMarker(target,property.propertyName,MarkerKind.Home,property.PoI!=null?property.PoI.Pointer:property.Pointer,icon?.sprite,property.PoI!=null?property.PoI.transform:property.transform,icon!=null?icon.color:Color.white));
        }
        // Registered POIs whose UI is set up and active, except the local player's own.
        for(int index=0; index<points.Length && count<markers.Length; index++)
        {
            POI point=points[index];
            // Only POIs that are active, with map UI set up and shown, become markers.
            if(point==null||!point.isActiveAndEnabled||!point.UISetup||point.UI==null||!point.UI.gameObject.activeSelf)continue;
            if(local!=null && local.PoI==point)continue;
            string text=point.MainText;
            // Falls back to the object name when the main text is blank; POIs with neither are
            // skipped.
            if(string.IsNullOrWhiteSpace(text))text=point.name;
            if(string.IsNullOrWhiteSpace(text))continue;
            Image icon=foreground_image(point);
            // The kind comes from the UI prefab's name, or the UI object's name when there is no
            // prefab.
            MarkerKind kind=MapProjection.objective_icon(point.UIPrefab!=null?point.UIPrefab.name:point.UI.name)?MarkerKind.Objective:MarkerKind.Location;
            add(new MapMarker(point.transform.position,text,kind,point.Pointer,icon!=null?icon.sprite:null,point.transform,icon!=null?icon.color:Color.white));
        }
    }
    // Picks the last visible foreground icon image under the POI's icon container.
    static Image foreground_image(POI point)
    {
        if(point==null||point.IconContainer==null)return null;
        Il2CppArrayBase<Image> images=point.IconContainer.GetComponentsInChildren<Image>( true );
        // Only the last 32 images are scanned, backwards, so the final matching image in
        // GetComponentsInChildren order is returned; inactive children are included and filtered
        // below.
        for(int index=images.Length-1; index>=Math.Max(images.Length-32,0); index--)
        {
            Image image=images[index];
            if(image==null||!image.enabled||!image.gameObject.activeSelf||image.color.a<=0f||image.sprite==null
                || !MapProjection.foreground_icon(image.gameObject.name))continue;
            return image;
        }
        return null;
    }

    static void add(MapMarker marker)
    {
        // Markers with non-finite positions are dropped, as is everything once the array is full.
        if(count>=markers.Length||!float.IsFinite(marker.position.sqrMagnitude))return;
        // Linear scan over the filled markers; on a duplicate source the first marker is kept.
        for(int index=0; index<count; index++)if(markers[index].source==marker.source)return;
        string text=marker.label??"";
        if(text.Length>24)text=text[..24];
        // Labels are cut to 24 characters and line breaks become spaces, so a 30-character title
        // keeps its first 24.
        markers[count++]=marker with { label=text.Replace('\n',' ').Replace('\r',' ') };
    }
}
