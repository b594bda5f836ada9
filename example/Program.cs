using Il2CppScheduleOne.UI.MainMenu;
using UnityEngine;
using UnityEngine.UI;
using static Session;

// Loads the mod, moves the Mods slider from the main menu, then plays a second of a game session.
load();
SettingsScreen screen=settings();
MenuScreen.Current=screen;
screen.IsOpen=true;
screen.Categories[^1].Button.onClick.Invoke();
screen.Categories[^1].Panel.transform.GetComponentsInChildren<Slider>(true)[0].value=320f;
mod.OnLateUpdate();
print("Settings open in the menu, size 320");
screen.IsOpen=false;
start();
populate();
play(1f);
print("A second into the game");

static void print(string title)
{
    RectTransform rect=frame();
    Console.WriteLine($"{title}: frame at x={rect.anchoredPosition.x} y={-rect.anchoredPosition.y}, {rect.sizeDelta.x} wide");
    foreach((string label,Vector2 place) in drawn())Console.WriteLine($"  {label,-24} at ({place.x:0.#}, {place.y:0.#})");
}
