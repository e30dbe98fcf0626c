/*
 * Holds static lookups by tag. The area and audio controllers are components on the object tagged
 * GameController. The ScoreKeeper is found by its own tag, and the lookup returns null when none
 * exists. The layer constants must match the project's layer indices.
 */
using UnityEngine;

public class Util {
    public const int WEAPON_LAYER = 9;
    public const int PLAYER_LAYER = 10;
    public const string PLAYER_TAG = "Player";

    public static AreaController GetAreaController(GameObject requester)
    {
        return GetGameController().GetComponent<AreaController>();
    }

    public static AudioController GetAudioController()
    {
        return GetGameController().GetComponent<AudioController>();
    }

    public static ScoreKeeper GetScoreKeeper()
    {
        GameObject sk = GameObject.FindGameObjectWithTag("ScoreKeeper");
        if (sk == null) {
            return null;
        }

        return sk.GetComponent<ScoreKeeper>();
    }

    public static GameObject GetGameController()
    {
        return GameObject.FindGameObjectWithTag("GameController");
    }
}
