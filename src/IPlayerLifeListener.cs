/*
 * Callbacks a Player sends when it is created, dies or freezes.
 */
using UnityEngine;

public interface IPlayerLifeListener {
    void OnPlayerCreated(Player player);
    void OnPlayerDestroyed(Player player);
    void OnPlayerFrozen(Player player);
}
