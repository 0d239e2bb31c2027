/*
 * Turns this object to face the player, or otherwise the most recently spawned bomb, if there is
 * one.
 */
using UnityEngine;

public class Eye : MonoBehaviour {
    [SerializeField] private bool _followPlayer;
    private void Update()
    {
        if (_followPlayer == true)
            transform.LookAt(GameManager.instance.player.transform.position);
        else if (GameManager.instance.lastBombSpawned != null)
            transform.LookAt(GameManager.instance.lastBombSpawned.position);
    }
}
