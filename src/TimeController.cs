using UnityEngine;
using GARTAREN.Eleven.Monopoly;

public class TimeController : MonoBehaviour
{
    public GameManager mGame;
    public float mTimeEachRound;
    public float mTimeEachBidSession;

    private bool mStartTime = false;
    public bool mIsAuctionMode = false;

    public float mTimeCurrentRound;
    public float mTimeCurrentBidSession;


    public void StartRound()
    {
        mStartTime = true;
        mTimeCurrentRound = mTimeEachRound;
    }

    public void StartAuctionRound()
    {
        mIsAuctionMode = true;
        mTimeCurrentBidSession = mTimeEachBidSession;
    }

    public void StopTimer()
    {
        mStartTime = false;
    }

    public void OnAuctionComplete()
    {
        mIsAuctionMode = false;
    }

    void Update()
    {
        if (mStartTime)
        {
            HandleTimer();
        }
    }

    private void HandleTimer()
    {
        if(mIsAuctionMode)
        {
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
