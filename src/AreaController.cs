/*
 * Counts live and frozen players through the player life callbacks and reloads the current level
 * after a delay once no player can act. Spawn pads register themselves here. Pressing one pad
 * spawns a player on each other armed pad, then disarms every pad. Each death re-arms some pads so
 * new players can be spawned again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class AreaController : MonoBehaviour, IPlayerLifeListener {
    public GameObject playerPrefab;
    public GameObject playerSpawnFx;
    public float deathRestartTime;
    public float freezeRestartTime;

    private int playerCount;
    private int frozenCount;

    private List<PlayerPad> pads = new List<PlayerPad>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RegisterPad(PlayerPad pad)
    {
        pads.Add(pad);
    }

    public void PlayerPadPressed(PlayerPad playerPad, Player player)
    {
        foreach (PlayerPad pad in pads) {
            if (pad != playerPad && pad.GetComponent<Pressable>().GetArmed()) {
                SpawnPlayer(pad);
            }
            pad.GetComponent<Pressable>().SetArmed(false);
        }
    }

    void SpawnPlayer(PlayerPad pad)
    {
        Vector3 pos = pad.transform.position;
        Instantiate(playerPrefab, pos, Quaternion.identity);
        Instantiate(playerSpawnFx, pos, Quaternion.identity);
    }

    IEnumerator QueueRestart(float delay)
    {
        yield return new WaitForSeconds(delay);
        Application.LoadLevel(Application.loadedLevel);
    }

    public void OnPlayerCreated(Player player)
    {
        playerCount++;
    }

    public void OnPlayerDestroyed(Player player)
    {
        // Decrements first, then compares. With 2 players and 1 frozen, a death leaves 1 player
        // and 1 frozen, so 1 >= 1 and a restart is queued.
        if (--playerCount <= 0 || frozenCount >= playerCount) {
            StartCoroutine(QueueRestart(deathRestartTime));
        }

        // With 3 pads and 1 player left this is min(3, 3) = 3, so all pads are armed. With 3
        // players left it is 1. It goes negative when players outnumber pads by 2 or more, and
        // then the loop arms nothing. Pads are armed in registration order.
        int pendingSpawns = Math.Min((pads.Count + 1) - playerCount, pads.Count);
        for (int i = 0; i < pendingSpawns; i++) {
            pads[i].GetComponent<Pressable>().SetArmed(true);
        }
    }

    public void OnPlayerFrozen(Player player)
    {
        if (++frozenCount >= playerCount) {
            StartCoroutine(QueueRestart(freezeRestartTime));
        }
    }
}
