/*
 * Builds the two scenes in code and drives the stub engine from typed commands. Start gives the
 * layers their numbers, registers one builder per scene name and loads "Room"; each later scene
 * load runs Build again, which makes every object anew, fills script fields by reflection through
 * Set, and records each UI button with its handler in the shared buttons list. Run turns one
 * command into the engine's input fields, then runs one frame, or N for "wait N", so the input is
 * consumed by the first of those frames. A command whose target is not found, or an unknown one,
 * returns before any frame runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the scripts: builds the scenes "Room" and "Storage" and sets the scripts'
/// fields as a scene file would, binds the UI buttons to the scripts' handlers, and turns typed lines
/// into the input of the frames.
/// </summary>
public static class Game
{
    // A button works while the object that holds it is shown.
    private static readonly List<(GameObject button, Action handler)> buttons = new List<(GameObject, Action)>();

    public static void Start()
    {
        // A layer's number is its place in Engine.Layers, so the list is filled before Begin
        // builds the first scene, whose Target and Furniture calls look layers up by name.
        Engine.Layers.Clear();
        Engine.Layers.AddRange(new[] { "Default", "Boxes", "carryingBoxes", "screen", "Details", "CurrentPositions" });
        // Both scenes share one builder; the flag adds the storage-only targets and picks the
        // storage interaction script.
        Engine.Scenes["Room"] = () => Build(false);
        Engine.Scenes["Storage"] = () => Build(true);
        // With a fixed seed, the same typed input gives the same random choices on every run.
        UnityEngine.Random.InitState(1);
        Engine.Begin("Room");
    }

    /// <summary>
    /// One typed line: the input of one frame, or of several for "wait N".
    /// </summary>
    public static void Run(string line)
    {
        // An empty or all-space line gives no words, so FirstOrDefault yields null and the line
        // falls to the default case without running a frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case "key":
                // A name that is not in KeyCode makes Enum.Parse throw, and nothing here catches
                // it.
                Engine.KeysDown.Add(Enum.Parse<KeyCode>(words[1]));
                break;
            case "axis":
                // After a frame the engine clears only Mouse X and Mouse Y, so an axis set here
                // keeps its value for later frames until it is set again.
                Engine.Axes[words[1]] = Number(words[2]);
                break;
            case "look":
                // Mouse movement lasts one frame, since the engine clears both mouse axes after
                // each frame.
                Engine.Axes["Mouse X"] = Number(words[1]);
                Engine.Axes["Mouse Y"] = Number(words[2]);
                break;
            case "point":
            case "click":
                // One word after the command is an object name: "click Door" aims at the Door's
                // screen position. Two words are screen coordinates: "click 400 300" aims at (400,
                // 300).
                GameObject target = words.Length == 2 ? GameObject.Find(words[1]) : null;
                if (words.Length == 2 && target == null)
                {
                    Console.WriteLine("nothing named " + words[1] + " is shown");
                    return;
                }
                // Pointer is not cleared after a frame, so a point stays where it was put until
                // the next point or click.
                Engine.Pointer = target == null ? new Vector2(Number(words[1]), Number(words[2])) : OnScreen(target);
                // Setting Clicked for "point" as well clears any click left over, so pointing only
                // aims.
                Engine.Clicked = words[0] == "click";
                break;
            case "button":
                (GameObject button, Action handler) = buttons.FirstOrDefault(b => b.button.name == words[1] && b.button.activeInHierarchy);
                // The lookup above takes the first registered button with this name whose object
                // is active in the hierarchy. The two BackToRoom buttons are told apart by which
                // finish screen is shown, and if both are shown, the one under the success screen
                // wins. With no match the default tuple's null button ends the command without a
                // frame.
                if (button == null)
                {
                    Console.WriteLine("no button " + words[1] + " is shown");
                    return;
                }
                // ClickOnUI marks the frame's click as one on a UI button, and the handler runs at
                // once, before that frame's Start and Update calls.
                Engine.Clicked = Engine.ClickOnUI = true;
                handler();
                break;
            case "wait":
                // "wait 0" or a negative count runs no frame at all.
                frames = int.Parse(words[1]);
                break;
            case "where":
                // Reporting still advances one frame, since this case breaks out of the switch
                // instead of returning.
                Transform shown = GameObject.Find(words[1])?.transform;
                Console.WriteLine(shown == null ? "nothing named " + words[1] + " is shown" : words[1] + " at " + shown.position + " turned " + shown.eulerAngles + " sized " + shown.lossyScale);
                break;
            default:
                Console.WriteLine("unknown input: " + line);
                return;
        }
        // A frame that quits the game stops the rest of a "wait".
        for (int i = 0; i < frames && !Engine.Quit; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    private static Vector2 OnScreen(GameObject target)
    {
        // The first active and enabled camera is the player's or the building camera, whichever is
        // shown; with none, First throws.
        Vector3 point = GameObject.FindObjectsOfType<Camera>().First(c => c.isActiveAndEnabled).WorldToScreenPoint(target.transform.position);
        return new Vector2(point.x, point.y);
    }

    private static GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
    {
        GameObject made = new GameObject(name, components);
        // With worldPositionStays false, the position set next is local to the parent, or world
        // space for a null parent.
        made.transform.SetParent(parent, false);
        made.transform.localPosition = position;
        return made;
    }

    private static GameObject Hidden(GameObject made)
    {
        // The object is handed back so a call can wrap Make inline and keep the result.
        made.SetActive(false);
        return made;
    }

    // Sets a script's fields by name, as a scene file does: name, value, name, value...
    private static T Set<T>(T script, params object[] fields)
    {
        // Fields come in name-value pairs. An odd count runs past the array on its last name, and
        // a name with no such instance field makes GetField give null and the call throw. A
        // private field that is declared only in a base class is not found either.
        for (int i = 0; i < fields.Length; i += 2)
        {
            script.GetType().GetField((string)fields[i], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(script, fields[i + 1]);
        }
        return script;
    }

    private static GameObject Button(string name, Transform parent, Action handler)
    {
        // A button is a bare object with no components. It answers "button" commands only while it
        // and all its parents are active.
        GameObject button = Make(name, parent, Vector3.zero);
        buttons.Add((button, handler));
        return button;
    }

    // A box the player can target: on a layer, with a collider, and an outline where it has one.
    private static GameObject Target(string name, Vector3 position, float turn, Vector3 size, string layer, string tag = "Untagged", bool outline = true)
    {
        GameObject target = Make(name, null, position, typeof(BoxCollider));
        // The turn is in degrees about the Y axis.
        target.transform.localRotation = Quaternion.Euler(0, turn, 0);
        target.GetComponent<BoxCollider>().size = size;
        target.layer = LayerMask.NameToLayer(layer);
        target.tag = tag;
        if (outline)
        {
            // The outline starts disabled, so nothing is outlined until a script enables it; the
            // engine prints the names of live outlines whenever they change.
            target.AddComponent<Outline>().enabled = false;
        }
        return target;
    }

    /// <summary>
    /// A sprite carries only a name, which an Image prints when it is shown.
    /// </summary>
    private static Sprite Art(string name) => new Sprite { name = name };

    private static void Build(bool storage)
    {
        // Each build replaces the previous scene's buttons; otherwise stale entries with the same
        // names could match before the new ones.
        buttons.Clear();
        Make("Floor", null, new Vector3(0, -0.5f, 0), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(200, 1, 200);

        // The camera sits 0.75 above the player's origin and moves with it as a child.
        GameObject player = Make("Player", null, new Vector3(0, 1.2f, 0), typeof(CharacterController), typeof(PlayerMovement), typeof(MainMenu));
        Camera playerCamera = Make("PlayerCamera", player.transform, new Vector3(0, 0.75f, 0), typeof(Camera)).GetComponent<Camera>();
        player.GetComponent<PlayerMovement>().playerCamera = playerCamera;

        GameObject tableBox = Target("TableBox", new Vector3(0, 1, 3), 0, new Vector3(1, 2, 0.4f), "Boxes");
        GameObject cabinetBox = Target("CabinetBox", new Vector3(3, 1, 0), 90, new Vector3(1, 2, 0.4f), "Boxes");
        GameObject door = Target("Door", new Vector3(-4, 1, 0), 90, new Vector3(1, 2, 0.2f), "Boxes");
        door.GetComponent<BoxCollider>().enabled = false;

        Image prompt = Hidden(Make("Prompt", null, Vector3.zero, typeof(Image), typeof(SimpleConstantSize))).GetComponent<Image>();
        prompt.sprite = Art("InteractPrompt");
        Set(prompt.GetComponent<SimpleConstantSize>(), "cam", playerCamera);

        Transform canvas = Make("Canvas", null, Vector3.zero, typeof(MenuPapers)).transform;
        GameObject menuPaper = Hidden(Make("MenuPaper", canvas, Vector3.zero));
        GameObject settingsPaper = Hidden(Make("SettingsPaper", canvas, Vector3.zero));
        GameObject aboutPaper = Hidden(Make("AboutPaper", canvas, Vector3.zero));
        Set(canvas.GetComponent<MenuPapers>(), "menuMain", menuPaper, "aboutUs", aboutPaper, "settings", settingsPaper);
        // NoScreen is the one canvas child left active at the start; every other paper and screen
        // starts hidden.
        GameObject noScreen = Make("NoScreen", canvas, Vector3.zero);
        GameObject screen = Hidden(Make("Screen", canvas, Vector3.zero));
        GameObject order = Hidden(Make("Order", canvas, Vector3.zero));
        GameObject success = Hidden(Make("Success", canvas, Vector3.zero));
        GameObject defeat = Hidden(Make("Defeat", canvas, Vector3.zero));
        GameObject final = Hidden(Make("Final", canvas, Vector3.zero));

        GameObject buildingInterface = Hidden(Make("BuildingInterface", canvas, Vector3.zero));
        Image instruction = Make("Instruction", buildingInterface.transform, Vector3.zero, typeof(Image)).GetComponent<Image>();
        Image progress = Make("Progress", buildingInterface.transform, Vector3.zero, typeof(Image)).GetComponent<Image>();
        GameObject navButtons = Make("NavButtons", buildingInterface.transform, Vector3.zero, typeof(RectTransform));
        GameObject buildSuccess = Hidden(Make("BuildSuccess", buildingInterface.transform, Vector3.zero));
        GameObject buildFailure = Hidden(Make("BuildFailure", buildingInterface.transform, Vector3.zero));

        // The building camera stands at x 50, the same x as every piece of furniture, and carries
        // the process, ghost and UI managers on one object.
        GameObject buildingCamera = Hidden(Make("BuildingCamera", null, new Vector3(50, 1, -5), typeof(Camera), typeof(BuildingProcessManager), typeof(DrawGhost), typeof(BuildingUIManager)));
        BuildingProcessManager process = Set(buildingCamera.GetComponent<BuildingProcessManager>(), "cam", buildingCamera.GetComponent<Camera>(), "navButtons", navButtons);
        Set(buildingCamera.GetComponent<DrawGhost>(), "ghostMaterial", new Material { name = "Ghost" });
        Set(buildingCamera.GetComponent<BuildingUIManager>(), "progressImage", progress, "successScreen", buildSuccess, "failureScreen", buildFailure);

        // The table has one section of three parts. Its one group makes the two legs fill each
        // other's slots, and its flags follow the parts in order: the top is symAcross and each
        // leg symEvery.
        GameObject table = Furniture("Table", new[] { new[] { ("TableTop", new Vector3(0, 1, 0), 0f, new Vector3(2, 0.1f, 1)), ("LegLeft", new Vector3(-0.8f, 0.5f, 0), 0f, new Vector3(0.1f, 1, 0.1f)), ("LegRight", new Vector3(0.8f, 0.5f, 0), 0f, new Vector3(0.1f, 1, 0.1f)) } },
            new[] { new[] { new[] { "LegLeft", "LegRight" } } }, new[] { new[] { (true, false), (false, true), (false, true) } });
        // The cabinet has two sections, Bottom and Back first and the door second, with an empty
        // group list and all flags false for each.
        GameObject cabinet = Furniture("Cabinet", new[] { new[] { ("Bottom", new Vector3(0, 0.1f, 0), 0f, new Vector3(1.6f, 0.2f, 0.8f)), ("Back", new Vector3(0, 1, 0.4f), 90f, new Vector3(0.1f, 1.8f, 1.6f)) }, new[] { ("CabinetDoor", new Vector3(0, 1, -0.4f), 0f, new Vector3(1.6f, 1.6f, 0.1f)) } },
            new[] { new string[0][], new string[0][] }, new[] { new[] { (false, false), (false, false) }, new[] { (false, false) } });

        // The progress objects, like the instruction sprites below, follow the order of table and
        // cabinet in allBuildingObjects.
        GameObject tableDone = Hidden(Make("TableDone", null, new Vector3(-2, 0.5f, 4)));
        GameObject cabinetDone = Hidden(Make("CabinetDone", null, new Vector3(2, 0.5f, 4)));

        GameObject managers = Make("GameManager", null, Vector3.zero, typeof(RoomSceneManager), typeof(SwitchModeManager));
        // Both scenes get the same boxes, door and managers; only nextScene changes with the flag.
        RoomSceneManager room = Set(managers.GetComponent<RoomSceneManager>(), "allBoxes", new[] { tableBox, cabinetBox }, "nextScene", storage ? "final" : "Storage",
            "switchModeManager", managers.GetComponent<SwitchModeManager>(), "door", door, "interactText", prompt, "doorText", Art("DoorPrompt"), "final", final);
        SwitchModeManager switchMode = Set(managers.GetComponent<SwitchModeManager>(), "mainMenu", player.GetComponent<MainMenu>(), "allBuildingObjects", new[] { table, cabinet },
            "player", player, "buildingCamera", buildingCamera, "buildingInterface", buildingInterface, "progressObjects", new[] { tableDone, cabinetDone },
            "objectsToSwitchActive", new[] { prompt.gameObject, noScreen }, "instructionImage", instruction,
            "furnitureImges", new[] { Art("TableInstruction"), Art("CabinetInstruction") }, "buildManager", process);

        MainMenu menu = player.GetComponent<MainMenu>();
        // The OK button is created hidden and is also handed to the menu as buttonOK.
        Set(menu, "menuPapers", canvas.GetComponent<MenuPapers>(), "success", success, "defeat", defeat, "buttonOK", Hidden(Button("OK", canvas, menu.HideFinish)),
            "roomMng", room, "screen", screen, "noScreen", noScreen, "currentOrder", order);
        if (storage)
        {
            // Truck and Monitor are made without an outline; only the Shelf gets one here.
            Target("Shelf", new Vector3(-2.5f, 1, 2.5f), -45, new Vector3(1, 2, 1), "carryingBoxes", "Shelf");
            Target("Truck", new Vector3(0, 1, -3.5f), 0, new Vector3(2, 2, 1), "carryingBoxes", "Truck", false);
            Target("Monitor", new Vector3(0, 1.5f, 4.5f), 0, new Vector3(2, 1.5f, 0.2f), "screen", "Screen", false);
            Set(player.AddComponent<BoxesStorageInteraction>(), "sceneManagerScript", room, "cam", playerCamera, "interactionUI", prompt.gameObject, "interactionImg", prompt,
                "takeInteractionImg", Art("TakePrompt"), "placeInteractionImg", Art("PlacePrompt"), "loadInteractionImg", Art("LoadPrompt"), "watchImg", Art("WatchPrompt"));
        }
        else
        {
            Set(player.AddComponent<BoxesInteraction>(), "sceneManagerScript", room, "cam", playerCamera, "interactionUI", prompt.gameObject);
        }

        // Each button sits under the paper or screen it belongs to, so it answers only while that
        // paper is shown.
        Button("Resume", menuPaper.transform, menu.CloseMenu);
        Button("Settings", menuPaper.transform, menu.ShowSettings);
        Button("About", menuPaper.transform, menu.ShowAbout);
        Button("Exit", menuPaper.transform, menu.Exit);
        Button("SettingsBack", settingsPaper.transform, menu.HideSettings);
        Button("AboutBack", aboutPaper.transform, menu.HideAbout);
        Button("OpenScreen", noScreen.transform, menu.ScreenOpen);
        Button("CloseScreen", screen.transform, () => menu.ScreenClose());
        Button("ShowOrder", screen.transform, menu.ShowCurrentOrder);
        Button("ScreenSettings", screen.transform, menu.ShowSettingsFromScreen);
        Button("HideOrder", order.transform, menu.HideCurrentOrder);
        Button("RotateLeft", navButtons.transform, process.ButtonRotateLeft);
        Button("RotateRight", navButtons.transform, process.ButtonRotateRight);
        Button("ReturnToBox", navButtons.transform, process.ReturnToBox);
        Button("Restart", buildingInterface.transform, process.ResetCurBuild);
        Button("Finish", buildingInterface.transform, process.FinishBuild);
        Button("BackToRoom", buildSuccess.transform, switchMode.ReturnToMainMode);
        Button("BackToRoom", buildFailure.transform, switchMode.ReturnToMainMode);
    }

    /// <summary>
    /// A piece of furniture in the building area, inactive until its box is opened. Its parts stand at
    /// their finished poses, each with a slot there and a start marker in the box on the left;
    /// sections list (name, finished position, turn about Y, size), groups the parts that fill each
    /// other's slots, and symmetry the flags (symAcross, symEvery) of each slot.
    /// </summary>
    private static GameObject Furniture(string name, (string, Vector3, float, Vector3)[][] sections, string[][][] groups, (bool, bool)[][] symmetry)
    {
        // The furniture stands at (50, 0, 0) in front of the building camera, and the free
        // position is (0, 1.5, -2) from its origin.
        GameObject furniture = Make(name, null, new Vector3(50, 0, 0), typeof(BuildingManager));
        Transform freePosition = Make(name + "Free", furniture.transform, new Vector3(0, 1.5f, -2)).transform;
        var details = new List<helpStructure>();
        var colliders = new List<helpStructure>();
        var starts = new List<helpStructure>();
        // placed counts parts across all sections, so the start markers fill a two-column grid
        // without overlapping.
        int placed = 0;
        foreach ((string, Vector3, float, Vector3)[] section in sections)
        {
            // The three lists run in parallel, with one entry per section; index i in each refers
            // to the same part.
            details.Add(new helpStructure { details = new GameObject[section.Length] });
            colliders.Add(new helpStructure { details = new GameObject[section.Length] });
            starts.Add(new helpStructure { details = new GameObject[section.Length] });
            for (int i = 0; i < section.Length; i++)
            {
                (string part, Vector3 position, float turn, Vector3 size) = section[i];
                GameObject detail = Make(part, furniture.transform, position, typeof(BoxCollider), typeof(Renderer));
                detail.transform.localRotation = Quaternion.Euler(0, turn, 0);
                detail.GetComponent<BoxCollider>().size = size;
                detail.GetComponent<Renderer>().material = new Material { name = "Wood" };
                detail.layer = LayerMask.NameToLayer("Details");
                GameObject slot = Make(part + "Slot", furniture.transform, position, typeof(BoxCollider2D));
                // The slot takes the x and y of the turned size and drops z, with each side at
                // least 0.3. For example, the table top (2, 0.1, 1) at turn 0 gives a slot of (2,
                // 0.3), and a leg (0.1, 1, 0.1) gives (0.3, 1).
                Vector3 seen = Quaternion.Euler(0, turn, 0) * size;
                slot.GetComponent<BoxCollider2D>().size = new Vector2(Math.Max(Math.Abs(seen.x), 0.3f), Math.Max(Math.Abs(seen.y), 0.3f));
                slot.layer = LayerMask.NameToLayer("CurrentPositions");
                details.Last().details[i] = detail;
                colliders.Last().details[i] = slot;
                // For example, placed 0 gives (-3.8, 0.4), 1 gives (-2.6, 0.4), and 2 gives (-3.8,
                // 1.5), since placed / 2 is integer division; the cabinet door is third and lands
                // at (-3.8, 1.5).
                starts.Last().details[i] = Make(part + "Start", furniture.transform, new Vector3(-3.8f + placed % 2 * 1.2f, 0.4f + placed / 2 * 1.1f, 0));
                placed++;
            }
        }
        // Each group name is resolved by searching the parts of all sections and taking the first
        // with that name; a name matching no part makes First throw. The symmetry flags become one
        // symmetryCheck per section.
        Set(furniture.GetComponent<BuildingManager>(), "freePosition", freePosition, "detailsList", details, "collidersList", colliders, "startingPositions", starts,
            "similarDetails", groups.Select(g => new checkingSimilarStructure { details = g.Select(parts => new helpStructure { details = parts.Select(p => details.SelectMany(d => d.details).First(d => d.name == p)).ToArray() }).ToArray() }).ToList(),
            "symmetryCheckingList", symmetry.Select(s => new symmetryCheck { details = s.Select(f => new doubleBool { symAcross = f.Item1, symEvery = f.Item2 }).ToArray() }).ToList());
        // The furniture is returned hidden, so it stays inactive until something activates it.
        return Hidden(furniture);
    }
}
