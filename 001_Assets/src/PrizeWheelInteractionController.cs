/*
 * Acts as an invisible, circular drag area for an eight-piece prize wheel. ResetWheel fills the
 * piece labels and icons from prize wheel data, stores the winning index and turns input back on.
 * Dragging rotates Wheel by the angle between successive pointer positions, and releasing starts
 * Spin. Spin works out a total rotation that stops on the winning piece and plays it out with
 * exponential slowdown, ticking a sound every 45 degrees. IsDoneSpinning tells callers when the
 * prize piece has started its effect.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FENRIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PrizeWheelInteractionController : Graphic, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[SerializeField] private TSEffectsGroup[] Pieces;
	[SerializeField] private Text[] pieceRewardTextValues;
	[SerializeField] private Image[] pieceRewardImageValues;
	[SerializeField] private RectTransform Wheel;
	
	[SerializeField] private string TickSoundEffect;
	[SerializeField] private string PrizeSoundEffect;
	[SerializeField] private List<TSEffectsGroup> starEffects = new List<TSEffectsGroup>();

	[SerializeField] private float MinimumSpeed = 360f;
	[SerializeField] private float SlowDown = 2f;

	[HideInInspector] public int DesiredResult;
	[HideInInspector] public bool IsDoneSpinning { get; private set; }

	private bool isInteractable = false;
	private float angle = 0f;
	private float speed = 0f;
	
	private ParsedDataSheet DataSheet => GameController.DataSheet;
	private PlayerData PlayerData => GameController.PlayerData;

	/// <summary>
	/// Floored modulo, whose result takes the sign of b: fmod(-90, 360) is 270, whereas C# % gives
	/// -90.
	/// </summary>
	public float fmod(float a, float b) {
		return (a - b * Mathf.Floor(a / b));
	}

	public void ResetWheel(string prizeWheelIdentifier, int winningIndex) {
		// Assumes exactly eight pieces, each covering 45 degrees.
		for (int i = 0; i < 8; i++) {
			Pieces [i].ResetTweensManual ();
		}

		UpdatePrizeWheelData(prizeWheelIdentifier, winningIndex);

		Wheel.rotation = Quaternion.Euler (0, 0, 0);
		raycastTarget = true;
		isInteractable = true;
		IsDoneSpinning = false;
	}

	private void UpdatePrizeWheelData(string prizeWheelIdentifier, int winningIndex)
	{
		DataPrizeWheel prizeWheel = DataSheet.PrizeWheel.GetById(prizeWheelIdentifier);
		// Option i fills label and icon slot i, so the options must line up with the piece order.
		for (var i = 0; i < prizeWheel.options.Count; i++)
		{
			DataReward reward = new DataReward(prizeWheel.options[i]);
			pieceRewardTextValues[i].text = prizeWheel.options[i].amount.ToString();
			ObscuredString rewardType = reward.GetSingleRewardType();
			// The icon is keyed by the reward type itself unless the reward has another prize.
			ObscuredString rewardValue = !reward.HasOtherPrize() ? rewardType : reward.otherPrizes;
			pieceRewardImageValues[i].sprite = RewardManager.GetSprite(RewardManager.SpriteSize.Small,rewardType,rewardValue);
		}

		DesiredResult = winningIndex;
	}

	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		// Hits count only inside a circle around the pivot whose radius is half the rect width;
		// for a width of 400, only points within 200 units.
		bool isInRange = rectTransform.InverseTransformPoint(sp).magnitude < rectTransform.sizeDelta.x / 2f;
		return base.Raycast(sp, eventCamera) && isInRange;
	}

	protected override void OnPopulateMesh(VertexHelper vh) {
		// No geometry is built, so the Graphic draws nothing but still receives raycasts.
		vh.Clear ();
	}

	public void OnBeginDrag (PointerEventData eventData) {

	}

	public void OnDrag (PointerEventData eventData) {
		if (!isInteractable)
			return;

		var p = rectTransform.InverseTransformPoint(eventData.position).normalized;
		var p2 = rectTransform.InverseTransformPoint(eventData.position -
		                                              eventData.delta);
		p2 = p2.normalized;
		// The z of the cross product of the previous and current unit vectors is the sine of the
		// signed angle between them, so asin gives degrees in the range ±90, positive
		// counterclockwise.
		angle = Mathf.Asin (Vector3.Cross (p2, p).z) * Mathf.Rad2Deg;

		Wheel.Rotate(0, 0, angle);
	}

	public void OnEndDrag (PointerEventData eventData) {
		if (!isInteractable)
			return;

		// Degrees per second from the last drag step, in unscaled time. A 3 degree step in a 0.016
		// s frame gives 187.5, which is raised to MinimumSpeed (360) with its sign kept.
		speed = angle / Time.unscaledDeltaTime;
		speed = Mathf.Sign (speed) * Mathf.Max (Mathf.Abs (speed), MinimumSpeed);
		StartCoroutine (Spin());
	}

	public System.Collections.IEnumerator Spin () {
		raycastTarget = false;
		isInteractable = false;
		SetStarEffects(true);
		
		// Normalises the current rotation into the range [-180, 180).
		float startPosition = fmod(Wheel.rotation.eulerAngles.z + 180f, 360f) - 180f;

		// Centres the target on the winning piece. Result 0 gives (4 % 8) - 3.5 = 0.5, so 22.5
		// degrees; result 5 gives 1 - 3.5, so -112.5 degrees. A jitter of ±0.4 pieces (±18
		// degrees) is added.
		float shiftedResult = (((DesiredResult + 4) % 8) - 3.5f);
		float targetPosition = (shiftedResult + Random.Range (-0.4f, 0.4f)) * 45f;

		float offset = targetPosition - startPosition;
		offset = offset - Mathf.Round (offset / 360f)*360f;
		float direction = Mathf.Sign (speed);

		// Free stopping distance for a speed that decays as SlowDown^-t is speed / ln(SlowDown).
		// It is rounded to whole turns plus offset so the wheel lands on the target, and the loop
		// keeps it in the direction of the fling.
		float totalSpin = speed / Mathf.Log (SlowDown);
		float endPosition = startPosition + totalSpin;
		totalSpin = Mathf.Round ((endPosition - offset) / 360f) * 360f + offset;

		while (Mathf.Sign (totalSpin) != direction) {
			totalSpin += direction * 360f;
		}

		// Solves speed / ln(c) = totalSpin for c, so the decay covers exactly totalSpin from the
		// same starting speed.
		float correctedSlowDown = Mathf.Exp (speed / totalSpin);
		float timeStamp = Time.unscaledTime;
		float spin = 0f;
		int oldTick = 0;

		while (Mathf.Abs (spin - totalSpin) > 3f) {
			float time = Time.unscaledTime - timeStamp;
			// The integral of the decaying speed up to time t; the loop ends once it is within 3
			// degrees of totalSpin.
			spin = - speed * (Mathf.Pow (correctedSlowDown, -time) - 1f) / Mathf.Log (correctedSlowDown);
			Wheel.rotation = Quaternion.Euler (0, 0, startPosition + spin);

			// The tick count changes whenever a 45 degree boundary is crossed; oldTick starts at
			// 0, so the first frame can tick already.
			int newTick = Mathf.RoundToInt ((startPosition + spin) / 45f + 0.5f);
			if (newTick != oldTick) {
				AudioController.Play (TickSoundEffect);
				oldTick = newTick;
			}

			yield return 0;
		}

		AudioController.Play (PrizeSoundEffect);
		SetStarEffects(false);
		Pieces [DesiredResult].Play ();
		IsDoneSpinning = true;
	}

	private void SetStarEffects(bool isOn)
	{
		if (isOn)
		{
			for (var i = 0; i < starEffects.Count; i++)
			{
				starEffects[i].Play();
			}
		}
		else
		{
			for (var i = 0; i < starEffects.Count; i++)
			{
				starEffects[i].ResetTweensManual();
			}
		}
	}
}
