using System.Collections.Generic;
using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    /// <summary>
    /// The face of a card: a blank placeholder sprite per type, named after the type.
    /// </summary>
    public class CardFace : MonoBehaviour
    {
        private static readonly Dictionary<RSBE.TYPE, Sprite> faces = new Dictionary<RSBE.TYPE, Sprite>();

        public void setFace(RSBE.TYPE type)
        {
            Sprite face;
            if (!faces.TryGetValue(type, out face))
            {
                face = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                face.name = RSBE.TypeToName(type);
                faces[type] = face;
            }
            GetComponent<SpriteRenderer>().sprite = face;
        }
    }
}
