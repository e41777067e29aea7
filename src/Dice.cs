/*
 * Shows a roll for two dice. OnRolled plays the roll sound and animations and loads each die's
 * face sprite. A coroutine then stops the animation after a quarter second, shows the faces and
 * calls rollComplete with the job-completion callback.
 */
using GARTAREN.Eleven.Monopoly;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Dice : MonoBehaviour {
	public Animator mDice1Animator;
	public Animator mDice2Animator;
	public GameObject mDice1AnimatorObject;
	public GameObject mDice2AnimatorObject;
	public Sprite[] mDiceSprites;
	public Image mDice1Image;
	public Image mDice2Image;

	Color mDimOut = new Color(1.0f, 1.0f, 1.0f, 0.5f);
	Color mDimIn = Color.white;

	public void OnRolled (int roll1, int roll2, RollAnimationComplete rollComplete, JobQueueComplete OnJobComplete) {
		Debugger.Log ("OnRolled : " + roll1 + "; " + roll2, Debugger.GameEvent);
		AudioManager.instance.PlayRollDice();
		mDice1AnimatorObject.SetActive (true);
		mDice2AnimatorObject.SetActive (true);
		mDice1Animator.enabled = true;
		mDice2Animator.enabled = true;

		// Clamps each roll to the sprite range: values above 6 become 6 and 0 becomes 1, so a roll
		// of 7 shows sprite index 5. Negative values are not clamped.
		if (roll1 > 6)
			roll1 = 6;
		if (roll2 > 6)
			roll2 = 6;

		if (roll1 == 0)
			roll1 = 1;
		if (roll2 == 0)
			roll2 = 1;

		mDice1Image.enabled = false;
		mDice2Image.enabled = false;

		mDice1Image.sprite = mDiceSprites[roll1 - 1];
		mDice2Image.sprite = mDiceSprites[roll2 - 1];
		// StartCoroutine fails on an inactive GameObject, so the object is activated first.
		if (!gameObject.activeInHierarchy)
			gameObject.SetActive (true);
		StartCoroutine (StopDiceAnimation (rollComplete, OnJobComplete));
	}

	IEnumerator StopDiceAnimation (RollAnimationComplete rollComplete, JobQueueComplete OnJobComplete) {
		yield return new WaitForSeconds (0.25f);
		mDice1AnimatorObject.SetActive (false);
		mDice2AnimatorObject.SetActive (false);
		mDice1Animator.enabled = false;
		mDice2Animator.enabled = false;
		mDice1Image.enabled = true;
		mDice2Image.enabled = true;
		if (rollComplete != null)
			rollComplete (OnJobComplete);
	}

	public void ToggleDices(bool isEnabled) {
		// Disabled dice are drawn at half alpha.
		mDice1Image.color = isEnabled ? mDimIn : mDimOut;
		mDice2Image.color = isEnabled ? mDimIn : mDimOut;
	}
}
