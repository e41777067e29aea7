/*
 * Counts down one of two timers each frame, either the round timer or the auction bid timer, and
 * sends the remaining and full time to the game manager. StartRound must run first, because only
 * it sets the running flag. StartAuctionRound only switches which timer counts down.
 */
using UnityEngine;
using GARTAREN.Eleven.Monopoly;

public class TimeController : MonoBehaviour
{
    public GameManager mGame;
    public float mTimeEachRound;
    public float mTimeEachBidSession;

    private bool mIsTimerRunning = false;
    public bool mIsAuctionMode = false;

    public float mTimeCurrentRound;
    public float mTimeCurrentBidSession;


    public void StartRound()
    {
        mIsTimerRunning = true;
        mTimeCurrentRound = mTimeEachRound;
    }

    public void StartAuctionRound()
    {
        mIsAuctionMode = true;
        mTimeCurrentBidSession = mTimeEachBidSession;
    }

    public void StopTimer()
    {
        mIsTimerRunning = false;
    }

    public void OnAuctionComplete()
    {
        mIsAuctionMode = false;
    }

    void Update()
    {
        if (mIsTimerRunning)
        {
            HandleTimer();
        }
    }

    private void HandleTimer()
    {
        // While the auction flag is set, the round timer is frozen. It carries on from its old
        // value after OnAuctionComplete.
        if(mIsAuctionMode)
        {
            // Nothing here stops the count at zero, so the value keeps falling below zero until
            // StopTimer or a new start.
            mTimeCurrentBidSession -= (1*Time.deltaTime);
            mGame.ReflectAuctionTimeChanges(mTimeCurrentBidSession, mTimeEachBidSession);
        }
        else
        {
            mTimeCurrentRound -= (1 * Time.deltaTime);
            mGame.ReflectRoundTimeChanges(mTimeCurrentRound, mTimeEachRound);
        }
    }
}
