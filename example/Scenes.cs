/*
 * Builds the objects of three scenes. Register gives Host each builder under its scene name. A
 * builder adds the scene's script, and Fill uses reflection to give every public field a value of
 * its field type named after the field, recording each new GameObject in a dictionary by name.
 * MainMenuScene then parents those objects from a layout table and deactivates every one not in
 * its start list. View and Tap work on Host.SceneObjects afterwards: View describes what is active
 * as text lines, and Tap taps the screen point of a named active object. The shared place counter,
 * reset by Fill, gives each button made by Button its own spot on a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Builds each scene's objects as its scene file would: every inspector field of the scene's script
// is filled with an object named after the field; a layout table sets parents and what shows at start.
public static class Scenes
{
    public static void Register()
    {
        // Clearing first lets Register run again without adding the scenes twice.
        Host.scenes.Clear();
        Host.scenes.Add(new KeyValuePair<string, Action>("LoadAssetBundles", LoadAssetBundlesScene));
        Host.scenes.Add(new KeyValuePair<string, Action>("MainMenu", MainMenuScene));
        Host.scenes.Add(new KeyValuePair<string, Action>("ArenaLevel", ArenaLevelScene));
    }

    /// <summary>
    /// The number of buttons placed since the last Fill; Button turns it into a grid position and
    /// then increments it.
    /// </summary>
    static int place;

    static void LoadAssetBundlesScene()
    {
        LoadAssetBundles script = new GameObject("LoadAssetBundles").AddComponent<LoadAssetBundles>();
        Dictionary<string, GameObject> made = Fill(script);
        new GameObject("Main Camera").AddComponent<Camera>();
        // These start hidden, with their children. Each name must be in made, or the dictionary
        // indexer throws.
        foreach (string hidden in new[] { "ButtonRetry", "ButtonLater", "TextMessage", "TextDownloading", "BackgroundMultiply" })
            made[hidden].SetActiveRecursively(false);
    }

    /// <summary>
    /// Each entry reads "parent: child child ...". A name that was never made is skipped. When an
    /// object is named as a child in more than one entry, the last entry processed sets its parent.
    /// </summary>
    static readonly string[] MainMenuLayout =
    {
        "MainMenuParent: MainMenuGroup MainMenuNewLoadGameGroup MainMenuMultiplayerModeGroup MainMenuBlackBackground localWifiLobbyGroup buttonManualConnect buttonConnectToIpAddress",
        "MainMenuGroup: MainMenuButtonsGroup",
        "MainMenuButtonsGroup: buttonSinglePlayer buttonMultiPlayer buttonOptions buttonCrystal buttonLeaderboards",
        "MainMenuNewLoadGameGroup: buttonNewGame buttonLoadGame buttonJoinGame buttonOnline",
        "MainMenuMultiplayerModeGroup: buttonSameDevice buttonLocalWiFi",
        "localWifiLobbyGroup: hostsListButtonColliders0 hostsListButtonColliders1 hostsListButtonColliders2",
        "ArcadeMercenarySelectGroup: boundsArcade boundsMercenary ArcadeMercenarySurvivalButton ArcadeMercenaryBackButton textArcade textMercenary textDemo textFullStory",
        "BubbleMercenaryInfo: textMercenaryBubble",
        "CharacterSelectMenuGroup: CharacterSelectGroup SelectPlayerOneTwoText JohnGoreLockedImage CharacterTextJohnLocked buttonShowServerInfo",
        "CharacterSelectGroup: characterSelectBackButton characterBob characterSanta characterMiniGore characterScottish CharacterTextBob CharacterTextSanta CharacterTextJohn CharacterTextScottish",
        "DifficultySelectMenuGroup: boundsEasy boundsHard boundsDiffBack DifficultyEasyGradientMesh DifficultyHardGradientMesh",
        "OptionsMenuGroup: boundsMusic boundsSfx boundsShowPads boundsTellFriend boundsCredits boundsOptionsBack",
        "SurvivalModeSelectGroup: SurvivalButtonClassic SurvivalButtonWave",
        "GameInProgressButtonsGroup: GameInProgressYes GameInProgressNo",
        "saveGameMenuGroup: saveBackButton autosaveSlotStoryRectangle autosaveSlotSurvivalRectangle autosaveSlotStoryHeaderText autosaveSlotStoryText autosaveSlotStoryThumb emptySlotStory"
            + " autosaveSlotSurvivalHeaderText autosaveSlotSurvivalText autosaveSlotSurvivalThumb emptySlotSurvival saveGameOverwriteGroupBlack",
        "saveGameMenuGroup: saveSlotRectangle# saveSlotHeaderText# saveSlotText# saveSlotThumb# emptySlots# saveGameOverwriteGroupSlot#",
        "saveGameOverwriteGroupSlot#: saveGameOverwriteYesSlot# saveGameOverwriteNoSlot#",
        "serverFullGroup: fullScreenMessageCollider Text_Server_Full",
        "AboutWifi: textMeshAboutWifi",
        "hostsListButtonColliders#: TextHeader# TextStats# Slot_Short_Thumb#",
    };

    /// <summary>
    /// Only made objects with these names stay active at the end of MainMenuScene; every other made
    /// object is deactivated with its children.
    /// </summary>
    static readonly string[] MainMenuShownAtStart = { "MainMenu", "MainMenuParent", "MainMenuGroup", "MainMenuButtonsGroup", "mainMenuCamera", "MusicPlayer", "lanBroadcastService", "particleSparks" };

    static void MainMenuScene()
    {
        GameObject menuObject = new GameObject("MainMenu");
        menuObject.AddComponent<AudioSource>();
        menuObject.AddComponent<NetworkView>();
        MainMenu menu = menuObject.AddComponent<MainMenu>();
        Dictionary<string, GameObject> made = Fill(menu);
        // Aiming the broadcast service at loopback also makes StartSearchBroadCasting bind to
        // loopback, so instances on one machine can hear each other.
        made["lanBroadcastService"].GetComponent<LanBroadcastService>().targetAddress = "127.0.0.1";
        // Makes JohnGoreLockedImage tappable: Button reuses the object Fill made under that name
        // if there is one, and otherwise creates it.
        Button(made, "JohnGoreLockedImage");
        made["AboutWifi"] = new GameObject("AboutWifi");
        // The GameObject is named "Text Server Full", but its dictionary key is the one the layout
        // uses, so the layout can still parent it.
        made["Text_Server_Full"] = Text("Text Server Full");
        // Host slot i gets its own header, stats and thumbnail, keyed with i so that the "#"
        // layout entry can put them under hostsListButtonColliders i. The GameObject names
        // themselves carry no index.
        for (int i = 0; i < menu.hostsListButtonColliders.Length; i++)
        {
            made["TextHeader" + i] = Text("TextHeader");
            made["TextStats" + i] = Text("TextStats");
            made["Slot_Short_Thumb" + i] = Art("Slot_Short_Thumb");
        }
        foreach (string line in MainMenuLayout)
        {
            // Splitting on colons and spaces, with empty entries dropped, leaves the parent name
            // in parts[0] and the children after it.
            string[] parts = line.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // An entry containing "#" runs five times, with "#" replaced by 0 to 4; for example,
            // saveSlotText# becomes saveSlotText0 through saveSlotText4. When the parent for some
            // i was not made, as with hostsListButtonColliders3, that i is skipped.
            for (int i = 0; i < (line.Contains('#') ? 5 : 1); i++)
            {
                GameObject parent;
                if (!made.TryGetValue(parts[0].Replace("#", i.ToString()), out parent)) continue;
                foreach (string child in parts.Skip(1))
                {
                    GameObject go;
                    if (made.TryGetValue(child.Replace("#", i.ToString()), out go)) go.transform.parent = parent.transform;
                }
            }
        }
        // Deactivation happens after parenting, so an unlisted parent also deactivates any listed
        // children it has.
        foreach (GameObject go in made.Values)
            if (!MainMenuShownAtStart.Contains(go.name)) go.SetActiveRecursively(false);
    }

    static void ArenaLevelScene()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        GameObject ground = new GameObject("ArenaGround");
        // The ground's renderer starts with the BlackPixel texture from Resources. The
        // LoadTextureFromBundle added next is the only loader handed to the preloader, and
        // SetRenderQueue gets a queue of 3000.
        ground.AddComponent<Renderer>().material.mainTexture = (Texture)Resources.Load("BlackPixel", typeof(Texture));
        LoadTextureFromBundle loader = ground.AddComponent<LoadTextureFromBundle>();
        ground.AddComponent<SetRenderQueue>().queue = 3000;
        new GameObject("TexturePreloader").AddComponent<PreloadTexturesFromBundle>().textureBundleLoaders = new[] { loader };
    }

    // One rule a field type; arrays get five entries (index 0 unused), the host list three, the tips sixteen.
    static Dictionary<string, GameObject> Fill(MonoBehaviour script)
    {
        // place restarts at 0 for each scene, so the first button of every scene lands at (-350,
        // 200).
        place = 0;
        Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
        // Only public instance fields are filled, in the order reflection returns them; that order
        // also sets the buttons' order on the grid.
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            if (type.IsArray)
            {
                // Entries are named after the field plus their index. saveSlotText gets
                // saveSlotText1 to saveSlotText4, while tips gets tips0 to tips15.
                int length = field.Name == "hostsListButtonColliders" ? 3 : field.Name == "tips" ? 16 : 5;
                Array items = Array.CreateInstance(type.GetElementType(), length);
                for (int i = length == 5 ? 1 : 0; i < length; i++) items.SetValue(Make(made, field.Name + i, type.GetElementType()), i);
                field.SetValue(script, items);
            }
            else if (type != typeof(bool) && type != typeof(int) && type != typeof(float))
            {
                // Fields of type bool, int and float keep the values the script already gives
                // them.
                field.SetValue(script, Make(made, field.Name, type));
            }
        }
        return made;
    }

    /// <summary>
    /// Assets are loaded from Resources by field name and create no GameObject. A Collider becomes
    /// a placed button. Every other type becomes a new GameObject recorded under the field name and
    /// carrying the component that type asks for.
    /// </summary>
    static object Make(Dictionary<string, GameObject> made, string name, Type type)
    {
        if (type == typeof(AudioClip) || type == typeof(Font) || type == typeof(GUISkin))
            return Resources.Load(name, type);
        if (type == typeof(Collider)) return Button(made, name);
        GameObject go = new GameObject(name);
        made[name] = go;
        // A GameObject field gets a Renderer and an Animation. With no texture, text, collider or
        // children, View lists it as "shows NAME".
        if (type == typeof(GameObject)) return Art(go);
        if (type == typeof(Transform)) return go.transform;
        if (type == typeof(TextMesh)) return go.AddComponent<TextMesh>();
        if (type == typeof(MeshRenderer))
        {
            // A MeshRenderer field is a gradient that starts switched off; View lists it as "lit"
            // only once something enables it.
            MeshRenderer gradient = go.AddComponent<MeshRenderer>();
            gradient.enabled = false;
            return gradient;
        }
        if (type == typeof(BoxCollider))
        {
            // A BoxCollider field's object starts inactive, so neither View nor Tap sees it until
            // a script activates it. Unlike Button, it gets no position, size or art.
            go.active = false;
            return go.AddComponent<BoxCollider>();
        }
        // AudioSource, Camera, GUITexture, LanBroadcastService
        MethodInfo add = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type);
        return add.Invoke(go, null);
    }

    // A tappable object at its own place on screen; child 0 is the button's art.
    static Collider Button(Dictionary<string, GameObject> made, string name)
    {
        GameObject go;
        if (!made.TryGetValue(name, out go)) made[name] = go = new GameObject(name);
        // Buttons fill a grid eight across, 100 apart in x and 50 apart in y. Place 0 sits at
        // (-350, 200), place 7 at (350, 200) and place 8 at (-350, 150).
        go.transform.position = new Vector3(-350 + place % 8 * 100, 200 - place / 8 * 50, 0);
        place++;
        BoxCollider box = go.AddComponent<BoxCollider>();
        // A 90 by 40 box inside the 100 by 50 spacing keeps neighbouring boxes from overlapping,
        // so a tap at a button's centre hits only that button.
        box.size = new Vector3(90, 40, 1);
        // The art child holds a TextMesh for the button's label and sits at the button's position.
        // As child 0, its renderer is the one View reads for the button's colour.
        GameObject art = Art("art");
        art.AddComponent<TextMesh>();
        art.transform.parent = go.transform;
        art.transform.position = go.transform.position;
        return box;
    }

    static GameObject Art(string name) { return Art(new GameObject(name)); }
    static GameObject Art(GameObject go)
    {
        go.AddComponent<Renderer>();
        go.AddComponent<Animation>();
        return go;
    }

    static GameObject Text(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<TextMesh>();
        return go;
    }

    // What a player sees: tappable objects, texts, pictures and lit gradients on active objects.
    public static List<string> View()
    {
        List<string> view = new List<string>();
        // One active object can add several lines: a button line, a text line, and one of picture,
        // lit or shows.
        foreach (GameObject go in Host.SceneObjects)
        {
            if (!go.active) continue;
            Transform parent = go.transform.parent;
            // An object under a parent with a collider is named parent/child; for example, the art
            // under buttonOptions reads "buttonOptions/art".
            string name = parent && parent.gameObject.collider ? parent.name + "/" + go.name : go.name;
            if (go.collider is BoxCollider)
            {
                Renderer art = go.transform.childCount > 0 ? go.transform.GetChild(0).renderer : null;
                // The colour comes from the art child's material colour, if one is set: any red
                // above 0 reads as red, anything else as green. With no colour set, nothing is
                // added.
                string color = art && art.material.color.HasValue ? (art.material.color.Value.r > 0 ? " (red)" : " (green)") : "";
                // A scaled button shows its x scale; after GrowScaleByLittle a scale of 1.1 reads
                // "(x1.1)".
                string scale = go.transform.localScale.x != 1 ? " (x" + go.transform.localScale.x.ToString("0.0") + ")" : "";
                view.Add("button " + name + color + scale);
            }
            TextMesh text = go.GetComponent<TextMesh>();
            // Empty text is listed only for objects not named art, so unlabelled button art stays
            // out while an empty named text still appears. Line breaks print as " / ".
            if (text && (text.text != "" || go.name != "art")) view.Add("text " + name + (text.text != "" ? ": " + text.text.Replace("\n", " / ") : ""));
            Renderer renderer = go.renderer;
            // A textured renderer is a picture. Its render queue is added when it is not 2000, so
            // a queue of 3000 prints " queue 3000".
            if (renderer && renderer.material.mainTexture)
                view.Add("picture " + name + ": " + renderer.material.mainTexture.name + (renderer.material.renderQueue != 2000 ? " queue " + renderer.material.renderQueue : ""));
            else if (renderer is MeshRenderer) { if (renderer.enabled) view.Add("lit " + name); }
            else if (renderer && !text && !go.collider && go.transform.childCount == 0 && go.name != "art") view.Add("shows " + name);
        }
        return view;
    }

    // Taps the place of the shown object of that name, a tappable one first; false when none is shown.
    public static bool Tap(string name)
    {
        // Among active objects with that name, one with a collider comes first. OrderBy is stable,
        // so ties keep the scene's order.
        GameObject target = Host.SceneObjects.Where(go => go.name == name && go.active).OrderBy(go => go.collider ? 0 : 1).FirstOrDefault();
        if (target == null) return false;
        // The object's world position goes through the main camera to a screen point, and Host.Tap
        // receives that point.
        Host.Tap(Camera.main.WorldToScreenPoint(target.transform.position));
        return true;
    }
}
