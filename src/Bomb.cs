using UnityEngine;

/// <summary>
/// Scrolls down with the dots; when the player's body meets it during a round, it clears the field
/// around it through GameManager.OnBombTaken.
/// </summary>
public class Bomb : SmallDot
{
    protected override void Update()
    {
        transform.Translate(Vector3.down * GameManager.instance.ScrollSpeed * _moveSpeed * Time.deltaTime, Space.World);
        CheckOffScreen();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && GameManager.instance.player.alive && GameManager.instance.inGame)
        {
            GameManager.instance.OnBombTaken(transform.position);
            Destroy(gameObject);
        }
    }
}
