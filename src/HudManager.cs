/*
 * Shows the HUD score, the end-of-round result and the menu best score as a scene singleton.
 * UpdateHudScore also raises GameManager.bestScore as soon as the running score reaches the best
 * recorded at Init. Non-time scores are shown multiplied by 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudManager : MonoBehaviour {
    public static HudManager instance;

    [SerializeField] private Button _tapButton;
    [SerializeField] private Text _scoreText, _bestScoreText, _bestText;
    [Header("End")]
    [SerializeField] private Text _scoreEndTitle;
    [SerializeField] private Text _scoreEndText, _bestScoreEndText;
    [SerializeField] private GameObject _bestScoreContainer;
    [SerializeField] private Text _menuBestScore;
    [SerializeField] private GameObject _menuBestContainer;

    private int _lastBest;

    private void Awake()
    {
        instance = this;
    }

    public void Init() {
        _scoreText.color = Color.white;
        _bestScoreText.color = Color.white;
        _bestText.color = Color.white;
        // The best at round start is kept here, so comparisons do not move while bestScore rises
        // during the round.
        _lastBest = GameManager.instance.bestScore;
        _bestScoreText.text = _lastBest.ToString();
    }

    public void UpdateHudScore(float score)
    {
        // Example: _score 1.25 gives 12.5, which Mathf.RoundToInt rounds to the even 12.
        int newScore = Mathf.RoundToInt(GameManager.instance.TimeIsScore == true ? score : score *10);
        // Best labels stay hidden until a previous best above zero exists.
        _bestText.gameObject.SetActive(_lastBest > 0);
        _bestScoreText.gameObject.SetActive(_lastBest > 0);
        if (newScore >= _lastBest)
        {
            // The score turns yellow only when it beats an existing best, not on the first run.
            if (_lastBest != 0)
                _scoreText.color = Color.yellow;
            GameManager.instance.bestScore = newScore;
        }
        _scoreText.text = newScore.ToString();
    }
    public void UpdateEnd(float score)
    {
        int newScore = Mathf.RoundToInt(GameManager.instance.TimeIsScore == true ? score : score * 10);
        _scoreEndText.text = newScore.ToString();
        // A score equal to the old best does not count as a new record and shows the old best.
        if (newScore > _lastBest)
        {
            _scoreEndTitle.text = "New Record";
            _bestScoreContainer.SetActive(false);
            UpdateMenuBestScore();
        }
        else
        {
            _scoreEndTitle.text = "Score";
            _bestScoreContainer.SetActive(true);
            _bestScoreEndText.text = _lastBest.ToString();
        }
    }

    public void UpdateMenuBestScore()
    {
        // The menu best is hidden while no best above zero is stored.
        _menuBestContainer.SetActive(GameManager.instance.bestScore > 0);
        _menuBestScore.text = GameManager.instance.bestScore.ToString();
    }

    public void EnableTapButton()
    {
        SetTapButtonInteractable(true);
    }

    public void SetTapButtonInteractable(bool active)
    {
        _tapButton.interactable = active;
    }
}
