using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LevelController : MonoBehaviour {

    public GameObject node;
    public BubbleNode[,] nodeMap;
    public GameObject launcher;
    public LauncherController launchControls;
    public GameController gameControls;
    public int score;

    public int playerNumber;

    public int speed = 10;
    public float fireTime = 0.5f;
    public float startTime = 1.0f;

    public float unlockAllWaitTime = 0.2f;

    //Color counter for combo
    public Dictionary<int, bool> colorsInCombo = new Dictionary<int, bool>(); 

    public int currentWaveColor = 5;

    // Combo Score
    public float comboMult = 1f;
    public float comboTimeout = 3f;
    public float delayTime = 0.14f;

    // Color Bars
    public float redBar = 0;
    public float yellowBar = 0;
    public float greenBar = 0;
    public float blueBar = 0;

    //How tall and wide is the level
    public float levelWidth;
    public float levelHeight;

    public float levelBottom;

    public float launcherAdjustY = -1.0f;

    //Number of balls per column, this will be our scale factor
    public int ballsPerColumn;
    public int ballsPerRow;

    public float xSegment;
    public float ySegment;

    public int maxLinkCount = 5;

    // Use this for initialization
    void Start() {
        //determine how high and how wide the level is
        //Level controller is at a fixed location
        // | Node | Node | Node | Node  | Node | 
        //      | Node | Node | Node  | Node | 
        // | Node | Node | Node | Node  | Node |
        //--------------------------
        float minWidth = transform.position.x - levelWidth;
        float maxWidth = transform.position.x + levelWidth;

        float maxHeight = transform.position.y + levelHeight;
        float minHeight = transform.position.y - levelBottom;

        //init array
        nodeMap = new BubbleNode[ballsPerRow, ballsPerColumn];

        //Generate a set of nodes relatively evenly spread out in bottomY->topY & leftX->rightX
        List<float> longRowsX = GenerateValues(minWidth, maxWidth, ballsPerRow, false);
        List<float> shortRowsX = GenerateValues(minWidth, maxWidth, ballsPerRow, true);
        List<float> rawY = GenerateValues(minHeight, maxHeight, ballsPerColumn, false);

        //NEVER CHANGE THIS ORDER. THIS IS "SUPPOSED" TO BE EVEN

        for (int i = 0; i < rawY.Count; i++)
        {
            float y = rawY[i];
            if (i % 2 == 0)
            {
                for (int j = 0; j < longRowsX.Count; j++)
                {
                    float x = longRowsX[j];
                    GameObject newNode = Instantiate(node, new Vector2(x, y), Quaternion.identity);
                    newNode.GetComponent<BubbleNode>().SetPosition(j, i);
                    // The map is indexed [column, row]; odd rows leave the last column slot unset.
                    nodeMap[j, i] = newNode.GetComponent<BubbleNode>();
                }
            }
            else
            {
                for (int j = 0; j < shortRowsX.Count; j++)
                {
                    float x = shortRowsX[j];
                    GameObject newNode = Instantiate(node, new Vector2(x, y), Quaternion.identity);
                    newNode.GetComponent<BubbleNode>().SetPosition(j, i);
                    nodeMap[j, i] = newNode.GetComponent<BubbleNode>();
                }
            }
        }
        
        // The launcher sits below the grid top by levelHeight plus launcherAdjustY, at z -5 so it
        // draws in front of the nodes.
        GameObject newLauncher = Instantiate(launcher, new Vector3(transform.position.x, 
                transform.position.y - levelHeight + launcherAdjustY,-5.0f),Quaternion.identity);

        launchControls = newLauncher.GetComponentInChildren<LauncherController>();
        // Hands this board's settings to the launcher so its shots and attacks report back to this
        // player.
        launchControls.levelControls = this;
        launchControls.playerNumber = playerNumber;
        launchControls.fireTime = fireTime;
        launchControls.startTime = startTime;
    }

    // Update is called once per frame
    void Update() {
    }

    public void AttackPlayer(int attackColor)
    {
        launchControls.LaunchAttack(attackColor);
    }

    /// <summary>
    /// A crash clears the combo bars, pops or drops the board's bubbles, and ends the combo early,
    /// cancelling its pending timeout first.
    /// </summary>
    public void CrashPlayer()
    {
        //Just pop half the balls for now
        launchControls.ResetComboBars();
        PopHalfBalls();

        //Reset Combo Mult
        CancelInvoke("ResetMultiplier");
        // Resetting at once rather than waiting for comboTimeout keeps a crashed player from
        // carrying a multiplier forward.
        ResetMultiplier();
    }

    //Return the next level of nodes used when a node is dropped below it
    public List<BubbleNode> GetHolderNodes(Vector2 loc)
    {
        int x = (int)loc.x;
        int y = (int)loc.y;

        List<BubbleNode> nodes = new List<BubbleNode>();

        //If we aren't already at the bottom of the level we need to check
        if (y < ballsPerColumn - 1)
        {
            // Even rows hold ballsPerRow slots and odd rows one fewer, offset half a slot, so
            // neighbour columns in the next row depend on this row's parity.
            bool isShortRow = y % 2 != 0;
            // For an odd (short) row the slots below sit at x and x+1; for an even (long) row they
            // sit at x-1 and x, the first of them missing at the left edge.
            int indexOffset = (isShortRow ? x : (x > 0 ? x - 1 : 0));
            // Clamps to the last valid index of the row being read (y+1), whose length is the
            // opposite of this row's: e.g. ballsPerRow 8, even y, x 7 gives offset 6 and limit 6,
            // so only one holder.
            int limit = Mathf.Min((isShortRow ? x + 1 : x), (isShortRow ? ballsPerRow - 1 : ballsPerRow - 2));
            for (int i = indexOffset; i <= limit; i++)
            {
                nodes.Add(nodeMap[i, y + 1]);
            }
        }

        return nodes;
    }

    //Return the nodes for a given ball's location (for popping)
    public List<BubbleNode> GetAdjacentNodes(Vector2 loc)
    {
        int x = (int)loc.x;
        int y = (int)loc.y;

        List<BubbleNode> nodes = new List<BubbleNode>();

        bool isShortRow = y % 2 != 0;
        int indexOffset = ( isShortRow ? x : ( x > 0 ? x - 1 : 0 ) );
        int limit = Mathf.Min((isShortRow ? x + 1 : x), (isShortRow ? ballsPerRow - 1 : ballsPerRow - 2));
        //If we aren't already at the top level get the node above us in the map
        if (y > 0)
        {
            for (int i = indexOffset; i <= limit; i++)
            {
                nodes.Add(nodeMap[i, y - 1]);
            }
        }

        //If we aren't already at the bottom of the level we need to get the nodes below us
        if (y < ballsPerColumn - 1)
        {
            for (int i = indexOffset; i <= limit; i++)
            {
                nodes.Add(nodeMap[i, y + 1]);
            }
        }

        if (x > 0)
        {
            nodes.Add(nodeMap[x - 1, y]);
        }

        //need to account for short columns
        if (x < (isShortRow ? ballsPerRow - 2 : ballsPerRow - 1))
        {
            nodes.Add(nodeMap[x + 1, y]);
        }

        return nodes;
    }

    /// <summary>
    /// Splits [min,max] into num equal cells and returns their centres; a short row drops one value
    /// and shifts right half a cell. E.g. min 0, max 8, num 4: long gives 1,3,5,7; short gives
    /// 2,4,6.
    /// </summary>
    private List<float> GenerateValues(float min, float max, int num, bool shortRow)
    {
        float len = Mathf.Abs(max - min) / num;
        min += len / 2;
        if(shortRow) {
            num--;                
            min += len / 2;
        }

        List<float> values = new List<float>();

        for(int i = 0; i < num; i++) {
            values.Add(min + (i * len));
        }

        return values;
    }

    public void DelayCheckAll()
    {
        Invoke("CheckUnlockAll", delayTime);
    }

    public void CheckUnlockAll()
    {
        List<BubbleNode> attachedset = new List<BubbleNode>();
        List<BubbleNode> unattachedset = new List<BubbleNode>();

        // Scans from the bottom row upward so every holder row is classified before the row it
        // supports; reversing the order would mark hanging bubbles as loose.
        for (int y = ballsPerColumn - 1; y >= 0; y--)
        {
            int limit = (y % 2 == 0 ? ballsPerRow : ballsPerRow - 1);
            for (int x = 0; x < limit; x++)
            {
                //Take the node from the map
                if (y == ballsPerColumn - 1)
                {
                    //If it's the bottom row it's always attached
                    BubbleNode n = nodeMap[x, y];
                    if (n.occupied)
                    {
                        attachedset.Add(n);
                    }
                }
                else
                {
                    BubbleNode n = nodeMap[x, y];
                    if (n.occupied)
                    {
                        List<BubbleNode> attachNodes = GetHolderNodes(new Vector2(x, y));

                        //Check that at least one of its attachments is in the list 
                        bool isAttached = false;
                        foreach(BubbleNode att in attachNodes) {
                            // Support is judged by shared grid position rather than by reference,
                            // so a holder only counts if it was already placed in attachedset on
                            // an earlier row.
                            if(att.occupied && ListHasNode(attachedset,att)) {
                                isAttached = true;
                            }
                        }

                        if (isAttached) { attachedset.Add(n); } else { unattachedset.Add(n); }                                 

                    }

                }
                    
            }
        }

        // Unlocking happens only after the full scan, so freeing one bubble cannot change the
        // result for bubbles checked later.
        foreach (BubbleNode n in unattachedset)
        {
            n.occupant.GetComponent<Bubble>().Unlock();
        }

    }

    private void PopHalfBalls()
    {
        List<BubbleNode> occupiedset = new List<BubbleNode>();

        for (int y = ballsPerColumn - 1; y >= 0; y--)
        {
            int limit = (y % 2 == 0 ? ballsPerRow : ballsPerRow - 1);
            for (int x = 0; x < limit; x++)
            {
                //Take the node from the map
                BubbleNode n = nodeMap[x, y];
                if (n.occupied)
                {
                    occupiedset.Add(n);
                }
            }
        }

        //Pop at random
        List<Bubble> remainingBubbles = new List<Bubble>();
        foreach(BubbleNode n in occupiedset)
        {
            Bubble currentBubble = n.occupant.GetComponent<Bubble>();
            // About half the bubbles pop outright; the rest are gathered and dropped together
            // after a short wait.
            if (Random.Range(0f,10f) > 5)
            {
                currentBubble.PopBubble();
            }
            else
            {
                remainingBubbles.Add(currentBubble);
            }
        }

        StartCoroutine(UnlockSomeBubbles(remainingBubbles));
    }

    IEnumerator UnlockSomeBubbles(List<Bubble> bubs)
    {
        // The wait lets the popped bubbles clear before the survivors are released.
        yield return new WaitForSeconds(unlockAllWaitTime);
        foreach (Bubble b in bubs)
        {
            b.Unlock();
        }
    }

    bool ListHasNode(List<BubbleNode> nodeList, BubbleNode node)
    {
        foreach (BubbleNode n in nodeList)
        {
            if (n.xPos == node.xPos && n.yPos == node.yPos)
                return true;
        }

        return false;
    }
        
    //Update score and combo count
    public void AddScore(int numberBubbles, int colorBubbles)
    {
        // Records each colour popped during the current combo; the set empties only when
        // ResetMultiplier runs.
        if (!(colorsInCombo.ContainsKey(colorBubbles)))
        {
            colorsInCombo.Add(colorBubbles, true);
        }

        //calculate multiplier
        float multiColorMult = GetMultiColorComboMult(colorsInCombo);
        float colorMatchMult = (colorBubbles == currentWaveColor ? 2.5f : 1f);
        // E.g. comboMult 1.5, 9 bubbles (1.7), wave colour (2.5), two colours (1.2):
        // 1.5*1.7*2.5*1.2 = 7.65, so 9 bubbles score floor(68.85) = 68.
        float mult = comboMult * GetNumberMult(numberBubbles) * colorMatchMult * multiColorMult;

        //apply it to score
        int scoreToAdd = Mathf.FloorToInt(mult * numberBubbles);

        Debug.Log("Combo Mult: " + comboMult 
            + " Number Bubbles: " + numberBubbles
            + " NumberMult" + GetNumberMult(numberBubbles)
            + " colorMult: " + colorMatchMult
            + " MultiColorMult: " + multiColorMult);

        score += scoreToAdd;
        gameControls.UpdateScore(playerNumber, score);

        //update color bar
        UpdateColorBars(colorBubbles, scoreToAdd);

        //add to combo count        
        AddComboMult();
    }

    public void AddSpeed(float comboMult)
    {
        gameControls.UpdateCombo(playerNumber, comboMult);
    }

    void ResetMultiplier()
    {
        colorsInCombo = new Dictionary<int, bool>();
        comboMult = 1;
        gameControls.UpdateCombo(playerNumber, comboMult);
    }

    void AddComboMult()
    {
        // Each scoring pop adds 0.5 and restarts the timeout, so the combo lasts as long as pops
        // come within comboTimeout seconds of each other.
        comboMult += 0.5f;
        CancelInvoke("ResetMultiplier");
        Invoke("ResetMultiplier", comboTimeout);

        AddSpeed(comboMult);
    }

    void UpdateColorBars(int color, float amountToAdd)
    {
        launchControls.AddToComboBar(color, amountToAdd);
    }

    float GetMultiColorComboMult(Dictionary<int,bool> colors)
    {
        // Counts distinct colours in the combo: 2 gives 1.2, 3 gives 2, 4 or more gives 3.
        if (colors.Count > 3)
        {
            return 3f;
        }
        else if (colors.Count > 2)
        {
            return 2f;
        }
        else if (colors.Count > 1)
        {
            return 1.2f;
        }
        return 1f;
    }

    /// <summary>
    /// Bonus tiers by group size: 7 gives 1.3, 8 gives 1.5, 9–10 give 1.7, 11–12 give 2.5, 13 or
    /// more give 4; six or fewer get no bonus.
    /// </summary>
    float GetNumberMult(int numberBubbles)
    {
        if (numberBubbles > 12)
        {
            Debug.Log("13+ COMBO");
            return 4.0f;
        }
        else if (numberBubbles > 10)
        {
            Debug.Log("11+ COMBO");
            return 2.5f;
        }
        else if (numberBubbles > 8)
        {
            Debug.Log("9+ COMBO");
            return 1.7f;
        }
        else if (numberBubbles > 7)
        {
            Debug.Log("8+ COMBO");
            return 1.5f;
        }
        else if (numberBubbles > 6)
        {
            Debug.Log("7+ COMBO");
            return 1.3f;
        }
        return 1f;
    }
}
