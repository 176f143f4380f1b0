/*
 * Shows a looping fill on an image, with a message, while a long operation runs. StartProcess
 * resets the fill, sets the text and starts a per-frame coroutine. EndProcess clears the shared
 * active flag, and the loop ends when it next checks it. SetMessage changes the text while the
 * process runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BlockchainProcess : MonoBehaviour
{
    [SerializeField]
    private Image blocks;
    [SerializeField]
    private TextMeshProUGUI message;

    private Coroutine process;
    private bool active;

    public void StartProcess(string messageText) {
       
        active = true;
        blocks.fillAmount = 0;
        message.text = messageText;
        // A call stops the previous coroutine before it starts a new one.
        if (process != null)
            StopCoroutine(process);
        process = StartCoroutine(runProcess());
    }

    private IEnumerator runProcess() {
        
        float blockFill = 0;
        while(this.active) {
            blockFill += Time.deltaTime;
            blocks.fillAmount = blockFill;
            // The counter runs to 2 but the image fill only goes from 0 to 1, so the image stays
            // full for about a second before it restarts. For example, at 1.5 s the bar is full,
            // and after 2 s it starts again from 0.
            if(blockFill > 2) {
                blockFill = 0;
            }
            yield return null;
        }
    }

    public void EndProcess() {
        // This does not stop the coroutine directly, so the fill stays wherever it was on the last
        // frame.
        active = false;
    }

    internal void SetMessage(string messageText)
    {
        message.text = messageText;
    }
}
