using UnityEngine;
using BestHTTP.PlatformSupport.Threading;


//Represents the ball that fills up to allow the player to quit a match.
public class ReturnIcon : MonoBehaviour
{
    /// <summary>
    /// percent is expected in 0..1; at 1 the icon has turned 780 degrees and is scaled 3 times.
    /// </summary>
    public void SetCompletionPercent(float percent) {
        transform.eulerAngles = new Vector3(0,0,percent*780);
        transform.localScale = new Vector3(percent*3,percent*3,1);
    }
}
