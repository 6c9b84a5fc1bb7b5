using UnityEngine;

public class LauncherController : MonoBehaviour {

    // Handed on by the level's Start
    public LevelController levelControls;
    public int playerNumber;
    public float fireTime;
    public float startTime;

    // Prefab of the bubble an attack fires
    public GameObject bubble;

    //Fire a bubble of the attack color straight up into this board
    public void LaunchAttack(int attackColor)
    {
        // Takes the node nearest the launcher in each row from row 0 upward, and stops under the
        // first occupied one; an empty line ends in the top row.
        BubbleNode target = null;
        for (int y = 0; y < levelControls.ballsPerColumn; y++)
        {
            BubbleNode nearest = null;
            int limit = (y % 2 == 0 ? levelControls.ballsPerRow : levelControls.ballsPerRow - 1);
            for (int x = 0; x < limit; x++)
            {
                BubbleNode n = levelControls.nodeMap[x, y];
                // Strictly nearer only, so a tie keeps the lower index
                if (nearest == null || Mathf.Abs(n.transform.position.x - transform.position.x)
                        < Mathf.Abs(nearest.transform.position.x - transform.position.x))
                {
                    nearest = n;
                }
            }
            if (nearest.occupied)
            {
                break;
            }
            target = nearest;
        }

        //The line is filled down to row 0
        if (target == null)
        {
            return;
        }

        GameObject newBubble = Instantiate(bubble, target.transform.position, Quaternion.identity);
        Bubble attackBubble = newBubble.GetComponent<Bubble>();
        attackBubble.color = attackColor;
        attackBubble.Lock(target);
    }

    public void ResetComboBars()
    {
        levelControls.redBar = 0;
        levelControls.yellowBar = 0;
        levelControls.greenBar = 0;
        levelControls.blueBar = 0;
    }

    // Colors 0 to 3 are red, yellow, green and blue; another color has no bar
    public void AddToComboBar(int color, float amount)
    {
        switch (color)
        {
            case 0: levelControls.redBar += amount; break;
            case 1: levelControls.yellowBar += amount; break;
            case 2: levelControls.greenBar += amount; break;
            case 3: levelControls.blueBar += amount; break;
        }
    }
}
