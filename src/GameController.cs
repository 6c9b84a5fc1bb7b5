/*
 * Writes each player's score and combo multiplier into the UI text at that player's index, so each
 * array needs one entry per player.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour {

    // Each player's score and combo, indexed by playerNumber
    public Text[] scoreTexts;
    public Text[] comboTexts;

    public void UpdateScore(int playerNumber, int score)
    {
        scoreTexts[playerNumber].text = score.ToString();
    }

    public void UpdateCombo(int playerNumber, float comboMult)
    {
        comboTexts[playerNumber].text = "x" + comboMult;
    }
}
