/*
 * Keeps the camera at a fixed tilt, looking at the average position of the tracked players. It
 * pulls back further as the players spread apart. The player list is updated through the player
 * life callbacks, or rebuilt from tagged objects by Sync. Update eases position and rotation
 * toward their targets with SmoothDamp. Sync snaps to the targets at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CameraFollower : MonoBehaviour, IPlayerLifeListener {
    public float tilt;
    public float distance;
    public float smoothness;

    /// <summary>
    /// Velocity state that SmoothDamp carries between frames, for position and for Euler rotation.
    /// </summary>
    private Vector3 vel;
    private Vector3 rVel;

    public float spreadZoom = 1f;

    List<Player> players = new List<Player>();

    // Use this for initialization
    void Start ()
    {
    }

    [ExposeMethod]
    public void Sync()
    {
        // Rebuilds the list from scratch. Only tagged objects that are currently active are kept.
        DetectPlayers();
        // Without this check, GetLookCenter would divide by zero.
        if (players.Count > 0) {
            transform.position = TargetPosition();
        }
        transform.rotation = Quaternion.Euler(TargetRotationEuler());
    }

    // Update is called once per frame
    void Update () {
        // This also keeps GetLookCenter from dividing by a zero count.
        if (players.Count < 1) {
            return;
        }

        transform.position = Vector3.SmoothDamp(transform.position, TargetPosition(), ref vel, smoothness);
        transform.rotation = Quaternion.Euler(Vector3.SmoothDamp(transform.rotation.eulerAngles, TargetRotationEuler(), ref rVel, smoothness));
    }

    void DetectPlayers()
    {
        players = new List<Player>();
        GameObject[] gos = GameObject.FindGameObjectsWithTag(Util.PLAYER_TAG);
        foreach (var go in gos) {
            if (go.active) {
                players.Add(go.GetComponent<Player>());
            }
        }
    }

    Vector3 TargetPosition()
    {
        Vector3 center = GetLookCenter();
        float size = GetBoundsSize();

        // Backs off along the camera's forward axis. With distance 10, a spread of 6 and
        // spreadZoom 2, the camera sits 13 units behind the center.
        return center - transform.forward * (distance + size / spreadZoom);
    }

    Vector3 TargetRotationEuler()
    {
        return new Vector3(tilt, 0, 0);
    }

    Vector3 GetLookCenter()
    {
        Vector3 center = Vector3.zero;
        foreach (var player in players) {
            center += player.transform.position;
        }

        return center / players.Count;
    }

    float GetBoundsSize()
    {
        if (players.Count < 1) {
            return 0;
        }

        Bounds b = new Bounds(players[0].transform.position, Vector3.zero);
        for (int i = 1; i < players.Count; i++) {
            b.Encapsulate(players[i].transform.position);
        }
        
        // Diagonal of the box around all players. Players at (0,0,0) and (3,0,4) give a size of
        // (3,0,4) and a result of 5.
        return b.size.magnitude;
    }

    public void OnPlayerCreated(Player player)
    {
        players.Add(player);
    }

    public void OnPlayerDestroyed(Player player)
    {
        players.Remove(player);
    }

    public void OnPlayerFrozen(Player player) { }
}
