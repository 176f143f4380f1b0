using UnityEngine;
using TMPro;

namespace Roshambo.Scripts.Gameplay
{
    /// <summary>
    /// Shows a player's star count in a match.
    /// </summary>
    public class StarArc : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI count;

        public void SetStarCount(int stars)
        {
            count.text = stars.ToString();
        }
    }
}
