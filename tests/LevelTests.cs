using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's loop is one shared scene, so the tests stay in one class and run one at a time.
// Each starts player 1's level of the example's scene: 8 by 8 nodes, x 6..14, y -3..5.
public class LevelTests
{
    static LevelController StartLevel()
    {
        LevelController level = Scene.Build()[1];
        Engine.Run(Engine.step);
        return level;
    }

    static string Places(List<BubbleNode> nodes)
    {
        return string.Join(" ", nodes.Select(n => n.xPos + "," + n.yPos));
    }

    static void LockBubble(LevelController level, int x, int y)
    {
        new GameObject().AddComponent<Bubble>().Lock(level.nodeMap[x, y]);
    }

    static int Occupied(LevelController level)
    {
        return level.nodeMap.Cast<BubbleNode>().Count(n => n != null && n.occupied);
    }

    [Fact]
    public void StartBuildsTheBoardAndHandsTheLauncherItsSettings()
    {
        LevelController level = StartLevel();

        for (int y = 0; y < 8; y++)
        {
            int length = (y % 2 == 0 ? 8 : 7);
            for (int x = 0; x < length; x++)
            {
                BubbleNode n = level.nodeMap[x, y];
                Assert.Equal((y % 2 == 0 ? 6.5f : 7f) + x, n.transform.position.x);
                Assert.Equal(-2.5f + y, n.transform.position.y);
                Assert.Equal((x, y), (n.xPos, n.yPos));
            }
            if (length == 7) Assert.Null(level.nodeMap[7, y]);
        }

        LauncherController launcher = level.launchControls;
        Assert.Equal(new Vector3(10, -6, -5), launcher.transform.position);
        Assert.Same(level, launcher.levelControls);
        Assert.Equal((1, 0.5f, 1f), (launcher.playerNumber, launcher.fireTime, launcher.startTime));
    }

    [Fact]
    public void NeighbourLookupsKeepToTheOffsetRows()
    {
        LevelController level = StartLevel();

        // Long row 2, short row 3: the middle, then the right and left edges; the top row hangs.
        Assert.Equal("2,3 3,3", Places(level.GetHolderNodes(new Vector2(3, 2))));
        Assert.Equal("3,4 4,4", Places(level.GetHolderNodes(new Vector2(3, 3))));
        Assert.Equal("6,3", Places(level.GetHolderNodes(new Vector2(7, 2))));
        Assert.Equal("0,3", Places(level.GetHolderNodes(new Vector2(0, 2))));
        Assert.Equal("6,4 7,4", Places(level.GetHolderNodes(new Vector2(6, 3))));
        Assert.Empty(level.GetHolderNodes(new Vector2(3, 7)));

        Assert.Equal("2,1 3,1 2,3 3,3 2,2 4,2", Places(level.GetAdjacentNodes(new Vector2(3, 2))));
        Assert.Equal("3,2 4,2 3,4 4,4 2,3 4,3", Places(level.GetAdjacentNodes(new Vector2(3, 3))));
        Assert.Equal("0,1 1,0", Places(level.GetAdjacentNodes(new Vector2(0, 0))));
        Assert.Equal("6,6 7,6 5,7", Places(level.GetAdjacentNodes(new Vector2(6, 7))));
    }

    [Fact]
    public void APopScoresFillsItsBarAndRaisesTheComboUntilTheTimeout()
    {
        LevelController level = StartLevel();
        level.comboMult = 1.5f;
        level.currentWaveColor = 2;
        level.colorsInCombo.Add(0, true);

        level.AddScore(9, 2);

        Assert.Equal(68, level.score);
        Assert.Equal("68", level.gameControls.scoreTexts[1].text);
        Assert.Equal("x2", level.gameControls.comboTexts[1].text);
        Assert.Equal(68f, level.greenBar);
        Engine.Run(level.comboTimeout + Engine.step);
        Assert.Equal("x1", level.gameControls.comboTexts[1].text);
        Assert.Empty(level.colorsInCombo);
    }

    [Fact]
    public void ScoreRules()
    {
        LevelController level = StartLevel();

        // Six bubbles get no group bonus
        level.AddScore(6, 0);
        Assert.Equal(6, level.score);

        // Seven get 1.3 at combo 1.5, and red popped again still counts as one color: 13 more
        Engine.Run(2f);
        level.AddScore(7, 0);
        Assert.Equal(19, level.score);

        // The second pop restarted the timeout, so the combo outlasts the first pop's
        Engine.Run(2f);
        Assert.Equal("x2", level.gameControls.comboTexts[1].text);
    }

    [Fact]
    public void LooseBubblesDropAfterTheDelay()
    {
        LevelController level = StartLevel();
        LockBubble(level, 3, 7);
        LockBubble(level, 3, 6);
        // (0, 1) hangs from (0, 2), which nothing holds
        LockBubble(level, 0, 2);
        LockBubble(level, 0, 1);

        level.DelayCheckAll();
        Engine.Run(level.delayTime / 2);
        Assert.Equal(4, Occupied(level));
        Engine.Run(level.delayTime);

        Assert.True(level.nodeMap[3, 7].occupied && level.nodeMap[3, 6].occupied);
        Assert.Equal(2, Occupied(level));
    }

    [Fact]
    public void ACrashClearsTheBoardTheBarsAndTheCombo()
    {
        LevelController level = StartLevel();
        for (int x = 0; x < 7; x++)
        {
            LockBubble(level, x, 7);
            LockBubble(level, x, 6);
        }
        level.AddScore(3, 1);

        level.CrashPlayer();
        Engine.Run(level.unlockAllWaitTime + Engine.step);

        Assert.Equal(0, Occupied(level));
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { level.redBar, level.yellowBar, level.greenBar, level.blueBar });
        Assert.Equal("x1", level.gameControls.comboTexts[1].text);
    }

    [Fact]
    public void AttacksStackDownFromTheTopInLineWithTheLauncher()
    {
        LevelController level = StartLevel();

        level.AttackPlayer(1);
        level.AttackPlayer(2);

        // Row 7's node 3 is at the launcher's x; row 6's nodes 3 and 4 tie, and the lower wins
        Assert.Equal(1, level.nodeMap[3, 7].occupant.GetComponent<Bubble>().color);
        Assert.Equal(2, level.nodeMap[3, 6].occupant.GetComponent<Bubble>().color);

        // Once the line is filled down to row 0, an attack places nothing
        for (int i = 0; i < 7; i++) level.AttackPlayer(3);
        Assert.Equal(8, Occupied(level));
    }
}
