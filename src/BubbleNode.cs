using UnityEngine;

public class BubbleNode : MonoBehaviour {

    // The node's [column, row] place in its level's nodeMap
    public int xPos;
    public int yPos;

    // Whether a bubble is locked into this node, and that bubble
    public bool occupied;
    public GameObject occupant;

    public void SetPosition(int x, int y)
    {
        xPos = x;
        yPos = y;
    }
}
