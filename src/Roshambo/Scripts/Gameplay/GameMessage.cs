using UnityEngine;
using TMPro;

namespace Roshambo.Scripts.Gameplay
{
    /// <summary>
    /// The message over the table ("Times Up", "YOU WIN"...); it stays until the next one.
    /// </summary>
    public class GameMessage : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI message;

        public void ShowMessage(string text)
        {
            message.text = text;
            gameObject.SetActive(true);
        }
    }
}
