/*
 * Shows and turns a loading indicator. Spin activates it and starts a coroutine that rotates it
 * one step every 0.05 s of real time. Stop clears the flag and hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spinner : MonoBehaviour
{
    private bool active;
    private RectTransform spinner;
    /// <summary>
    /// 360/15 gives 24 degrees per step, so one full turn takes 15 steps, about 0.75 s.
    /// </summary>
    private float stepAngle = 360f/15f;

    private void Awake() {
        spinner = GetComponent<RectTransform>();
        this.gameObject.SetActive(false);
    }

    public void Spin() {
        this.gameObject.SetActive(true);
        this.active = true;
        StartCoroutine("spinRoutine");
    }

    public void Stop() {
        this.active = false;
        this.gameObject.SetActive(false);
    }

    private IEnumerator spinRoutine() {
        while(active) {
            Vector3 angle = spinner.localEulerAngles;
            angle.z -= stepAngle;
            spinner.localEulerAngles = angle;
            yield return new WaitForSecondsRealtime(0.05f);
        }
        this.gameObject.SetActive(false);
    }
}
