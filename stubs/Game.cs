// Stand-in for the game's own types (Il2CppScheduleOne.*): plain data that a host fills in. The
// patched methods are real and kept out of line, so that Harmony's patches on them run.
using System.Runtime.CompilerServices;
using Il2CppScheduleOne.Map;
using UnityEngine;
using UnityEngine.UI;

namespace Il2CppScheduleOne.DevUtilities
{
    // Set by the host.
    public class Singleton<T> where T : class
    {
        public static T Instance { get; set; }
        public static bool InstanceExists => Instance!=null;
    }

    public class PlayerSingleton<T> : Singleton<T> where T : class {}
}

namespace Il2CppScheduleOne.Persistence { public class LoadManager { public bool IsGameLoaded; } }
namespace Il2CppScheduleOne.UI { public class PauseMenu { public bool IsPaused; } }
namespace Il2CppScheduleOne.UI.Phone { public class Phone { public bool IsOpen; } }
namespace Il2CppScheduleOne.UI.Phone.Map { public class MapApp { public Image BackgroundImage; public RectTransform PoIContainer; } }

namespace Il2CppScheduleOne.UI.MainMenu
{
    public class MenuScreen : MonoBehaviour { public static MenuScreen Current; public bool IsOpen; }

    public class SettingsScreen : MenuScreen
    {
        public class SettingsCategory { public Button Button; public GameObject Panel; }
        public SettingsCategory[] Categories;
        [MethodImpl(MethodImplOptions.NoInlining)] public void Start() {}

        public void ShowCategory(int index)
        {
            for(int other=0; other<Categories.Length; other++)Categories[other].Panel.SetActive(other==index);
        }
    }
}

namespace Il2CppScheduleOne.Map
{
    public class POI : MonoBehaviour
    {
        public string MainText;
        public bool UISetup;
        public RectTransform UI,IconContainer;
        public GameObject UIPrefab;
        [MethodImpl(MethodImplOptions.NoInlining)] public void OnEnable() {}
        [MethodImpl(MethodImplOptions.NoInlining)] public void OnDisable() {}
    }

    public class MapPositionUtility
    {
        public Vector3 OriginPoint,EdgePoint;

        // The map is 2048 units across.
        public Vector2 GetMapPosition(Vector3 world)
        {
            float scale=2048f/2f/MathF.Sqrt((EdgePoint-OriginPoint).sqrMagnitude);
            return new((world.x-OriginPoint.x)*scale,(world.z-OriginPoint.z)*scale);
        }
    }
}

namespace Il2CppScheduleOne.PlayerScripts
{
    public class Player : MonoBehaviour
    {
        public static Player Local;
        public static List<Player> PlayerList=[];
        public string PlayerName;
        public PlayerHealth Health;
        public POI PoI;
    }

    public class PlayerHealth { public bool IsAlive=true; }
}

namespace Il2CppScheduleOne.Economy
{
    public class Dealer {}
    public class DeliveryLocation { public Transform CustomerStandPoint; }
}

namespace Il2CppScheduleOne.Quests
{
    public enum EQuestState { Inactive, Active }

    public class Quest : MonoBehaviour
    {
        public static List<Quest> ActiveQuests=[];
        public EQuestState State;
        public bool IsTracked;
        public List<QuestEntry> Entries=[];
    }

    public class QuestEntry : MonoBehaviour { public EQuestState State; public POI PoI; public Transform PoILocation; public string Title; }

    public class Contract : Quest
    {
        public static List<Contract> Contracts=[];
        public Economy.Dealer Dealer;
        public Economy.DeliveryLocation DeliveryLocation;
    }
}

namespace Il2CppScheduleOne.Property
{
    public class Property : MonoBehaviour { public static List<Property> OwnedProperties=[]; public POI PoI; public string propertyName; }
}
