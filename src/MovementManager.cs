/*
 * Moves a board piece one tile at a time, forwards or backwards, around a board whose tile indices
 * loop, then hands control back to the game. Move hides the local player's option buttons and
 * picks a direction. Each direction runs a coroutine that puts the piece under mFreeRoam, wraps
 * the destination into range, and jumps the piece onto each tile with a delay between jumps. It
 * then calls OnMovementComplete. Going forward past the last tile credits and logs a salary of
 * 200. Fast-forward mode shortens the delays, flattens the jump, drops the scale change and skips
 * the step sound.
 */
using UnityEngine;
using System.Collections;

namespace GARTAREN.Eleven.Monopoly
{
    public class MovementManager : MonoBehaviour
    {

		public Board mBoard;
		public GameManager mGame;
		public Transform mFreeRoam;
		/// <summary>
		/// Each jump uses two tweens of the half timer, so a whole jump fits inside one step delay.
		/// </summary>
		float mAnimationTimer = 0.3f;
		float mAnimationTimerHalf = 0.15f;

		float mGoToJailTimer = 0.1f;
		float mGoToJailTimerHalf = 0.05f;

		Vector3 mJumpScaleTarget = new Vector3 (1.5f,1.5f,1.5f);
		Vector3 mRestScaleTarget = new Vector3(1f,1f,1f);

        Vector3 mNormalJumpPoint = new Vector3 (0f, 0.2f, 0f);
        Vector3 mGoToJailJumpPoint = new Vector3(0f, 0f, 0f);

        public void Move(Piece piece,int destinationID,bool isForward,JobQueueComplete OnJobComplete){

			if (mGame.IsLocalPlayerTurn ()) {
				mBoard.TogglePlayerOptionButtons (false);
			}

			int currentID = piece.GetTileID ();

			if (isForward) {

				MoveTo (piece, currentID, destinationID, OnJobComplete);
			}
			else{

				MoveBackTo (piece, currentID, destinationID, OnJobComplete);
			}


		}

		public void MoveTo(Piece piece,int currentID,int destinationID,JobQueueComplete OnJobComplete){

			StartCoroutine (PerformMoves (piece, currentID, destinationID, OnJobComplete));

		}

		IEnumerator PerformMoves(Piece piece,int currentID,int destinationID,JobQueueComplete OnJobComplete){

			bool collectSalary = false;

            Transform pieceTrans = piece.pieceTrans;

			// The piece is placed under mFreeRoam before any jump tween starts.
			pieceTrans.SetParent (mFreeRoam);

			//Number of tiles on the board

			int maxNumberOfTiles = 4 * (mBoard.mNumberOfTilesInEachRow + 1);

			// The board has 4 * (row tiles + 1) tiles, so 9 per row gives 40. A destination past
			// the end is wrapped once, so 42 becomes 2.
			if (destinationID >= maxNumberOfTiles) {
				destinationID -= maxNumberOfTiles;
			}

            // The loop stops after the destination tile has been visited. Moving from 38 to 2 on
            // 40 tiles visits 39, then 0 through the reset below, then 1 and 2. When currentID
            // equals destinationID, no tile is visited.
            for (int tileID = currentID + 1;tileID != destinationID + 1;tileID++)
            {
                if (tileID == maxNumberOfTiles)
                {

                    //reset back to 0
                    tileID = 0;
                    //Move around

                    collectSalary = true;

                    if (collectSalary)
                    {

                        if (mGame.mIsLocalPlayerMove)
                        {
                            mGame.mUIManager.ShowSalaryVFX();
                        }

                        // The salary is credited each time the loop wraps to 0. collectSalary
                        // stays true and is passed on to OnMovementComplete.
                        mGame.CreditMoney(mGame.GetActiveID(), 200, false);
                        mGame.LogEvent(Game.LogType.Salary, (Game.Owner)mGame.GetActiveID(), string.Empty, 200);
                    }
                }

                piece.SetTileID(tileID);

				Jump(tileID,pieceTrans);

				// The wait equals the full jump time, so the next jump starts after this one
				// lands.
				yield return new WaitForSeconds (mGame.mFastForward? mGoToJailTimer: mAnimationTimer);

			}


			mGame.OnMovementComplete (piece, collectSalary, OnJobComplete);

		}

		public void MoveBackTo(Piece piece,int currentID,int destinationID,JobQueueComplete OnJobComplete){

			StartCoroutine (PerformReverseMoves (piece, currentID, destinationID, OnJobComplete));

		}

		IEnumerator PerformReverseMoves(Piece piece,int currentID,int destinationID,JobQueueComplete OnJobComplete){

			Transform pieceTrans = piece.pieceTrans;

			pieceTrans.SetParent (mFreeRoam);

			//Number of tiles on the board
			int maxNumberOfTiles = 4 * (mBoard.mNumberOfTilesInEachRow + 1);


			// A negative destination counts back from the end, so -3 on 40 tiles becomes 37.
			if (destinationID < 0) {
				destinationID = maxNumberOfTiles + destinationID;
			}

			// Moving from 1 to 37 on 40 tiles visits 0, then 39 through the reset below, then 38
			// and 37.
			for (int tileID = currentID - 1;tileID != destinationID - 1;tileID--)
			{
				if (tileID == -1)
				{

					//reset back to last
					tileID = maxNumberOfTiles-1;
				}

				piece.SetTileID(tileID);

				Jump(tileID, pieceTrans);

				yield return new WaitForSeconds (mGame.mFastForward? mGoToJailTimer: mAnimationTimer);

			}

			// Backward moves never report a salary.
			mGame.OnMovementComplete (piece, false, OnJobComplete);

		}

		void Jump(int id, Transform pieceTrans){

			StartCoroutine (AnimateJump(id, pieceTrans));

		}

		IEnumerator AnimateJump(int id,Transform pieceTrans){

            Transform currentTileTrans = mBoard.mTiles[id].mTileTransform;

            Vector3 addedVect = (mGame.mFastForward) ? mGoToJailJumpPoint : mNormalJumpPoint;

            // The first half moves the piece to the midpoint between itself and the tile, raised
            // by the jump offset, and scales it up.
            Animate(pieceTrans, ((currentTileTrans.position + pieceTrans.position) / 2) + addedVect, mJumpScaleTarget,mGame.mFastForward ? mGoToJailTimerHalf : mAnimationTimerHalf);

            yield return new WaitForSeconds(mGame.mFastForward ? mGoToJailTimerHalf : mAnimationTimerHalf); 

            // The second half lands the piece on the tile's position and restores the normal
            // scale.
            Animate(pieceTrans, currentTileTrans.position, mRestScaleTarget,mGame.mFastForward ? mGoToJailTimerHalf : mAnimationTimerHalf);

			if (!mGame.mFastForward) {
				AudioManager.instance.PlayPawnMovement ();
			}

		}

		void Animate(Transform trans,Vector3 destination,Vector3 scale,float time){


			PositionTweenProperty posTP = new PositionTweenProperty (destination, false, false);
			ScaleTweenProperty scaleTP = new ScaleTweenProperty(scale, false);

			GoTweenConfig jump_And_Rest = new GoTweenConfig ();
			jump_And_Rest.addTweenProperty (posTP);
			jump_And_Rest.setEaseType (GoEaseType.Linear);


			// In fast-forward only the position is tweened, so the scale targets are ignored.
			if (!mGame.mFastForward) {
				jump_And_Rest.addTweenProperty (scaleTP);
			}

			Go.to(trans, time, jump_And_Rest);

		}


    }
}
