using UnityEngine;

public class Player : MonoBehaviour
{
    
    private Vector3 _resetPos;
    private Vector2 _newPos;
    private Vector3 _startPos;
    private Vector3 _inputStartPos, _inputMovePos, _inputDelta;
    [SerializeField] private Animator _animator;
    [SerializeField] private float _lerpDamp;

    //Scale Effect
    /// <summary>
    /// 	inital scale of player
    /// </summary>
    [SerializeField]
    private float
        _initScale = 1;
    /// <summary>
    /// 	maximum scale of player
    /// </summary>
    [SerializeField]
    private float
        _maxScale = 10;
    /// <summary>
    /// 	initial stroke scale of the player
    /// </summary>
    [SerializeField]
    private float
        _initstrokeScale = 5;

    [SerializeField] private Transform _dotTransform;
    [SerializeField] private Transform _strokeTransform;
    [SerializeField] private Camera _cam;

    //Scale modification
    /// <summary>
    /// 	represents the change speed of the player size
    /// player is greater if scaleDelta > 0 
    /// and smaller if scaleDelta < 0
    /// </summary>
    public float
        scaleDelta = 0;// ScaleDelta.
    /// <summary>
    /// scale of the player active
    /// </summary>
    public float
        scale = 0;// Scale.
    /// <summary>
    /// 	decreasing scale curve .
    /// </summary>
    [SerializeField]
    private AnimationCurve
        _decScaleCurve;// Scale curve.
    /// <summary>
    /// 	player Radius.
    /// </summary>
    [HideInInspector]
    public float
        radius = 0;
    /// <summary>
    /// 	the stroke scale.
    /// </summary>
    [HideInInspector]
    public float
        strokeScale = 0;
    /// <summary>
    /// 	the max radius player can have .
    /// </summary>
    [HideInInspector]
    public float
        limitRadius = 0;

    //Object dot Radius
    /// <summary>
    /// 	limit Border to know ID 
    /// if the object is absorb or not
    /// </summary>
    [SerializeField]
    private Transform
        _limitBorder;
    /// <summary>
    /// 	radius border  ((Border to detect dot)) .
    /// </summary>
    [SerializeField]
    private Transform
        _dotBorderTransform;

    [SerializeField] private particleAttractorLinear _particleAttractor;

    [SerializeField] private ParticleSystem _deathParticleSystem;
    //Dot near
    /// <summary>
    /// 	true if a dot is near
    /// </summary>
    public bool
        dotNear;// dot near.
    /// <summary>
    /// 	true if a Healing pill is near
    /// </summary>
    public bool
        giverNear;//  healingpill Near


    //Power Trigger
    /// <summary>
    /// 	true once the player size has changed by absorbing
    /// </summary>
    public bool hasAbsorb;// something absorbed or not

    //Revive overScreen
    /// <summary>
    /// 	true if player alive
    /// </summary>
    public bool alive = true;//Player alive

    /// <summary>
    /// 	Initialize the Player.
    /// </summary>
    void Start()
    {
        
        // Captured once, before Init, because Init moves the player back to this spot on every
        // reset.
        _resetPos = transform.position;
        Init();
    }

    /// <summary>
    /// 	Inits the player.
    /// </summary>
    public void Init()
    {
        
        
        scale = _initScale;
        _startPos.x = 0;
        _newPos.x = 0;
        
        _dotTransform.localScale = Vector3.one * scale;

       
        strokeScale = _initstrokeScale;
        _strokeTransform.localScale = Vector3.one * strokeScale;
        // limitRadius is measured only here, at Init-time size; radius is re-measured every
        // LateUpdate.
        limitRadius = Vector3.Distance(transform.position, _limitBorder.position);
        radius = Vector3.Distance(transform.position, _dotBorderTransform.position);

        _particleAttractor.Init();
        
        transform.position = _resetPos;
        
        alive = true;
        dotNear = false;
        _animator.SetTrigger("Reset");
        _animator.SetBool("follow", false);
        
    }

    void Update()
    {
        FollowTouch();
    }

