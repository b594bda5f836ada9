using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Il2CppScheduleOne.UI.MainMenu;
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;

namespace ModSettings;

/// <summary>
/// A "Mods" category on the settings screen: each mod's toggles and sliders under its name, setting
/// their preferences the moment they change.
/// </summary>
static class Settings
{
    // Each control's mod, label, and what puts it on its row.
    static readonly List<(string mod,string label,Action<GameObject> add)> controls=new();

    // Patched once, on first use, so every settings screen that starts afterwards gets the category.
    static Settings() => new Harmony("ModSettings").Patch(AccessTools.Method(typeof(SettingsScreen),nameof(SettingsScreen.Start)),postfix: new HarmonyMethod(typeof(Settings),nameof(add_category)));

    public static void toggle(string mod,string label,MelonPreferences_Entry<bool> entry) => controls.Add((mod,label,row =>
    {
        Toggle toggle=row.AddComponent<Toggle>();
        toggle.isOn=entry.Value;
        toggle.onValueChanged.AddListener(value => entry.Value=value);
    }));

    public static void slider(string mod,string label,MelonPreferences_Entry<float> entry,float min,float max) => controls.Add((mod,label,row =>
    {
        Slider slider=row.AddComponent<Slider>();
        slider.minValue=min;
        slider.maxValue=max;
        slider.value=entry.Value;
        slider.onValueChanged.AddListener(value => entry.Value=value);
    }));

    static void add_category(SettingsScreen __instance)
    {
        SettingsScreen.SettingsCategory first=__instance.Categories[0];
        int index=__instance.Categories.Length;
        // Made like the screen's own category buttons: beside them, labelled, showing its own panel.
        Button button=child(first.Button.transform.parent,"Mods").AddComponent<Button>();
        label(button.transform,"Mods");
        button.onClick.AddListener(() => __instance.ShowCategory(index));
        GameObject panel=child(first.Panel.transform.parent,"Mods panel");
        panel.SetActive(false);
        foreach(var mod in controls.GroupBy(control => control.mod))
        {
            label(panel.transform,mod.Key);
            foreach(var control in mod)
            {
                GameObject row=child(panel.transform,control.label);
                label(row.transform,control.label);
                control.add(row);
            }
        }
        __instance.Categories=[.. __instance.Categories,new SettingsScreen.SettingsCategory { Button=button,Panel=panel }];
    }

    static GameObject child(Transform parent,string name)
    {
        GameObject child=new(name);
        child.transform.SetParent(parent,false);
        return child;
    }

    static void label(Transform parent,string text) => child(parent,"Label").AddComponent<Text>().text=text;
}
