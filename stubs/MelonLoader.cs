// Stand-in for MelonLoader: loading, lifecycle, a console log, preferences in memory (no file).
using System.Reflection;

namespace MelonLoader;

[AttributeUsage(AttributeTargets.Assembly)]
public class MelonInfoAttribute : Attribute
{
    public readonly Type SystemType;
    public readonly string Name;
    public MelonInfoAttribute(Type type,string name,string version,string author) => (SystemType,Name)=(type,name);
}

public abstract class MelonMod
{
    public static readonly List<MelonMod> RegisteredMelons=[];
    public MelonInfoAttribute Info { get; private set; }
    public MelonLogger.Instance LoggerInstance { get; private set; }
    public HarmonyLib.Harmony HarmonyInstance { get; private set; }
    public virtual void OnInitializeMelon() {}
    public virtual void OnSceneWasInitialized(int buildIndex,string sceneName) {}
    public virtual void OnSceneWasUnloaded(int buildIndex,string sceneName) {}
    public virtual void OnUpdate() {}
    public virtual void OnLateUpdate() {}

    // Creates, registers and initializes the mod that the assembly's MelonInfo names.
    public static MelonMod Load(Assembly assembly)
    {
        MelonInfoAttribute info=assembly.GetCustomAttribute<MelonInfoAttribute>();
        MelonMod mod=(MelonMod)Activator.CreateInstance(info.SystemType);
        (mod.Info,mod.LoggerInstance,mod.HarmonyInstance)=(info,new(info.Name),new(info.Name));
        RegisteredMelons.Add(mod);
        // MelonLoader also applies the assembly's Harmony patch attributes; this stub applies
        // none.
        mod.OnInitializeMelon();
        return mod;
    }
}

public static class MelonLogger
{
    public class Instance(string name)
    {
        public void Msg(string text) => Console.WriteLine($"[{name}] {text}");
        public void Warning(string text) => Msg($"[Warning] {text}");
        public void Error(string text) => Msg($"[Error] {text}");
    }
}

public static class MelonPreferences { public static MelonPreferences_Category CreateCategory(string identifier) => new(); }
public class MelonPreferences_Entry<T> { public T Value; }

public class MelonPreferences_Category
{
    /// <summary>
    /// Always the default; MelonLoader would return a value saved earlier under this identifier.
    /// </summary>
    public MelonPreferences_Entry<T> CreateEntry<T>(string identifier,T default_value,string display_name) => new() { Value=default_value };
}
