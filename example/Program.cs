// The start: plays the Unity editor's part for a two-player scene. It makes the objects that the
// scene would hold, runs the engine's loop so that each level's Start builds its board, and
// prints both boards.
using UnityEngine;
using UnityEngine.UI;

// Build only makes objects and sets fields; each level's Start runs on the engine's first frame,
// and Run(step) gives exactly one frame since Ceiling(0.02 / 0.02) is 1.
LevelController[] levels = Scene.Build();
Engine.Run(Engine.step);

foreach (LevelController level in levels)
{
    System.Console.WriteLine("Player " + level.playerNumber + ", node positions from the top row down:");
    // Runs from the highest row index down to 0 so the top row prints first.
    for (int y = level.ballsPerColumn - 1; y >= 0; y--)
    {
        string row = "  row " + y + ":";
        for (int x = 0; x < level.ballsPerRow; x++)
        {
            // Odd rows hold one node fewer, so their last slot stays null and is skipped.
            if (level.nodeMap[x, y] != null)
            {
                Vector3 p = level.nodeMap[x, y].transform.position;
                row += " (" + p.x + ", " + p.y + ")";
            }
        }
        System.Console.WriteLine(row);
    }
    LauncherController launcher = level.launchControls;
    Vector3 l = launcher.transform.position;
    System.Console.WriteLine("  launcher at (" + l.x + ", " + l.y + ", " + l.z + "): playerNumber " + launcher.playerNumber
        + ", fireTime " + launcher.fireTime + ", startTime " + launcher.startTime);
}

// The scene's objects, set as the editor would set them.
public static class Scene
{
    public static LevelController[] Build()
    {
        // Both levels share this one controller, which picks its texts by playerNumber, so each
        // array holds two.
        GameController gameControls = new GameObject().AddComponent<GameController>();
        gameControls.scoreTexts = new Text[] { NewText(), NewText() };
        gameControls.comboTexts = new Text[] { NewText(), NewText() };

        // These three objects serve as templates that both levels share; LaunchAttack clones the
        // bubble one with Instantiate.
        GameObject node = new GameObject();
        node.AddComponent<BubbleNode>();
        GameObject bubble = new GameObject();
        bubble.AddComponent<Bubble>();
        GameObject launcher = new GameObject();
        launcher.AddComponent<LauncherController>().bubble = bubble;

        LevelController[] levels = new LevelController[2];
        for (int p = 0; p < 2; p++)
        {
            GameObject level = new GameObject();
            // Each player's level sits 10 units to the right of the one before; player 1's nodes
            // come out at x 6 to 14.
            level.transform.position = new Vector3(p * 10, 0, 0);
            levels[p] = level.AddComponent<LevelController>();
            levels[p].playerNumber = p;
            levels[p].node = node;
            levels[p].launcher = launcher;
            levels[p].gameControls = gameControls;
            levels[p].levelWidth = 4;
            levels[p].levelHeight = 5;
            levels[p].levelBottom = 3;
            levels[p].ballsPerRow = 8;
            levels[p].ballsPerColumn = 8;
        }
        return levels;
    }

    static Text NewText()
    {
        // Text derives from MonoBehaviour, so adding it also registers it with the engine's loop.
        return new GameObject().AddComponent<Text>();
    }
}
