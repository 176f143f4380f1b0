/*
 * Controls one card sprite: its data and face, whether the face or the back shows, which sorting
 * layer all three sprites use, and its held or placed state, shown by scale. AnimatedFlip squeezes
 * the card's width, swaps sides at the narrowest point and widens it again, one flip at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Assertions;

namespace Roshambo.Scripts.Gameplay
{
    public class Card : MonoBehaviour
    {

        [SerializeField]
        GameObject cardBack;

        [SerializeField]
        CardFace cardFace;

        public CardData data {get; private set;}

        Coroutine flipping = null;

        [SerializeField]
        private RSBE.SIDE side;

        public bool held { get; private set; }
        public bool placed { get; set; }


        SpriteRenderer background;
        bool showing;

        void Start()
        {
            background = this.gameObject.GetComponent<SpriteRenderer>();

            // Cards on the player's side start face up, all others face down.
            showFace(side == RSBE.SIDE.PLAYER);

            held = false;
            SetSortingLayer("Card Grid");
        }

        public void setCardData(CardData data)
        {
            this.data = data;
            cardFace.setFace(data.type);
        }

        public void showFace(bool show)
        {
            showing = show;
            cardBack.SetActive(!show);
        }

        public void flip()
        {
            showFace(!showing);
        }

        public void AnimatedFlip()
        {
            if(flipping == null)
                flipping = StartCoroutine(AnimatedFlipRoutine());
        }

        /// <summary>
        /// Width is lerped toward 0.1 of its size until under 0.101, the side is swapped, then
        /// width is lerped back until within 99% of the saved scale and snapped to it. Clearing
        /// flipping at the end lets the next AnimatedFlip start.
        /// </summary>
        IEnumerator AnimatedFlipRoutine()
        {
            Vector3 scale = this.transform.localScale;
            float perspectiveFactor = 0.10f;

            while (transform.localScale.x > 1.01f * perspectiveFactor )
            {
                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3( perspectiveFactor, scale.y, scale.z), Time.deltaTime / 0.1f);
                yield return null; // stops normal behaviors on the button for 0.1 seconds
            }          
            this.flip();
            while (transform.localScale.x < 0.99 * scale.x )
            {
                transform.localScale = Vector3.Lerp(transform.localScale, scale, Time.deltaTime / 0.1f);
                yield return null; // stops normal behaviors on the button for 0.1 seconds
            }
            transform.localScale = scale;
            flipping = null;
        }

        /// <summary>
        /// The base, back and face renderers get the same layer so the card draws as one unit.
        /// </summary>
        public void SetSortingLayer(string slName)
        {
            GetComponent<SpriteRenderer>().sortingLayerName = slName;
            cardBack.GetComponent<SpriteRenderer>().sortingLayerName = slName;
            cardFace.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = slName;
        }

        /// <summary>
        /// Held cards are drawn at 1.3 scale; putDown returns them to 1.
        /// </summary>
        public void pickUp()
        {
            transform.localScale = new Vector3(1.3f, 1.3f, 1);
            held = true;
        }

        public void putDown()
        {
            transform.localScale = new Vector3(1, 1, 1);
            held = false;
        }

        /// <summary>
        /// Placing also uses 1.3 scale and leaves held unchanged.
        /// </summary>
        public void Place()
        {
            placed = true;
            transform.localScale = new Vector3(1.3f, 1.3f, 1);
        }

        public void Burn()
        {
            Destroy(this.gameObject);
        }

        public void SetRemoveable()
        {
            // Cards without a DragAndDrop component are left as they are.
            var dad = this.GetComponent<DragAndDrop>();
            if (dad == null)
                return;
            dad.longPressRemovable = true;
        }

        private IEnumerator DownloadImage(string MediaUrl)
        {
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(MediaUrl);
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
                Debug.LogError(request.error);
            else
            {
                Texture2D myTexture = ((DownloadHandlerTexture)request.downloadHandler).texture;
                Debug.LogWarning(string.Format(" texture downloaded on card {0} ", data.id) + string.Format("r: {0} p: {1}", background.sprite.rect, background.sprite.pivot));
                  
                Rect rec = new Rect(0, 0, 155, 214);
                Vector2 pivot = new Vector2(0.5f, 0.5f);
                background.sprite = Sprite.Create(myTexture, rec, pivot);
            }

        }

        IEnumerator GetTexture()
        {
            UnityWebRequest www = UnityWebRequestTexture.GetTexture("http://www.my-server.com/image.png");
            yield return www.SendWebRequest();
            Texture2D myTexture = DownloadHandlerTexture.GetContent(www);
        }
    }
}
