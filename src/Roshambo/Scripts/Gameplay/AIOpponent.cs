using UnityEngine;

namespace Roshambo.Scripts.Gameplay
{
    public class AIOpponent : MonoBehaviour
    {
        [SerializeField]
        GameplayManager gm;
        GamePlayer self;

        int makeMoveTime;
        bool playersMovedFlag = false;

        int halfRound;
        int quarterRound;
        int eighthRound;

        bool activated = false;

        // Start is called before the first frame update
        void Start()
        {
            self = gm.opponent;

            // Integer division. For example, a round length of 30 gives 15, 7 and 3, and a move
            // time in 8 to 21 (Random.Range on ints excludes the upper bound).
            halfRound = gm.match.roundLength / 2;
            quarterRound    = halfRound / 2;
            eighthRound     = quarterRound / 2;
            makeMoveTime = halfRound + Random.Range(-quarterRound, quarterRound);
            Debug.Log(string.Format("Make move time {0}", makeMoveTime));
        }

        // Update is called once per frame
        void Update()
        {
            if (activated && !self.hasPlaced)
            {
                // Once the human player has placed, the move is pulled to between an eighth and a
                // quarter of a round from now, but never later than the planned time. The flag makes
                // this roll once.
                if (!playersMovedFlag && gm.player.hasPlaced)
                {
                    playersMovedFlag = true;
                    int moveTime = ((int)gm.remainingTime) - Random.Range(eighthRound, quarterRound);
                    makeMoveTime = Mathf.Max(moveTime, makeMoveTime);
                }

                // remainingTime counts down, so the move fires once the time left falls below the
                // target.
                if (gm.remainingTime < makeMoveTime)
                {
                    makeMove();
                }
            }
        }

        public void Activate(bool active)
        {
            activated = active;
        }

        void makeMove()
        {
            self = gm.opponent;
            
            CardData card = null;
            // Picks random grid slots until a non-null card is found; the all-null check prevents
            // an endless loop when no cards remain.
            while (!UTools.IsAllNull(self.data.nextCardSelection.cards) && card == null)
            {
                card = self.data.nextCardSelection.cards[Random.Range(0, RSBE.cardGridSize)];
            }
            if (card == null)
            {
                Debug.Log("No More Cards");
                return;
            }
            self.place(card);
        }
    }
}
