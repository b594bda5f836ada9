using System.Collections.Generic;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.PlayerScripts;
using Il2CppScheduleOne.UI.Phone.Map;
using UnityEngine;
using UnityEngine.UI;

namespace ClearMinimap;

/// <summary>
/// Screen-space overlay: a clipping frame with the phone map's picture, the player's arrow and a
/// labelled icon per marker, in map units around the player.
/// </summary>
sealed class MinimapView
{
    // Dot colours by MarkerKind, for markers without an icon of their own.
    static readonly Color[] kind_colors={ new(0f,1f,1f,1f),new(0f,1f,0f,1f),new(1f,1f,0f,1f),new(1f,0f,1f,1f),Color.white };
    readonly MapMotion motion=new();
    readonly List<(Image icon,Text label)> icons=new();
    GameObject root;
    Canvas canvas;
    Image frame,map,arrow;

    public void draw(Rect rect,bool ready,float scale)
    {
        if(root==null)build();
        root.SetActive(true);
        canvas.scaleFactor=scale;
        frame.rectTransform.anchoredPosition=new Vector2(rect.x,-rect.y);
        frame.rectTransform.sizeDelta=new Vector2(rect.width,rect.height);
        // Without a loaded game (settings opened from the menu) the frame is shown alone.
        map.gameObject.SetActive(ready);
        arrow.gameObject.SetActive(ready);
        int shown=0;
        if(ready)
        {
            MapPositionUtility utility=Singleton<MapPositionUtility>.Instance;
            Image background=PlayerSingleton<MapApp>.Instance.BackgroundImage;
            Transform player=Player.Local.transform;
            Vector2 centre=utility.GetMapPosition(player.position);
            map.sprite=background.sprite;
            map.rectTransform.sizeDelta=background.rectTransform.sizeDelta;
            map.rectTransform.anchoredPosition=new Vector2(-centre.x,-centre.y);
            // A heading turns clockwise seen from above, a UI rotation the other way.
            arrow.rectTransform.eulerAngles=new Vector3(0f,0f,-player.eulerAngles.y);
            for(; shown<MapMarkers.count; shown++)
            {
                MapMarker marker=MapMarkers.markers[shown];
                Vector2 spot=utility.GetMapPosition(marker.target!=null?marker.target.position:marker.position);
                System.Numerics.Vector2 place=motion.sample(marker.source,MapProjection.place(new(spot.x-centre.x,spot.y-centre.y),rect.width),Time.frameCount,Time.unscaledTime);
                if(shown==icons.Count)icons.Add(add_icon());
                (Image icon,Text label)=icons[shown];
                icon.gameObject.SetActive(true);
                icon.sprite=marker.sprite;
                icon.color=marker.sprite!=null?marker.tint:kind_colors[(int)marker.kind];
                icon.rectTransform.anchoredPosition=new Vector2(place.X,place.Y);
                label.text=marker.label;
            }
        }
        // Icons past count are hidden, so none is left over from an earlier pass.
        for(int index=shown; index<icons.Count; index++)icons[index].icon.gameObject.SetActive(false);
    }

    public void hide() => root?.SetActive(false);

    // Drops the built objects and the motion state, so the next draw builds afresh.
    public void reset()
    {
        if(root!=null)GameObject.Destroy(root);
        root=null;
        icons.Clear();
        motion.reset();
    }

    void build()
    {
        root=new GameObject("MultiMiniMap");
        GameObject.DontDestroyOnLoad(root);
        canvas=root.AddComponent<Canvas>();
        canvas.renderMode=RenderMode.ScreenSpaceOverlay;
        // The highest sorting order draws the map over the game's HUD canvases.
        canvas.sortingOrder=short.MaxValue;
        frame=image("frame",root.transform,new Color(0f,0f,0f,0.55f));
        frame.gameObject.AddComponent<RectMask2D>();
        // Anchored at the screen's top left, so the rect's y counts down from the top.
        frame.rectTransform.anchorMin=frame.rectTransform.anchorMax=frame.rectTransform.pivot=new Vector2(0f,1f);
        map=image("map",frame.transform,Color.white);
        arrow=image("arrow",frame.transform,Color.white);
        arrow.rectTransform.sizeDelta=new Vector2(12f,12f);
    }

    (Image icon,Text label) add_icon()
    {
        Image icon=image("marker",frame.transform,Color.white);
        icon.rectTransform.sizeDelta=new Vector2(14f,14f);
        Text label=new GameObject("label").AddComponent<Text>();
        label.transform.SetParent(icon.transform,false);
        label.rectTransform.anchoredPosition=new Vector2(0f,-14f);
        return (icon,label);
    }

    static Image image(string name,Transform parent,Color color)
    {
        Image image=new GameObject(name).AddComponent<Image>();
        image.transform.SetParent(parent,false);
        image.color=color;
        return image;
    }
}
