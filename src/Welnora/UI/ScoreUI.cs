/*
 * Shows the running score as plain text and marks a new best by showing the Highscore child and
 * tinting the number with HighscoreColor. Init must run first, because every other method uses the
 * two children it finds by name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// The score counter shown during a run, with a "new best" mark.
    /// </summary>
    public class ScoreUI : MonoBehaviour
    {
        private static readonly Color HighscoreColor = new Color(1f, 214f / 255f, 0f, 1f);

        private Text _txtScore;
        private GameObject _highscore;

        public void Init()
        {
            _txtScore = transform.FindChild("TxtScore").GetComponent<Text>();
            _highscore = transform.FindChild("Highscore").gameObject;
        }

        public void UpdateScoreText(int score)
        {
            _txtScore.text = score.ToString();
        }

        public void MakeColorWhite()
        {
            _txtScore.color = Color.white;
        }

        public void ShowHighscore()
        {
            _highscore.SetActive(true);
            _txtScore.color = HighscoreColor;
        }

        /// <summary>
        /// Only hides the mark. The text keeps the highscore colour until MakeColorWhite is called.
        /// </summary>
        public void ResetAchievement()
        {
            _highscore.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
