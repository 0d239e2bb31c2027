/*
 * Drives one falling dot that is a giver, a taker or a virus, and links it to the player through
 * GameManager.instance. Trigger callbacks set playerNear when the player's detection collider
 * overlaps the dot. While that flag is set, Update pushes the player's scaleDelta and LateUpdate
 * shrinks or grows the dot until a giver is used up. Virus dots skip all of this and only call
 * OnTouchVirus when the Player collider itself touches them. Every frame the dot also scrolls down
 * at the global scroll speed times its own random speed.
 */
using UnityEngine;

public class Dot : SmallDot
{
    private bool _isGiver;
    private bool _hasVirus;
    [SerializeField] private Transform _virus;
    public float virusScale;
    private float _rotateSpeed;
    [SerializeField]
    private Animator _animator;
    [SerializeField] private ParticleSystem _giverParticule;
    [SerializeField] private ParticleSystem _bombParticule;
    [HideInInspector]
    public Vector3 _bombVector;
    [SerializeField] private Sprite _positiveIcon;
    [SerializeField] private Sprite _negativeIcon;

    public override bool Alive
    {
        get
        {
            return _alive;
        }

        // Setting false hides the dot sprite, plays the burst particles and stops the giver
        // particles; setting true only shows the sprite again.
        set
        {
            _alive = value;
            _dot.gameObject.SetActive(value);
            if (value == false)
            {
                _bombParticule.Play();
                _giverParticule.Stop();
            }
        }
    }
    public override bool IsGiver {
        get { return _isGiver; }
        // The animator "grow" flag is the inverse of the giver flag, so only takers play the grow
        // state.
        set {
            _animator.SetBool("grow", !value);
            _isGiver = value;
        }
    }

    public bool IsVirus {
        get { return _hasVirus; }
        // A virus shows the virus transform in place of the dot sprite, and both kinds draw a new
        // random move speed from 1 up to their own maximum in GameManager.
        set {
            _hasVirus = value;
            _virus.gameObject.SetActive(value);
            _dot.gameObject.SetActive(!value);
            if (value)
                _moveSpeed = Random.Range(1f, GameManager.instance.virusMoveMaxSpeed);
            else
                _moveSpeed = Random.Range(1f, GameManager.instance.dotMoveMaxSpeed);
        }
    }

    /// <summary>
    /// Pooled or re-enabled dots start with no player contact, so a stale playerNear cannot keep
    /// affecting the player.
    /// </summary>
    protected override void OnEnable() {
        playerNear = false;
        _animator.SetBool("changing", playerNear);
    }

    /// <summary>
    /// Giver and taker dots react to the "PlayerDetection" collider, which marks them as near;
    /// viruses react only to the "Player" collider.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The playerNear check stops a second enter event from calling OnDotNear or adding the
        // attractor twice.
        if (IsVirus == false && playerNear == false && GameManager.instance.player.alive
            && collision.tag == "PlayerDetection")
        {
            playerNear = true;
            GameManager.instance.player.OnDotNear();
            _animator.SetBool("changing", playerNear);
            if (IsVirus == false)
            {
                if (IsGiver)
                    _giverParticule.Play();
                else
                    GameManager.instance.player.SetNewAttractor(transform);
            }
        }
        else if (IsVirus == true && GameManager.instance.player.alive && collision.tag == "Player")
        {
            // This branch has no playerNear guard, so every new contact with the Player collider
            // hits the player again.
            _animator.SetTrigger("Virus");
            GameManager.instance.player.OnTouchVirus();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // This mirrors the enter handler, stopping the giver particles or removing the taker's
        // attractor only if the dot had been marked near.
        if (IsVirus == false && playerNear == true && GameManager.instance.player.alive
            && collision.tag == "PlayerDetection")
        {
            playerNear = false;
            _animator.SetBool("changing", playerNear);
            if (IsVirus == false)
            {
                if (IsGiver)
                    _giverParticule.Stop();
                else
                    GameManager.instance.player.RemoveAttractor(transform);
            }
        }
    }

    /// <summary>
    /// While the player is near, each frame flags the player as near a dot and moves scaleDelta up
    /// for givers or down for takers, with a step that halves once the delta is past one frame's
    /// worth.
    /// </summary>
    protected override void Update()
    {
        if (GameManager.instance.inGame && _alive && GameManager.instance.player.alive && playerNear == true)
        {
            GameManager.instance.player.dotNear = true;
            if (IsGiver == true)
            {
                GameManager.instance.player.giverNear = true;
                // Example: ScaleSpeed 1 at 60 fps gives a step near 0.0167; a delta of 0 gets the
                // full step, and from 0.0167 on it gets 0.0083 per frame.
                if (GameManager.instance.player.scaleDelta < GameManager.instance.ScaleSpeed * Time.deltaTime)
                    GameManager.instance.player.scaleDelta += GameManager.instance.ScaleSpeed * Time.deltaTime; // stronger attraction
                else
                    GameManager.instance.player.scaleDelta += GameManager.instance.ScaleSpeed * Time.deltaTime * .5f; // weaker attraction
            }
            else
            {
                if (GameManager.instance.player.scaleDelta > -GameManager.instance.ScaleSpeed * Time.deltaTime)
                    GameManager.instance.player.scaleDelta -= GameManager.instance.ScaleSpeed * Time.deltaTime; // stronger attraction
                else
                    GameManager.instance.player.scaleDelta -= GameManager.instance.ScaleSpeed * Time.deltaTime * .5f; // weaker attraction

            }
        }

        transform.Translate(Vector3.down * GameManager.instance.ScrollSpeed * _moveSpeed * Time.deltaTime); // scroll le jeu

        CheckOffScreen();
    }
    /// <summary>
    /// A near giver loses size and a near taker gains it at the same ScaleSpeed rate, but only when
    /// dotChangeSize is on.
    /// </summary>
    private void LateUpdate()
    {
        if (GameManager.instance.player.alive && playerNear && !IsVirus && GameManager.instance.dotChangeSize)
        {
            if (IsGiver == true)
            {
                scale -= GameManager.instance.ScaleSpeed * Time.deltaTime;
            }
            else
            {
                scale += GameManager.instance.ScaleSpeed * Time.deltaTime;
            }

            // With a positive ScaleSpeed only givers can reach zero; tutorial dots go through
            // TutoDot.LaunchDestroy and all others are destroyed at once.
            if (scale <= 0)
            {
                var tuto = GetComponent<TutoDot>();
                if (tuto !=  null)
                    tuto.LaunchDestroy();
                else
                    Destroy(gameObject);
            }
        }
        SetScale();
    }

    /// <summary>
    /// A scale of 0 turns the dot back into a normal dot; any other value makes it a virus of that
    /// size.
    /// </summary>
    public override void SetVirusScale(float newScale) {
        if (newScale == 0)
        {
            IsVirus = false;
        }
        else
        {
            IsVirus = true;
            virusScale = newScale;
            _virus.localScale = Vector3.one * virusScale;
        }
    }

    public override void SetScale() {
        // Each frame closes 8 × deltaTime of the gap, about 13% at 60 fps, so the sprite eases
        // toward the target scale.
        _dot.localScale = Vector3.Lerp(_dot.localScale, Vector3.one * scale, 8f * Time.deltaTime); // smooth
        // The radius is measured in world space from the centre to the border transform, so it
        // follows the eased sprite size.
        _radius = Vector3.Distance(transform.position, _borderTfm.position);
    }
}
