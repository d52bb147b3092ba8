/*
 * Drives the example game through typed command lines handed to Game.Run, then checks the scene by
 * looking objects up by name with GameObject.Find, which returns only active objects. Every test
 * begins with Game.Start, either directly or through Open. Open and Pick wrap the common opening
 * and part-picking input, Progress reads the build's fill bar, and Near compares positions. All
 * tests read and change the one static world of the engine, so they must run one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes with typed input, as a player would, and reads what they show.
/// </summary>
public class GameTests
{
    private static void Play(params string[] lines)
    {
        foreach (string line in lines)
        {
            Game.Run(line);
        }
    }

    /// <summary>
    /// GameObject.Find skips inactive objects, so Assert.Null on this means the object is hidden,
    /// destroyed or was never made, and these cases cannot be told apart.
    /// </summary>
    private static GameObject Find(string name) => GameObject.Find(name);

    private static void Near(Vector3 expected, Vector3 actual)
    {
        // The tolerance is a distance of 0.01: expecting (0, 1, 0) and getting (0, 1.005, 0)
        // passes. On failure, the message prints both vectors with two decimals.
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
    }

    // Starts the room, lands, and opens the table's box (or, turned right, the cabinet's).
    private static BuildingManager Open(bool cabinet = false)
    {
        Game.Start();
        // With cabinet false, the turn is swapped for a plain "wait 1", so both paths send the
        // same number of commands before E.
        Play("wait 15", cabinet ? "look 45 0" : "wait 1", "key E", "wait 1");
        // The manager is read from the object named Table or Cabinet, so that object must be
        // active once the box has opened.
        return Find(cabinet ? "Cabinet" : "Table").GetComponent<BuildingManager>();
    }

    // Picks a part and turns it left until it stands that many degrees from its finished turn.
    private static GameObject Pick(BuildingManager manager, string part, float degreesOff = 0)
    {
        // After these two commands the clicked part is expected to be active under its own name,
        // so the Find below does not return null.
        Play("click " + part, "wait 31");
        GameObject detail = Find(part);
        // Quaternion.Angle gives 0 to 180 degrees, and the loop runs while the angle is more than
        // 0.1 from degreesOff. With degreesOff 90 and a part at its finished turn, |0 - 90| = 90,
        // so it presses. The loop stops after four presses even if the angle is never reached, and
        // then the caller's later asserts are what fail.
        for (int i = 0; i < 4 && Mathf.Abs(Quaternion.Angle(detail.transform.rotation, manager.FindCompleteRotation(detail)) - degreesOff) > 0.1f; i++)
        {
            Play("button RotateLeft");
        }
        return detail;
    }

    /// <summary>
    /// After one of the table's three parts is placed, the tests expect this to be 1/3.
    /// </summary>
    private static float Progress => Find("Progress").GetComponent<UnityEngine.UI.Image>().fillAmount;

    [Fact]
    public void GravityWalkingAndLooking()
    {
        // The camera's pitch is checked through eulerAngles, which Mathf.Repeat wraps into 0 to
        // 360. A pitch of -45 would therefore read 315, not 45.
        Game.Start();
        Play("wait 20");
        Assert.True(Find("Player").GetComponent<CharacterController>().isGrounded);
        Near(new Vector3(0, 1, 0), Find("Player").transform.position);
        // An end z near -3 after 30 waits comes to about 0.1 backward per wait, and the range
        // allows a tenth either way.
        Play("axis Vertical -1", "wait 30", "axis Vertical 0");
        Assert.InRange(Find("Player").transform.position.z, -3.1f, -2.9f);
        Play("look 45 0", "look 0 -30");
        // Horizontal look turns the Player's body to yaw 90, while vertical look tilts only
        // PlayerCamera. Both values are compared after rounding to one decimal.
        Assert.Equal(90, Find("Player").transform.eulerAngles.y, 1);
        Assert.Equal(45, Find("PlayerCamera").transform.localRotation.eulerAngles.x, 1);
    }

    [Fact]
    public void BoxAheadIsTargetedUntilLookedAway()
    {
        Game.Start();
        Play("wait 15");
        Transform prompt = Find("Prompt").transform, camera = Find("PlayerCamera").transform, box = Find("TableBox").transform;
        Assert.True(box.GetComponent<Outline>().enabled);
        // The prompt sits 1.2 units from the box, toward the camera.
        Near(box.position + (camera.position - box.position).normalized * 1.2f, prompt.position);
        // The prompt's rotation must look from the camera toward the prompt itself, within 0.1
        // degree.
        Assert.True(Quaternion.Angle(prompt.rotation, Quaternion.LookRotation(prompt.position - camera.position)) < 0.1f);
        // The prompt's scale grows by 0.1 per unit of distance from the camera; 3 units away gives
        // 0.3. The comparison uses two decimals.
        Assert.Equal(0.1f * Vector3.Distance(prompt.position, camera.position), prompt.localScale.x, 2);
        Play("look 20 0");
        Assert.False(box.GetComponent<Outline>().enabled);
        Assert.Null(Find("Prompt"));
    }

    [Fact]
    public void EOnABoxOpensItsBuild()
    {
        Open();
        // Once the box is open, the box and the walking Player are inactive, and the build camera
        // and interface are active.
        Assert.Null(Find("TableBox"));
        Assert.Null(Find("Player"));
        Assert.NotNull(Find("BuildingCamera"));
        Assert.NotNull(Find("BuildingInterface"));
        Assert.Equal("TableInstruction", Find("Instruction").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void BuildingTheTableEndsInSuccess()
    {
        BuildingManager table = Open();
        // Clicking two parts one after another before Pick checks that only the last one picked
        // keeps its outline.
        Play("click TableTop", "click LegLeft");
        GameObject top = Pick(table, "TableTop");
        Near(Find("TableFree").transform.position, top.transform.position);
        Assert.True(top.GetComponent<Outline>().enabled);
        Assert.False(Find("LegLeft").GetComponent<Outline>().enabled);
        Assert.NotNull(Find("NavButtons"));
        Assert.NotNull(Find("LegLeftSlot"));
        Play("point TableTopSlot");
        // The name TableTop(Clone) shows that the preview was made by Instantiate, which adds
        // "(Clone)" to a copy that has no parent.
        Near(new Vector3(50, 1, 0), Find("TableTop(Clone)").transform.position);
        Play("click TableTopSlot");
        // Placing one of three parts fills the bar to 1/3, and the part's slot and preview
        // disappear.
        Assert.Equal(1 / 3f, Progress, 3);
        Assert.False(top.GetComponent<Outline>().enabled);
        Assert.Null(Find("TableTop(Clone)"));
        Assert.Null(Find("TableTopSlot"));
        // LegLeft goes 90 degrees off its finished turn into LegRightSlot, and LegRight goes into
        // LegLeftSlot. The build still succeeds, so the two legs are interchangeable and that slot
        // accepts the turn.
        Pick(table, "LegLeft", 90);
        Play("click LegRightSlot");
        Pick(table, "LegRight");
        Play("click LegLeftSlot");
        Assert.NotNull(Find("BuildSuccess"));
        Play("button BackToRoom");
        Assert.NotNull(Find("TableDone"));
        // After this single build, no Success overlay is shown yet.
        Assert.Null(Find("Success"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void SlotsMatchTheirOwnPartOrOneOfItsGroup()
    {
        BuildingManager table = Open();
        // With the table's data, (0, 1, 1) and (0, 1, 2) pass and (0, 0, 1) fails. So a slot can
        // accept more than one part index, but not every one.
        Assert.True(table.CheckCorrectPositionByIndexes(0, 1, 1));
        Assert.True(table.CheckCorrectPositionByIndexes(0, 1, 2));
        Assert.False(table.CheckCorrectPositionByIndexes(0, 0, 1));
    }

    [Fact]
    public void TurnsAreCheckedAgainstTheSlotsSymmetry()
    {
        BuildingManager table = Open();
        GameObject top = Find("TableTop");
        top.transform.rotation = Quaternion.Euler(0, 90, 0);
        // At yaw 90 the top passes for index 1 and fails for index 0, while at 180 it passes for
        // index 0.
        Assert.True(table.CheckCorrectRotationByIndex(0, 1, top));
        Assert.False(table.CheckCorrectRotationByIndex(0, 0, top));
        top.transform.rotation = Quaternion.Euler(0, 180, 0);
        Assert.True(table.CheckCorrectRotationByIndex(0, 0, top));
        // Open starts the game again, this time opening the cabinet's box.
        BuildingManager cabinet = Open(true);
        GameObject back = Find("Back");
        back.transform.rotation = Quaternion.Euler(0, 270, 0);
        // Yaw 270 and yaw 90 differ by a half turn, and only 90 passes. This slot therefore has no
        // half-turn symmetry.
        Assert.False(cabinet.CheckCorrectRotationByIndex(0, 1, back));
        back.transform.rotation = Quaternion.Euler(0, 90, 0);
        Assert.True(cabinet.CheckCorrectRotationByIndex(0, 1, back));
    }

    [Fact]
    public void AWrongTurnStaysSelectedUntilRotatedRight()
    {
        BuildingManager table = Open();
        // The top ends 90 degrees off its finished turn, so the click below leaves progress at 0.
        Pick(table, "TableTop", 90);
        Play("click TableTopSlot");
        Assert.Equal(0, Progress);
        Assert.NotNull(Find("NavButtons"));
        // RotateRight alone completes the placement once the turn is correct, with no second
        // click, and the navigation buttons close.
        Play("button RotateRight");
        Assert.Equal(1 / 3f, Progress, 3);
        Assert.Null(Find("NavButtons"));
    }

    [Fact]
    public void AWronglyPlacedPartFreesItsSlotWhenMovedOrReturned()
    {
        BuildingManager table = Open();
        GameObject leg = Pick(table, "LegLeft");
        // A wrong part still takes the slot it was put in: TableTopSlot disappears even though
        // LegLeft was placed there.
        Play("click TableTopSlot");
        Assert.Null(Find("TableTopSlot"));
        // The misplaced leg is still selected, so this click moves it to its own slot, and
        // TableTopSlot is freed again.
        Play("click LegLeftSlot");
        Assert.Equal(1 / 3f, Progress, 3);
        GameObject top = Pick(table, "TableTop");
        Assert.NotNull(Find("TableTopSlot"));
        // ReturnToBox sends the top back to TableTopStart and frees LegRightSlot, which it had
        // been placed into.
        Play("click LegRightSlot", "button ReturnToBox");
        Near(Find("TableTopStart").transform.position, top.transform.position);
        Pick(table, "TableTop");
        Assert.NotNull(Find("LegRightSlot"));
        // A click at screen point (100, 100), where no part or slot is expected, also returns the
        // top to its start and closes the buttons. The earlier correct placement still counts.
        Play("click 100 100");
        Near(Find("TableTopStart").transform.position, top.transform.position);
        Assert.Null(Find("NavButtons"));
        Assert.Equal(1 / 3f, Progress, 3);
        // The leg placed correctly earlier has its collider turned off.
        Assert.False(leg.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void RestartPutsPartsBackAndAnEarlyFinishFails()
    {
        BuildingManager table = Open();
        GameObject top = Pick(table, "TableTop");
        // Restart returns the placed top to its start, turns its collider back on and resets
        // progress to 0.
        Play("click TableTopSlot", "button Restart");
        Near(Find("TableTopStart").transform.position, top.transform.position);
        Assert.True(top.GetComponent<BoxCollider>().enabled);
        Assert.Equal(0, Progress);
        Pick(table, "TableTop");
        // Restarting while a preview is shown removes the preview after a wait.
        Play("point TableTopSlot", "button Restart", "wait 1");
        Assert.Null(Find("TableTop(Clone)"));
        // Finishing with nothing placed gives BuildFailure and counts one failed piece of
        // furniture on BuildingCamera.
        Play("button Finish");
        Assert.NotNull(Find("BuildFailure"));
        Assert.Equal(1, Find("BuildingCamera").GetComponent<BuildingProcessManager>().failedFurniture);
    }

    [Fact]
    public void OneFailureStillGivesTheSuccessVerdict()
    {
        BuildingManager cabinet = Open(true);
        // The cabinet is finished empty, which is a failure. Then the player turns back by -45 and
        // opens the table's box.
        Play("button Finish", "button BackToRoom", "look -45 0", "key E", "wait 1");
        BuildingManager table = Find("Table").GetComponent<BuildingManager>();
        foreach (string part in new[] { "TableTop", "LegLeft", "LegRight" })
        {
            Pick(table, part);
            Play("click " + part + "Slot");
        }
        Play("button BackToRoom");
        // With the cabinet failed and the table built, the verdict is still Success, and the
        // cursor is left free.
        Assert.NotNull(Find("Success"));
        Assert.Null(Find("Defeat"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void AfterTheVerdictTheDoorLeadsOnToTheFinalOverlay()
    {
        Open();
        Play("button Finish", "button BackToRoom", "look 45 0", "key E", "wait 1", "button Finish", "button BackToRoom");
        // Two failed builds give Defeat.
        Assert.NotNull(Find("Defeat"));
        // After OK, turning -90 faces the door, whose collider is now on and whose prompt uses the
        // DoorPrompt sprite.
        Play("button OK", "look -90 0");
        Assert.True(Find("Door").GetComponent<BoxCollider>().enabled);
        Assert.Equal("DoorPrompt", Find("Prompt").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Play("key E", "wait 1");
        // Single throws unless exactly one BoxesStorageInteraction is active, so this checks that
        // the door led to that scene.
        Assert.NotNull(Object.FindObjectsOfType<BoxesStorageInteraction>().Single());
        // A second round of two failed builds and a verdict, ending with E at the door, leads to
        // the Final overlay.
        Play("wait 15", "key E", "wait 1", "button Finish", "button BackToRoom", "look 45 0", "key E", "wait 1", "button Finish", "button BackToRoom", "button OK", "look -90 0", "key E");
        Assert.NotNull(Find("Final"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void EscapeClosesSettingsAndAboutBeforeTheMenu()
    {
        Game.Start();
        // Escape opens the menu and frees the cursor.
        Play("key Escape");
        Assert.NotNull(Find("MenuPaper"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // Escape closes Settings first. About also closes with Escape, and the menu stays open
        // behind it.
        Play("button Settings", "key Escape");
        Assert.Null(Find("SettingsPaper"));
        Play("button About");
        Assert.NotNull(Find("AboutPaper"));
        Play("key Escape");
        Assert.Null(Find("AboutPaper"));
        Assert.NotNull(Find("MenuPaper"));
        // One more Escape closes the menu and locks the cursor again.
        Play("key Escape");
        Assert.Null(Find("MenuPaper"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Play("key Escape", "button Resume");
        Assert.Null(Find("MenuPaper"));
        Play("key Escape", "button Exit");
        // Exit from the menu sets Engine.Quit.
        Assert.True(Engine.Quit);
    }

    [Fact]
    public void TheScreenAndTheOrderTakeEscapeFirst()
    {
        Game.Start();
        Play("wait 1", "button OpenScreen");
        // While the screen is open, the Player's movement is disabled.
        Assert.False(Find("Player").GetComponent<PlayerMovement>().enabled);
        // Escape closes the screen instead of opening the menu, and movement comes back.
        Play("key Escape");
        Assert.Null(Find("Screen"));
        Assert.Null(Find("MenuPaper"));
        Assert.True(Find("Player").GetComponent<PlayerMovement>().enabled);
        // While the order is shown, Escape neither closes it nor opens the menu.
        Play("button OpenScreen", "button ShowOrder", "key Escape");
        Assert.NotNull(Find("Order"));
        Assert.Null(Find("MenuPaper"));
        Play("button HideOrder");
        Assert.NotNull(Find("NoScreen"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Settings opened from the screen close with Escape, and the menu is left open.
        Play("button OpenScreen", "button ScreenSettings", "key Escape");
        Assert.Null(Find("SettingsPaper"));
        Assert.NotNull(Find("MenuPaper"));
    }

    [Fact]
    public void StorageTargetsTheBoxBeforeTheScreenBehindIt()
    {
        Game.Start();
        // Engine.Begin switches to the storage scene after Game.Start.
        Engine.Begin("Storage");
        Play("wait 15");
        // The box in front of the player takes the TakePrompt sprite and the outline, even though
        // the screen stands behind it.
        Assert.Equal("TakePrompt", Find("Prompt").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.True(Find("TableBox").GetComponent<Outline>().enabled);
        Play("key E", "wait 1");
        Assert.NotNull(Find("Table"));
    }

    [Fact]
    public void CarryingTargetsShelfAndTruckAndFallsBackToTheScreen()
    {
        Game.Start();
        Engine.Begin("Storage");
        Play("wait 15", "look -22.5 0");
        // With nothing carried, this direction has no target and shows no prompt.
        Assert.Null(Find("Prompt"));
        // The carrying flag is set directly, without picking up a box through input.
        Object.FindObjectsOfType<BoxesStorageInteraction>().Single().isCarrying = true;
        Play("wait 1");
        // While carrying, the shelf becomes the target, with PlacePrompt and an outline.
        Assert.Equal("PlacePrompt", Find("Prompt").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.True(Find("Shelf").GetComponent<Outline>().enabled);
        // A target replacing another hides the prompt for that frame; the next frame shows it again.
        Play("look -67.5 0", "wait 1");
        // Turning on to the truck shows LoadPrompt and clears the shelf's outline.
        Assert.Equal("LoadPrompt", Find("Prompt").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.False(Find("Shelf").GetComponent<Outline>().enabled);
        Play("look 90 0", "wait 1");
        // With no shelf or truck in view, the screen is the fallback target.
        Assert.Equal("WatchPrompt", Find("Prompt").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Play("key E", "wait 1");
        // Pressing E at the screen shows Monitor and keeps the Player active.
        Assert.NotNull(Find("Monitor"));
        Assert.NotNull(Find("Player"));
    }
}
