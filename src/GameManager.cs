/*
 * Runs the game loop as a scene singleton. A tap on the menu starts the tutorial coroutine or
 * StartGame directly. StartGame then starts two coroutines that restart themselves: one spawns
 * dots, viruses and bombs each tick and advances the difficulty clock, the other adds score.
 * Scroll speed, spawn counts, scale speed and decrease speed are all lerped by _chrono /
 * _timeToDifficultyMax. Picking up a bomb kills nearby non-virus dots, pushes nearby viruses away
 * and blocks player scaling for one second before resetting the player's scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so other scripts can read it from Start and Update onward.
    /// </summary>
    public static GameManager instance;
    [SerializeField] private bool resetPlayerPref;

    [SerializeField] private Camera _cam;
    public Player player;
    [HideInInspector]
    public float currentPlayerDecSpeed;

    public bool inGame; // if in game
    public bool inTuto;
    private bool _inPause;
    private bool _tutorialActive;

    [SerializeField] private Vector2 _scrollSpeed; // scroll speed min/max
    private float _chrono;
    public float _score;
    public int bestScore;

    /// <summary>
    /// When set, every spawned dot is a giver.
    /// </summary>
    [SerializeField] private bool _dotGiverOnly;
    public bool playerTooBigDies;
    public bool playerTooSmallDies;
    public bool TimeIsScore;


    [Header("Scale")]
    [SerializeField] private Vector2 _playerScaleDecreaseSpeedCurve; // player scale decrease speed
    private float _scaleSpeed = 1f; // speed of scaling of the player (the attraction)
    [SerializeField] private Vector2 _scaleSpeedCurve;

    [Header("Spawn")]
    [SerializeField] private SpawerPosition _spawner;
    [SerializeField] private SpawerPosition _virusSpawner;
    [SerializeField] private Vector2 _dotMinApperanceCurve;
    public float dotMoveMaxSpeed = 1;
    [SerializeField] private Vector2 _dotMaxApperanceCurve;
    [SerializeField] private Vector2 _virusMinApperanceCurve;
    [SerializeField] private Vector2 _virusMaxApperanceCurve;
    public float virusMoveMaxSpeed = 1;

    [Header("Bomb")]
    [SerializeField] private Vector2 _bombSpawnInterval;
    [HideInInspector]
    public Vector3 _bombLastPos;
    [HideInInspector]
    public Transform lastBombSpawned;
    [SerializeField] private AnimationCurve _bombPowerCurve; // graph of the power of the bomb start -> end
    [HideInInspector]
    public float bombAttractionSpeed;
    public float attractionSpeed = 5;
    [SerializeField] private AnimationCurve _bombSpeedCurve;
    private float _bombScorePower;
    [SerializeField] private Transform _bombContainer;
    

    [HideInInspector]
    public float offScreenYLimit;
    [HideInInspector]
    public Vector2 screenXLimit;

    [Header("UI")]
    [SerializeField] private Animator _canvasAnimator;
    [SerializeField] private Animator _moveTutoAnimator;
    [SerializeField] private GameObject _pauseContainer;
    [SerializeField] private Button _pauseButton;
    [SerializeField] private GameObject _tutoToggle;

    private bool _deadOnTuto;
    private WaitForSeconds _spawnTickDelay;
    [SerializeField] [Space (20)] private GameObject _dotPrefab;
    [SerializeField] private GameObject _bombPrefab;
    [SerializeField] private GameObject _dotTuto;
    [SerializeField] private Transform _dotContainer;

    [HideInInspector]
    public bool blocPlayerScale;
    private WaitForSeconds _bombBlocScaleDelay;

    [Header("GameConfig")]
    [SerializeField] private float _tickDelay = 2;
    [SerializeField] private float _timeToDifficultyMax = 60;
    [SerializeField] private bool _virusEnable = true;
    public bool dotChangeSize = true;
    public bool capPlayerChangeSize = true;
    public bool capPlayerMaxScale = true;
    public float playerMaxScale = 6;
    public bool playerGetSmallerOverTime = true;
    public bool capTakerSize = true;
    public bool usePlayerDecreaseCurve = true;
    [SerializeField] private float minDotScale = 1;
    [SerializeField] private float maxDotScale = 3;
    [SerializeField] private float _virusMinScale = 1;
    [SerializeField] private float _virusMaxScale = 3;
    [SerializeField] private float _scaleAfterBomb = 3;
    [SerializeField] private float _bombRadius = 10;
    private float _nextBombTimer = 10;

    public float ScaleSpeed
    {
        get { return _scaleSpeed; }
    }

    public float ScrollSpeed
    {
        // Mathf.Lerp clamps its factor, so speed reaches its maximum at _timeToDifficultyMax
        // seconds and stays there; at 30 of 60 seconds it is halfway between x and y.
        get { return Mathf.Lerp(_scrollSpeed.x, _scrollSpeed.y, _chrono / _timeToDifficultyMax); }
    }

    private WaitForSeconds _scoreTickDelay;

    /// <summary>
    /// Each bound is rounded to the nearest integer after lerping.
    /// </summary>
    int MinDotSpawn { get { return Mathf.RoundToInt(Mathf.Lerp(_dotMinApperanceCurve.x, _dotMinApperanceCurve.y,
        _chrono / _timeToDifficultyMax)); } }
    int MaxDotSpawn
    {
        get
        {
            return Mathf.RoundToInt(Mathf.Lerp(_dotMaxApperanceCurve.x, _dotMaxApperanceCurve.y,
                _chrono / _timeToDifficultyMax));
        }
    }

    int MinVirusSpawn
    {
        get
        {
            return Mathf.RoundToInt(Mathf.Lerp(_virusMinApperanceCurve.x, _virusMinApperanceCurve.y,
                _chrono / _timeToDifficultyMax));
        }
    }

    int MaxVirusSpawn
    {
        get
        {
            return Mathf.RoundToInt(Mathf.Lerp(_virusMaxApperanceCurve.x, _virusMaxApperanceCurve.y,
                _chrono / _timeToDifficultyMax));
        }
    }

    bool DotIsTaker
    {
        get
        {
            int takerRange = 5;
            // Random.Range(int, int) excludes its upper bound, so this draws 1 to 9 and returns
            // true for 5 of the 9 values.
            return Random.Range(1, 10) <= takerRange;
        }
    }

    private bool PlayerHasSeenTutorial
    {
        get
        {
            // GetInt returns 0 for a missing key, so a first launch counts as not having seen the
            // tutorial.
            return PlayerPrefs.GetInt("PLAYERSEENTUTO") == 1;
        }

        set
        {
            if (value == true)
                PlayerPrefs.SetInt("PLAYERSEENTUTO", 1);
            else
                PlayerPrefs.SetInt("PLAYERSEENTUTO", 0);
        }
    }


    #region BaseMonobehaviourFunctions
    void Awake()
    {
        instance = this;

        Application.targetFrameRate = 60;

        if (resetPlayerPref)
        {
            PlayerPrefs.SetInt("BESTSCORE", 0);
            PlayerPrefs.SetInt("PLAYERSEENTUTO", 0);
            bestScore = 0;
        }
        else
            bestScore = PlayerPrefs.GetInt("BESTSCORE");

        _spawnTickDelay = new WaitForSeconds(_tickDelay);
        _scoreTickDelay = new WaitForSeconds(0.3f);

        // This is the world y of a point 0.7 screen heights below the bottom edge.
        offScreenYLimit = _cam.ScreenToWorldPoint(new Vector3(0, -Screen.height * .7f, 0)).y;
        // These are the world x values of the left and right screen edges.
        screenXLimit.x = _cam.ScreenToWorldPoint(Vector3.zero).x;
        screenXLimit.y = _cam.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;

        _bombBlocScaleDelay = new WaitForSeconds(1);
    }
    void Start() {
        HudManager.instance.UpdateMenuBestScore();
        _canvasAnimator.SetBool("menu", true);
        // The tutorial toggle starts on only for players who have not finished it; OnClickTutorial
        // lets them switch it.
        _tutorialActive = !PlayerHasSeenTutorial;
        _tutoToggle.SetActive(_tutorialActive);
    }
    #endregion
    #region Buttons
    public void OnClickTutorial()
    {
        _tutorialActive = !_tutorialActive;
        _tutoToggle.SetActive(_tutorialActive);
    }
    /// <summary>
    /// The chrono and score are reset here, before the HUD is initialised and the first score is
    /// shown.
    /// </summary>
    public void OnFirstTap()
    {
        HudManager.instance.SetTapButtonInteractable(false);
        inGame = true;
        _chrono = 0;
        _score = 0;
        HudManager.instance.Init();
        HudManager.instance.UpdateHudScore(TimeIsScore == true ? _chrono : _score);
        _canvasAnimator.SetBool("menu", false);
        if (_tutorialActive)
            StartCoroutine(TutoCoroutine());
        else
            StartGame();
    }

    void StartGame()
    {
        _canvasAnimator.SetBool("hud", true);
        _pauseButton.interactable = true;
        // The decrease speed is set here only when the curve is not used.
        if (usePlayerDecreaseCurve == false)
            currentPlayerDecSpeed = Mathf.Lerp(_playerScaleDecreaseSpeedCurve.x, _playerScaleDecreaseSpeedCurve.y, _chrono / _timeToDifficultyMax);
        _scaleSpeed = Mathf.Lerp(_scaleSpeedCurve.x, _scaleSpeedCurve.y, _chrono / _timeToDifficultyMax);
        blocPlayerScale = false;
        // After a tutorial its dots are already on screen, so the three opening waves are skipped
        // and the flag is cleared.
        if (inTuto == false)
        {
            // Opening waves are passed first = true, so they spawn a little lower than later
            // waves.
            SpawnDots(true);
            SpawnDots(true);
            SpawnDots(true);
        }
        else
        {
            inTuto = false;
        }
        // The first bomb comes after a random delay in the interval, counted down by spawn ticks.
        _nextBombTimer = (Random.Range(_bombSpawnInterval.x, _bombSpawnInterval.y)); // Bomb Spawn

        StartCoroutine(SpawnTickCoroutine());
        StartCoroutine(ScoreCoroutine());
    }

    #endregion
    #region Coroutines
    /// <summary>
    /// Waits for a first touch, then spawns a giver tutorial dot every six seconds until the player
    /// has absorbed one. It then spawns virus tutorial dots until one wave passes without
    /// OnGameOver, and finally starts the real game.
    /// </summary>
    IEnumerator TutoCoroutine()
    {
        _pauseButton.interactable = false;
        inTuto = true;
        _tutorialActive = false;
        _tutoToggle.SetActive(_tutorialActive);
        // wait
        yield return new WaitForSeconds(0.2f);

        bool playerHasMoved = false;
        _moveTutoAnimator.SetBool("visible", true);
        while (playerHasMoved == false)
        {
            if (Input.touchCount > 0)
            {
                playerHasMoved = true;
            }
            yield return null;
        }

        yield return new WaitForSeconds(1);

        _moveTutoAnimator.SetBool("visible", false);
        _canvasAnimator.SetBool("hud", true);
        player.hasAbsorb = false;

        // upVector keeps only the world y of a point 1.2 screen heights up, so tutorial dots
        // appear above the view and scroll in.
        Vector3 upToOffScreen = Vector3.up * Screen.height * 1.2f;
        Vector3 upVector = Camera.main.ScreenToWorldPoint(upToOffScreen);
        upVector.x = upVector.z = 0;
        while (player.hasAbsorb == false)
        {
            var go = Instantiate(_dotTuto);
            go.transform.position += upVector;
            var dot = go.GetComponent<Dot>();
            dot.IsGiver = true;
            dot.IsVirus = false;
            dot.scale = 2;
            dot.SetScale();
            dot.transform.SetParent(_dotContainer);

            yield return new WaitForSeconds(6);
        }

        // The flag starts true so the loop runs once; OnGameOver sets it again during the
        // six-second wait, which repeats the virus wave.
        _deadOnTuto = true;
        while (_deadOnTuto)
        {
            _deadOnTuto = false;

            var go = Instantiate(_dotTuto);
            go.transform.position += upVector;
            go.transform.position += Vector3.right * 3;
            var dot = go.GetComponent<Dot>();
            dot.scale = 2;
            dot.SetScale();
            dot.IsVirus = true;
            dot.transform.SetParent(_dotContainer);

            yield return new WaitForSeconds(6);
        }

        _moveTutoAnimator.SetTrigger("GoodLuck");
        PlayerHasSeenTutorial = true;
        StartGame();
    }
    public void Pause()
    {
        // A time scale of 0 freezes deltaTime movement and the scaled WaitForSeconds delays of the
        // coroutines.
        _inPause = !_inPause;
        _pauseContainer.SetActive(_inPause);
        Time.timeScale = _inPause ? 0 : 1;
    }

    public void Quit()
    {
        // Unpausing first brings the time scale back to 1 before the menu is shown.
        if (_inPause)
            Pause();
        player.Init();
        // This stops the self-restarting spawn and score loops and any running tutorial or bomb
        // coroutines.
        StopAllCoroutines();
        // Ends a tutorial cut short, so the next round spawns its opening waves.
        inTuto = false;
        CleanAllObjects();
        _canvasAnimator.SetBool("hud", false);
        _canvasAnimator.SetBool("end", false);
        _canvasAnimator.SetBool("menu", true);
    }

    public void OnGameOver() {
        // A death in the tutorial only asks TutoCoroutine to repeat the virus wave; the round does
        // not end.
        if (inTuto == true)
            _deadOnTuto = true;
        else
        {
            inGame = false;
            _canvasAnimator.SetBool("hud", false);
            _canvasAnimator.SetBool("end", true);
            // bestScore has already been raised by HudManager.UpdateHudScore whenever the shown
            // score reached it, so this saves the new record.
            PlayerPrefs.SetInt("BESTSCORE", bestScore);
            HudManager.instance.UpdateEnd(TimeIsScore == true ? _chrono : _score);
        }
    }

    public void AddScore(float scoreAdded) {
        _score += scoreAdded;
        HudManager.instance.UpdateHudScore(TimeIsScore == true ? _chrono : _score);
    }

    /// <summary>
    /// Each tick spawns a wave and then starts a new copy of itself. Waves keep spawning after the
    /// player dies, but the chrono, bomb timer, face and speeds only change while the player is
    /// alive. With a tick of 2 and a max time of 60, difficulty peaks after 30 live ticks.
    /// </summary>
    IEnumerator SpawnTickCoroutine() {
        yield return _spawnTickDelay;
        SpawnDots();
        if (_virusEnable == true)
        {
            SpawnViruses();
        }
        if (player.alive == true)
        {
            player.GetRandomFaceIndex();
            _chrono += _tickDelay;
            _nextBombTimer -= _tickDelay;
            if (_nextBombTimer <= 0)
            {
                SpawnBomb();
            }
            if (TimeIsScore == true)
                HudManager.instance.UpdateHudScore(_chrono);
            if (usePlayerDecreaseCurve == false)
                currentPlayerDecSpeed = Mathf.Lerp(_playerScaleDecreaseSpeedCurve.x, _playerScaleDecreaseSpeedCurve.y, _chrono / _timeToDifficultyMax);
            _scaleSpeed = Mathf.Lerp(_scaleSpeedCurve.x, _scaleSpeedCurve.y, _chrono / _timeToDifficultyMax);


        }
        StartCoroutine(SpawnTickCoroutine());
    }

    /// <summary>
    /// Adds 0.1 every 0.3 seconds, which the HUD shows as one point, and stops restarting once the
    /// player is dead.
    /// </summary>
    IEnumerator ScoreCoroutine()
    {
        yield return _scoreTickDelay;
        if (player.alive == true)
        {
            AddScore(0.1f);
            StartCoroutine(ScoreCoroutine());
        }
    }
    #endregion

    #region DotSpawn
    /// <summary>
    /// Destroy runs at the end of the frame, so removing children while looping over them does not
    /// disturb the loop.
    /// </summary>
    private void CleanAllObjects()
    {
        foreach (Transform child in _dotContainer)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in _bombContainer)
        {
            Destroy(child.gameObject);
        }
    }
    void SpawnDots(bool first = false) {
        // The upper bound is excluded, so a range of 2 to 4 spawns 2 or 3 dots and equal bounds
        // spawn exactly that count.
        int r = Random.Range(MinDotSpawn, MaxDotSpawn);
        for (int i = 0; i < r; i++) {
            InstantiateDot(i, first);
        }
    }

    void SpawnViruses()
    {
        int r = Random.Range(MinVirusSpawn, MaxVirusSpawn);
        for (int i = 0; i < r; i++)
        {
            InstantiateVirus();
        }
    }

    void InstantiateDot(int index, bool first) {
        var go = Instantiate(_dotPrefab);
        go.transform.position = _spawner.GivePos();
        if (first)
        {
            // Only the world y of a point one tenth of a screen height below the bottom edge is
            // added.
            Vector3 downToOffScreen = Vector3.down * Screen.height * 0.1f;
            Vector3 downVector = _cam.ScreenToWorldPoint(downToOffScreen);
            downVector.x = downVector.z = 0;
            go.transform.position += downVector;
        }
        var dot = go.GetComponent<Dot>();
        // A virus scale of 0 makes the dot a normal one and draws its speed from the dot maximum.
        dot.SetVirusScale(0);
        if (_dotGiverOnly == false)
        {
            // Every wave of two or more has at least one giver at index 0 and one taker at index
            // 1; the rest are givers 4 times in 9.
            if (index == 0 || index == 1)
                dot.IsGiver = index == 0;
            else
                dot.IsGiver = !DotIsTaker;
        }
        else
        {
            dot.IsGiver = true;
        }
        dot.scale = Random.Range(minDotScale, maxDotScale);
        dot.SetScale();

        dot.transform.SetParent(_dotContainer);
    }

    void InstantiateVirus()
    {
        var go = Instantiate(_dotPrefab);
        go.transform.position = _virusSpawner.GivePos();
        var virus = go.GetComponent<Dot>();
        // A non-zero scale from SetVirusScale is what makes the prefab act as a virus.
        float virusScale = Random.Range(_virusMinScale, _virusMaxScale);
        virus.SetVirusScale(virusScale);
        virus.transform.SetParent(_dotContainer);
    }
    #endregion
    #region BombMethods
    private void SpawnBomb()
    {
        var go = Instantiate(_bombPrefab);
        go.transform.position = _spawner.GivePos();
        // Eye objects that do not follow the player turn toward this bomb.
        lastBombSpawned = go.transform;
        player.OnBombSpawned();
        _nextBombTimer = (Random.Range(_bombSpawnInterval.x, _bombSpawnInterval.y));
        go.transform.SetParent(_bombContainer);
    }

    /// <summary>
    /// Scans every dot within _bombRadius of the bomb. Viruses are collected with a vector pointing
    /// away from the bomb, and other dots are killed for 5 power each. The power is paid out as
    /// score by playerScaleOnBombCoroutine.
    /// </summary>
    public void OnBombTaken(Vector3 pos)
    {
        _bombScorePower = 0;
        _bombLastPos = pos;
        player.OnBombTaken();
        StartCoroutine(playerScaleOnBombCoroutine());
        var listVirus = new List<Dot>();
        foreach (Transform child in _dotContainer)
        {
            float distance = Vector3.Distance(_bombLastPos, child.position);
            if (distance <= _bombRadius)
            {
                var dot = child.GetComponent<Dot>();
                if (dot.IsVirus)
                {
                    listVirus.Add(dot);
                    dot._bombVector = (child.position - _bombLastPos);
                }
                else
                {
                    _bombScorePower += 5;
                    dot.Alive = false;
                }
            }
        }

        StartCoroutine(bombAttractionSpeedCoroutine());
        StartCoroutine(pushVirusesCoroutine(listVirus));
    }

    /// <summary>
    /// Raises bombAttractionSpeed along the speed curve scaled by attractionSpeed, and ends only on
    /// a frame where the curve evaluates to exactly 1.
    /// </summary>
    IEnumerator bombAttractionSpeedCoroutine()
    {
        float time = 0;
        bombAttractionSpeed = 0;
        while(bombAttractionSpeed != attractionSpeed)
        {
            time += Time.deltaTime;

            bombAttractionSpeed = _bombSpeedCurve.Evaluate(time) * attractionSpeed;

            yield return null;
        }
    }

    /// <summary>
    /// Example: three dots killed give power 15, which after the one-second block adds 0.1 score
    /// over 15 frames, 15 HUD points in total.
    /// </summary>
    IEnumerator playerScaleOnBombCoroutine()
    {
        blocPlayerScale = true;
        yield return _bombBlocScaleDelay;
        blocPlayerScale = false;

        player.scale = _scaleAfterBomb;

        while (_bombScorePower > 0)
        {
            _bombScorePower--;
            AddScore(0.1f);
            yield return null;
        }
    }

    /// <summary>
    /// Moves each collected virus along its away-from-bomb direction at the curve's current
    /// strength, until the curve evaluates to exactly 0.
    /// </summary>
    IEnumerator pushVirusesCoroutine(List<Dot> list)
    {
        float time = 0;
        float bombPower = 1;

        while (bombPower != 0)
        {
            time += Time.deltaTime;

            bombPower = _bombPowerCurve.Evaluate(time);

            foreach (Dot dot in list)
            {
                // A virus can be destroyed while the push is running, so destroyed entries are
                // skipped.
                if (dot!=null)
                dot.transform.position += dot._bombVector.normalized * bombPower * Time.deltaTime;
            }

            yield return null;
        }
    }
    #endregion
}
