/*
 * Moves a collectible dot down the screen at a random speed until the player comes within reach,
 * then pulls it toward the player. Each in-game frame it measures its distance to the player and
 * marks the player as near. Once inside the player's radius, it adds to the player's scaleDelta
 * and destroys itself. SetScale sets the radius these checks use.
 */
using UnityEngine;

public class SmallDot : MonoBehaviour {

	[HideInInspector] 
	public bool playerNear = false;
	protected float _distanceToPlayer;
	[SerializeField] protected Transform  _dot,_borderTfm;
	[SerializeField] protected SpriteRenderer _sprite;
	protected float _radius;
	protected float _moveSpeed;
	protected bool _alive = true;
    public float scale;
    [SerializeField] private Gradient _colorFromSize;


    public virtual bool IsGiver { get { return true; } set { } }

    public virtual bool Alive { get { return _alive; } set { _alive = value; } }

    protected virtual void OnEnable()
	{

		_moveSpeed = Random.Range (1f, GameManager.instance.dotMoveMaxSpeed);

	}

	protected virtual void Update() {
        

		if (GameManager.instance.inGame)
		{
			_distanceToPlayer = Vector3.Distance(transform.position, GameManager.instance.player.transform.position);
			// Near when the distance is within the player's limit radius plus this dot's radius:
			// for example, distance 3, limit 2 and radius 1 give 0, so the dot is near.
			playerNear = _distanceToPlayer - GameManager.instance.player.limitRadius - _radius <= 0;

			if (playerNear)
			{
				GameManager.instance.player.dotNear = true;
				transform.position = Vector3.LerpUnclamped (transform.position, GameManager.instance.player.transform.position, GameManager.instance.attractionSpeed * Time.deltaTime);
				
				if (_distanceToPlayer - GameManager.instance.player.radius <= 0)
				{
					// Adds 30% of this dot's scale, so a scale of 2 adds 0.6. Player's LateUpdate
					// applies this and resets scaleDelta each frame.
					GameManager.instance.player.scaleDelta += scale * 0.3f;
					Destroy(gameObject);
				}
			}
			else 
			{
				transform.Translate(Vector3.down * GameManager.instance.ScrollSpeed * _moveSpeed * Time.deltaTime, Space.World);
			}
		}

		// Runs even outside the game, so dots below the limit are still removed.
		CheckOffScreen ();

	}

	public virtual void SetVirusScale(float newScale)
	{
		
	}

	public virtual void SetScale()
	{
		
		_dot.localScale = Vector3.one * scale;
        _radius = Vector3.Distance(transform.position, _borderTfm.position);
    }

	protected void CheckOffScreen()
	{
		if (transform.position.y <= GameManager.instance.offScreenYLimit)
		{
			Destroy (gameObject);
		}
	}
}