    /// <summary>
    /// Runs after every dot's Update, so this frame's scaleDelta, dotNear and giverNear are already
    /// gathered before they are used and cleared.
    /// </summary>
    void LateUpdate()
    {

        

        if (alive)
        {
            
            if (scaleDelta != 0)
            {
                hasAbsorb = true;

              
                //capping the player's size change cap when EatingChangeSize is active.
                if (GameManager.instance.capPlayerChangeSize)
                {
                    // Caps the change per frame, e.g. ScaleSpeed 2 at 0.016 s gives 2 * 0.016 *
                    // 1.7 = 0.0544.
                    if (scaleDelta > GameManager.instance.ScaleSpeed * Time.deltaTime * 1.7f)
                    {
                        scaleDelta = GameManager.instance.ScaleSpeed * Time.deltaTime * 1.7f;
                    }
                    else if (scaleDelta < GameManager.instance.ScaleSpeed * Time.deltaTime * -1.7f)
                    {
                        scaleDelta = GameManager.instance.ScaleSpeed * Time.deltaTime * -1.7f;
                    }
                }


                // When blocked, scale stays put but hasAbsorb and the animator flags below still
                // react to scaleDelta.
                if (!GameManager.instance.blocPlayerScale && GameManager.instance.inGame)
                {
                    scale += scaleDelta;

                    //stop at max scale depending of capPlayerMaxScale on gamemanager
                    if (scale > _maxScale && GameManager.instance.capPlayerMaxScale)
                    {
                        scale = _maxScale;
                    }
                }

                _animator.SetBool("changing", true);
                _animator.SetBool("grow", scaleDelta > 0);

            }
            else
            {
                
                _animator.SetBool("changing", false);
                //self loose scale when not near a dot and if playerGetSmallerOverTime is true on Gamemanager
                if (!dotNear && GameManager.instance.playerGetSmallerOverTime && !GameManager.instance.blocPlayerScale && GameManager.instance.inGame)
                {
                    //doncrease in aconstant speed or following the declinig curve depending on usePlayerDeceaseCurve on GameManager
                    if (!GameManager.instance.usePlayerDecreaseCurve)
                    {
                        scale -= GameManager.instance.currentPlayerDecSpeed * Time.deltaTime;
                    }
                    else
                    {
                        // The curve is sampled at the fraction of max size, e.g. scale 5 of 10
                        // reads the curve at 0.5.
                        scale -= _decScaleCurve.Evaluate(scale / _maxScale) * Time.deltaTime * GameManager.instance.ScaleSpeed;
                    }
                }
            }

            // Score comes only from growth, or from staying near a giver while not growing.
            if (!GameManager.instance.TimeIsScore)
            {
                if (scaleDelta > 0)
                {
                    GameManager.instance.AddScore(scaleDelta);
                }
                else if (giverNear)
                {
                    GameManager.instance.AddScore(GameManager.instance.ScaleSpeed * Time.deltaTime);
                }
            }

            // With too-small deaths off, size never drops below 1.
            if (!GameManager.instance.playerTooSmallDies && scale < 1)
            {
                scale = 1;
            }

            // Keeps scale above zero near a giver, so the death check below cannot fire this
            // frame.
            if (scale < 0.1f && giverNear)
            {
                scale = 0.1f;
            }

            if (_animator.GetBool("follow"))
            {
                // Needs lastBombSpawned to be set whenever "follow" is true.
                if (GameManager.instance.lastBombSpawned.position.y < -1)
                {
                    _animator.SetBool("follow", false);
                }
            }

            // The stroke grows with scale above its initial size and never shrinks below it; equal
            // scale leaves it unchanged.
            if (scale > _initstrokeScale)
            {
                strokeScale = scale;
                _strokeTransform.localScale = Vector3.one * strokeScale;
            }
            else if (scale < _initstrokeScale)
            {
                strokeScale = _initstrokeScale;
                _strokeTransform.localScale = Vector3.one * strokeScale;

            }


            if (scale <= 0 && GameManager.instance.playerTooSmallDies)
            {
                alive = false;
                _animator.SetTrigger("Reduce");
                _animator.SetTrigger("Dead");
                GameManager.instance.OnGameOver();
            }
            else if (scale > _initstrokeScale && GameManager.instance.playerTooBigDies)
            {
                alive = false;
                _animator.SetTrigger("Explode");
                _animator.SetTrigger("Dead");
                _deathParticleSystem.Play();
                GameManager.instance.OnGameOver();
            }
        }
        else
        {
            // A dead player keeps scale 0, so the dot lerps down to nothing.
            scale = 0;
        }

        //player is dangerous if too small or too big
        _animator.SetBool("danger", scale < 1.5f && GameManager.instance.playerTooSmallDies || GameManager.instance.playerTooBigDies && scale > _initstrokeScale - 1.5f);
        //player is big
        _animator.SetBool("big", (scale > 4));
        //player is small
        _animator.SetBool("small", (scale < 2.2f));

        // A second cap, applied after the animator flags were read from the uncapped scale.
        if (GameManager.instance.capPlayerMaxScale && scale>GameManager.instance.playerMaxScale)
        {
            scale = GameManager.instance.playerMaxScale;
        }

        // Only the visual lags behind; scale itself changes at once.
        _dotTransform.localScale = Vector3.Lerp(_dotTransform.localScale, Vector3.one * scale, 5 * Time.deltaTime);

        radius = Vector3.Distance(transform.position, _dotBorderTransform.position);

        
        _animator.SetBool("near", dotNear);

        // Cleared every frame; dots must set these again in their next Update.
        dotNear = false;
        giverNear = false;

        // Absorbed amounts count for exactly one frame.
        scaleDelta = 0;
    }

