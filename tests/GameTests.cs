/*
 * Plays the game through Host as its console does: each test loads a scene, queues input lines
 * that Host.Frame applies one a frame, runs real-time frames, and checks cells, the globals that
 * chuck prints, and transforms. The scene, the started set and Input are static, so tests run one
 * at a time and each loads its own scene first. The tests that change isPlaying or the shift
 * toggle put them back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in holds one loaded scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// One test for each thing the game does, through the host's scene loader, input lines and frames.
public class GameTests
{
    static BoardManager manager => GameObject.Find("Board").GetComponent<BoardManager>();

    static void frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame();
    }

    static void input(string line)
    {
        // With the queue empty, the frame applies this line before the components run.
        Host.lines.Enqueue(line);
        Host.Frame();
    }

    static List<GameObject> highlighted() =>
        manager.board.Cast<GameObject>().Distinct().Where(c => c.GetComponent<Renderer>().material.name == "Highlight").OrderBy(c => c.name).ToList();

    static List<GameObject> step(int side, int index) =>
        Enumerable.Range(0, 6).Select(track => manager.board[side, track, index]).OrderBy(c => c.name).ToList();

    static void near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 0.001);
        Assert.Equal(expected.y, actual.y, 0.001);
        Assert.Equal(expected.z, actual.z, 0.001);
    }

    [Fact]
    public void MainMenuStartsTheGameAndQuits()
    {
        // startGame must bring up the board scene. The test then goes back to the menu and
        // captures Console output around the quit frame alone.
        Host.Load("MainMenu");
        input("MainMenu startGame");
        Assert.NotNull(GameObject.Find("Board"));
        Assert.NotNull(GameObject.Find("MouseManager"));
        Assert.NotNull(Camera.main);

        Host.Load("MainMenu");
        TextWriter stdout = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        input("MainMenu quitGame");
        Console.SetOut(stdout);
        Assert.Equal("Quit!", output.ToString().Trim());
        Assert.False(Application.isPlaying);
        Application.isPlaying = true;
    }

    [Fact]
    public void BoardLaysOutTwoSpirals()
    {
        Host.Load("MainScene");
        Host.Frame();
        for (int side = 0; side < 2; side++) {
            for (int n = 0; n < 96; n++) {
                // n spans 6 tracks of 16 steps: n = 37 is track 2, index 5, and that cell reports
                // the same pair for its side.
                CellInfo cell = manager.board[side, n / 16, n % 16].GetComponent<CellInfo>();
                Assert.Same(manager.transform, cell.transform.parent);
                Assert.Equal((n / 16, n % 16), (cell.getTrack(side == 1), cell.getIndex(side == 1)));
            }
            // The array enumerates row-major, so Skip(96 * side).Take(96) is one side's entries,
            // all of them distinct cells.
            Assert.Equal(96, manager.board.Cast<GameObject>().Skip(96 * side).Take(96).Distinct().Count());
        }
        Assert.Equal("Cell_1_-1_0", manager.board[0, 0, 1].name);
        Assert.Equal("Cell_-1_1_0", manager.board[1, 0, 1].name);

        List<GameObject> neighbors(string name) => GameObject.Find(name).GetComponent<CellInfo>().neighbor_cells_;
        Assert.Equal(new[] { "Cell_0_0_0_3", "Cell_0_0_0_1", "Cell_-1_0_1" }, neighbors("Cell_0_0_0_2").Select(c => c.name));
        Assert.Equal(3, neighbors("Cell_5_-5_0").Count);
        Assert.Equal(6, neighbors("Cell_2_-1_-1").Count);
        Assert.Contains(GameObject.Find("Cell_0_0_0_0"), neighbors("Cell_1_-1_0"));
        Assert.Contains(GameObject.Find("Cell_2_-2_0"), neighbors("Cell_1_-1_0"));
    }

    [Fact]
    public void SequencerCountsSixStepsASecond()
    {
        Host.Load("MainScene");
        Host.Frame();
        ChuckIntSyncer syncer = GameObject.Find("Board").GetComponent<ChuckIntSyncer>();
        // The loop waits up to 300 frames, about five seconds, for chuck to print a step; GetInt
        // gives 0 until it does.
        for (int i = 0; i < 300 && syncer.GetCurrentValue() == 0; i++) Host.Frame();

        int changes = 0, last = syncer.GetCurrentValue();
        Stopwatch clock = Stopwatch.StartNew();
        // Two seconds at six steps a second give about 12 changes; the range 9 to 15 leaves room
        // for timing.
        while (clock.Elapsed.TotalSeconds < 2) {
            Host.Frame();
            int current = syncer.GetCurrentValue();
            Assert.InRange(current, 0, 15);
            if (current != last) changes++;
            last = current;
        }
        // 90 BPM in sixteenths: 6 a second.
        Assert.InRange(changes, 9, 15);
    }

    [Fact]
    public void StepsHighlightTheirCellsOnTheCurrentSide()
    {
        Host.Load("MainScene");
        frames(30);
        Assert.Empty(highlighted());

        input("Board setBoardState 16");
        // Fifteen frames, about a quarter second, pass before each frame is checked to show side
        // 0's current step and nothing else.
        frames(15);
        for (int i = 0; i < 60; i++) {
            Host.Frame();
            Assert.Equal(step(0, manager.getLastStep()), highlighted());
        }

        input("Board setBoardState 4");
        for (int i = 0; i < 60; i++) {
            Host.Frame();
            Assert.InRange(manager.getLastStep(), 0, 3);
        }

        input("MouseManager setSide2 true");
        // The 15 frames span at least one step at six a second, and on that step BoardManager
        // clears side 0's cells.
        frames(15);
        for (int i = 0; i < 30; i++) {
            Host.Frame();
            Assert.Equal(step(1, manager.getLastStep()), highlighted());
        }
    }

    [Fact]
    public void CellStatesSetTheirTracksFlags()
    {
        Host.Load("MainScene");
        Host.Frame();
        ChuckSubInstance chuck = GameObject.Find("Board").GetComponent<ChuckSubInstance>();
        CellInfo cell = GameObject.Find("Cell_1_-1_0").GetComponent<CellInfo>();
        // The flag as ChucK reads it when step index begins: no frame runs after the step before.
        int flagAt(int index, int track)
        {
            // There are three capped waits: frames until the last step leaves index - 1, frames
            // until it comes round to it, then sleeps until chuck prints current_step = index. For
            // index 1, the frames stop on step 0.
            for (int i = 0; i < 300 && manager.getLastStep() == index - 1; i++) Host.Frame();
            for (int i = 0; i < 300 && manager.getLastStep() != index - 1; i++) Host.Frame();
            for (int i = 0; i < 300 && chuck.GetInt("current_step") != index; i++) Thread.Sleep(1);
            return chuck.GetInt($"flag[{track}]");
        }

        // State 1 on a 16-step board sets the flag at the cell's step and track and clears it one
        // step later on that track.
        input("Cell_1_-1_0 setState 1");
        input("Board setBoardState 16");
        Assert.Equal(1, flagAt(cell.getIndex(false), cell.getTrack(false)));
        Assert.Equal(0, flagAt(cell.getIndex(false) + 1, cell.getTrack(false)));

        // State -1 clears the flag at the cell's side-1 position and sets it at its side-2
        // position once side 2 is chosen.
        input("Cell_1_-1_0 setState -1");
        Assert.Equal(0, flagAt(cell.getIndex(false), cell.getTrack(false)));
        input("MouseManager setSide2 true");
        Assert.Equal(1, flagAt(cell.getIndex(true), cell.getTrack(true)));
    }

    [Fact]
    public void ScrollAndDragOrbitTheCamera()
    {
        Host.Load("MainScene");
        Host.Frame();
        Transform camera = Camera.main.transform;

        input("scroll 0 1");
        frames(60);
        Assert.Equal(49, camera.parent.rotation.eulerAngles.x, 0.1);

        input("drag 5 0");
        frames(60);
        Assert.Equal(16, camera.parent.rotation.eulerAngles.y, 0.1);

        // Each line takes its own frame, so shift is held only during this scroll's frame; that
        // scroll takes the distance from 10 to 6.
        input("shift");
        input("scroll 0 1");
        input("shift");
        frames(60);
        Assert.Equal(-6, camera.localPosition.z, 0.05);

        input("scroll 0 20");
        frames(60);
        near(Vector3.down, camera.rotation * new Vector3(0, 0, 1));
    }

    [Fact]
    public void HealthBarFacesTheScreen()
    {
        Host.Load("MainScene");
        frames(2);
        Quaternion camera = Camera.main.transform.rotation, bar = GameObject.Find("HealthBar").transform.rotation;
        // The bar's forward is the camera's backward and its up is the camera's down, so the bar
        // faces the camera.
        near(camera * Vector3.back, bar * new Vector3(0, 0, 1));
        near(camera * Vector3.down, bar * new Vector3(0, 1, 0));
    }

    [Fact]
    public void HighlightingTwiceStillRestoresTheCellsOwnMaterial()
    {
        Host.Load("MainScene");
        Host.Frame();
        MouseManager mouse = GameObject.Find("MouseManager").GetComponent<MouseManager>();
        Renderer cell = GameObject.Find("Cell_2_-1_-1").GetComponent<Renderer>(), other = GameObject.Find("Cell_2_0_-2").GetComponent<Renderer>();
        Material own = cell.material, other_own = other.material;

        // The second call finds the highlight already shown; unhighlighting must still give back
        // the material from before the first call.
        mouse.setHighlightingFor(cell.gameObject, true);
        mouse.setHighlightingFor(cell.gameObject, true);
        Assert.Equal("Highlight", cell.material.name);
        mouse.setHighlightingFor(cell.gameObject, false);
        Assert.Same(own, cell.material);

        mouse.setHighlightingFor(other.gameObject, false);
        Assert.Same(other_own, other.material);
    }
}
