/*
 * Animates a short-lived notice that grows and fades, then destroys its own game object after
 * lifeSpan seconds. Start picks either the UI Image and RectTransform or the SpriteRenderer,
 * depending on isUI. FixedUpdate then scales and fades whichever one was chosen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClipboardNotify : MonoBehaviour
{
    private SpriteRenderer sprite;

    private RectTransform rectTransform;
    private Image image;
    [SerializeField] private Vector3 movement = new Vector3(0, 2, 0);
    [SerializeField] private float lifeSpan = 1.5f;
    [SerializeField] private bool isUI;
    private void Start()
    {
        if (isUI)
        {
            rectTransform = GetComponent<RectTransform>();
            image = GetComponent<Image>();
        }
        else
        {
            sprite = GetComponent<SpriteRenderer>();
        }
        StartCoroutine(selfDestroy());
    }
    private void FixedUpdate()
    {
        if (isUI)
        {
            // Each step scales by 1 + deltaTime*0.5 and lowers alpha by deltaTime/lifeSpan, so
            // alpha falls by about 1 over lifeSpan. With a lifeSpan of 1.5 and a step of 0.02,
            // alpha drops about 0.0133 per step.
            rectTransform.localScale *= 1 + (Time.deltaTime * 0.5f);
            image.color -= new Color(0, 0, 0, 1 / lifeSpan * Time.deltaTime);
        }
        else
        {
            transform.localScale *= 1 + (Time.deltaTime * 0.5f);
            sprite.color -= new Color(0, 0, 0, 1 / lifeSpan * Time.deltaTime);
        }


    }
    IEnumerator selfDestroy()
    {
        yield return new WaitForSeconds(lifeSpan);
        Destroy(gameObject);
    }

}
