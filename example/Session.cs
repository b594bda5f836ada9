using System.Reflection;
using ClearMinimap;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Economy;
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

// The host's part of a game session on the stand-ins, shared by the example and the tests.
public static class Session
{
    public static Main mod;

    // Loads the mod as MelonLoader does, after the given assemblies' mods; the last load goes first.
    public static void load(params Assembly[] before)
    {
        mod?.OnSceneWasUnloaded(1,"Main");
        MelonMod.RegisteredMelons.Clear();
        MenuScreen.Current=null;
        Screen.width=1920;
        Screen.height=1080;
        foreach(Assembly assembly in before)MelonMod.Load(assembly);
        mod=(Main)MelonMod.Load(typeof(Main).Assembly);
    }

    public static Transform at(string name,float x,float z)
    {
        Transform spot=new GameObject(name).transform;
        spot.position=new Vector3(x,0f,z);
        return spot;
    }

    public static T spawn<T>(string name,float x,float z) where T : Component,new() => at(name,x,z).gameObject.AddComponent<T>();

    // A point with its UI set up: an icon over 32 backgrounds, under an outline.
    public static POI point(string text,float x,float z)
    {
        POI point=spawn<POI>(text,x,z);
        point.MainText=text;
        point.UISetup=true;
        point.UI=point.IconContainer=(RectTransform)at("POI",0f,0f);
        foreach(string layer in Enumerable.Repeat("Background",32).Append("Icon").Append("Outline"))
        {
            Image image=spawn<Image>(layer,0f,0f);
            image.transform.SetParent(point.IconContainer,false);
            image.sprite=new Sprite { name=layer };
        }
        return point;
    }

    public static SettingsScreen settings()
    {
        SettingsScreen screen=new() { Categories=[new() { Button=spawn<Button>("Display",0f,0f),Panel=new GameObject("Display panel") }] };
        screen.Start();
        return screen;
    }

    // A loaded game, the local player at the map's origin and one map unit a metre; then "Main" loads.
    public static void start()
    {
        Singleton<LoadManager>.Instance=new() { IsGameLoaded=true };
        Singleton<PauseMenu>.Instance=new();
        PlayerSingleton<Phone>.Instance=new();
        Singleton<MapPositionUtility>.Instance=new() { EdgePoint=new Vector3(1024f,0f,0f) };
        Image background=spawn<Image>("Map",0f,0f);
        background.sprite=new Sprite { name="phone map" };
        background.rectTransform.sizeDelta=new Vector2(2048f,2048f);
        PlayerSingleton<MapApp>.Instance=new() { BackgroundImage=background,PoIContainer=background.rectTransform };
        Player.Local=spawn<Player>("You",0f,0f);
        Player.Local.Health=new();
        Player.PlayerList=[Player.Local];
        Contract.Contracts=[];
        Quest.ActiveQuests=[];
        Property.OwnedProperties=[];
        mod.OnSceneWasInitialized(1,"Main");
    }

    // A marker of each kind, and the player's own point, a dealer's deal and a deal as a quest.
    public static void populate()
    {
        (Player.Local.PoI=point("You",0f,0f)).OnEnable();
        Player mate=spawn<Player>("Sam",20f,30f);
        mate.PlayerName="Sam";
        mate.Health=new() { IsAlive=false };
        Player.PlayerList.Add(mate);
        foreach(Dealer dealer in new[] { null,new Dealer() })
        {
            Contract deal=quest<Contract>("Deliver",at("Stand",-40f,25f));
            deal.Dealer=dealer;
            deal.DeliveryLocation=new() { CustomerStandPoint=deal.Entries[0].PoILocation };
            Contract.Contracts.Add(deal);
        }
        quest<Quest>("Find the stash",at("Stash",70f,-10f));
        Property home=spawn<Property>("Motel",-60f,-50f);
        home.propertyName="Motel room";
        Property.OwnedProperties.Add(home);
        point("Gas-Mart",50f,-20f).OnEnable();
    }

    // An active, tracked quest with one active entry at the place.
    static T quest<T>(string title,Transform place) where T : Quest,new()
    {
        T quest=spawn<T>(title,0f,0f);
        (quest.State,quest.IsTracked,quest.Entries)=(EQuestState.Active,true,[spawn<QuestEntry>(title,0f,0f)]);
        (quest.Entries[0].State,quest.Entries[0].Title,quest.Entries[0].PoILocation)=(EQuestState.Active,title,place);
        Quest.ActiveQuests.Add(quest);
        return quest;
    }

    // Frames at sixty a second of unscaled time.
    public static void play(float seconds)
    {
        for(float end=Time.unscaledTime+seconds; Time.unscaledTime<end;)
        {
            Time.frameCount++;
            Time.unscaledTime+=1f/60f;
            mod.OnUpdate();
            mod.OnLateUpdate();
        }
    }

    // The overlay's frame, null when nothing is drawn; each visible marker's label and place from its centre.
    public static RectTransform frame() => (RectTransform)GameObject.Find("MultiMiniMap")?.transform.GetComponentsInChildren<RectMask2D>(true)[0].transform;
    public static Dictionary<string,Vector2> drawn() => GameObject.Find("MultiMiniMap")?.transform.GetComponentsInChildren<Text>(false)
        .ToDictionary(label => label.text,label => ((RectTransform)label.transform.parent).anchoredPosition) ?? new Dictionary<string,Vector2>();
}
