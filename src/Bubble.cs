using UnityEngine;

public class Bubble : MonoBehaviour {

    // The node this bubble is locked into, null once it leaves the board
    public BubbleNode node;
    public int color;

    public void Lock(BubbleNode lockNode)
    {
        node = lockNode;
        node.occupied = true;
        node.occupant = gameObject;
        transform.position = node.transform.position;
    }

    //Free the node, the bubble is no longer on the board
    public void Unlock()
    {
        node.occupied = false;
        node.occupant = null;
        node = null;
    }

    public void PopBubble()
    {
        Unlock();
        Destroy(gameObject);
    }
}