    void FollowTouch()
    {
       
        //follow if alive
        if (alive)
        {
            // Only the first touch steers.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // Only x is used; the drag is measured relative to where the touch began.
                    _inputStartPos.x = _cam.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, 1, 1)).x;
                    _startPos = transform.position;
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
                {
					_inputMovePos.x = _cam.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, 1, 1)).x;
					_inputDelta = _inputMovePos - _inputStartPos;
					// The Vector3 result turns into a Vector2 here, dropping z.
					_newPos = _startPos + _inputDelta;

                    // At a screen edge the drag origin is re-based, so moving back responds at
                    // once instead of after retracing past the edge.
                    if (_newPos.x < GameManager.instance.screenXLimit.x)
                    {
						_newPos.x = GameManager.instance.screenXLimit.x;
						_inputStartPos.x = _inputMovePos.x;
						_startPos.x = _newPos.x;
                    }
                    if (_newPos.x > GameManager.instance.screenXLimit.y)
                    {
						_newPos.x = GameManager.instance.screenXLimit.y;
						_inputStartPos.x = _inputMovePos.x;
						_startPos.x = _newPos.x;
                    }


                }
            }
            _newPos.y = _resetPos.y;
			// Assigning the Vector2 result sets z to 0.
			transform.position = Vector2.Lerp(transform.position, _newPos, _lerpDamp * Time.deltaTime);	
        }

    }

    public void GetRandomFaceIndex()
    {
        // The integer overload excludes 3, so the index is 0, 1 or 2.
        _animator.SetInteger("faceIndex", Random.Range(0, 3));
    }

    public void OnDotNear()
    {
        _animator.SetBool("near", true);
    }
    public void OnTouchVirus()
    {
        _animator.SetBool("tuto", GameManager.instance.inTuto);
        GameManager.instance.OnGameOver();
        // In the tutorial the player stays alive after touching a virus.
        if (!GameManager.instance.inTuto)
        {
            alive = false;
            scale = 0;
        }
        _animator.SetTrigger("Dead");
        _animator.SetTrigger("Explode");
        _deathParticleSystem.Play();
    }

    public void OnReviveFinished()
    {
        _animator.SetTrigger("Reset");
    }



    /// <summary>
    /// Additions and removals are queued in lists rather than editing the targets directly.
    /// </summary>
    public void SetNewAttractor(Transform t)
    {
        _particleAttractor.targetsToBeAdded.Add(t);
    }

    public void RemoveAttractor(Transform t)
    {
        _particleAttractor.targetsToBeRemoved.Add(t);
    }

    void ResetAllAttractor()
    {
        // Queues removals instead of removing, so targets is not changed while it is enumerated.
        foreach (Transform t in _particleAttractor.targets)
        {
            _particleAttractor.targetsToBeRemoved.Add(t);
        }
    }

    public void OnBombSpawned()
    {
        _animator.SetBool("follow", true);
    }

    public void OnBombTaken()
    {
        ResetAllAttractor();
        
        _animator.SetBool("follow", false);
        _animator.SetTrigger("Enjoy");
        

    }

}
