/*
 * Shows a summary on this object's camera. The credit type shows the won amount, an optional "NX"
 * multiplier label and the total, while the free-spin type shows only the total. DoSummaryScreen
 * builds CustomFont number objects under the placement transforms and starts a coroutine. That
 * coroutine plays the sound and animations, waits for the timeout, invokes SummaryOverCB, and half
 * a second later deletes the number objects. The camera is left enabled afterwards; EnableCamera
 * switches it.
 */
using UnityEngine;
using System.Collections;

public class SummaryScreen : MonoBehaviour, ICamera
{
	public delegate void notificationDelegate();

	public enum ESummaryType
	{
		EST_credits,
		EST_free_spins
	}

	public CustomFont cf;
	public Transform creditPlacementTransform;
	public Transform multiplierPlacementTransform;
	public Transform totalPlacementTransform;
	public SoundMgr soundMgr;
	public AudioClip summaryClip;

	public notificationDelegate SummaryOverCB = null;

	private bool active = false;
	private float curTime;
	private float timeout;
	private int creditsWon;
	private int multiplier;
	private int total;
	private GameObject creditsGO;
	private GameObject multiplierGO;
	private GameObject totalGO;

	public Renderer creditsRenderer;
	public Renderer freeSpinRenderer;

	public void DoSummaryScreen(ESummaryType sumType, int itemsWon, int multiplier = 0, float timeout = 4f)
	{
		creditsRenderer.enabled = sumType == ESummaryType.EST_credits;
		freeSpinRenderer.enabled = !creditsRenderer.enabled;
		GetComponent<Camera>().enabled = true;
		this.timeout = timeout;
		active = true;
		this.creditsWon = itemsWon;
		this.multiplier = multiplier;
		this.total = itemsWon;
		Vector3 totalLoc = new Vector3(0, 125, 0);
		// With a multiplier above 1, the credits and "NX" label are built too, and total becomes
		// items times multiplier; for example 200 and 3 give 600. The total then sits at the
		// placement origin instead of 125 units up.
		if (multiplier > 1)
		{
			// Scale is one while the number is built and then set to zero, so the item stays
			// unseen until its placement's animation plays in CreditSummaryRoutine.
			creditPlacementTransform.localScale = Vector3.one;
			creditsGO = cf.CreateNum(itemsWon, false, 1.5f, CustomFont.EFontAlign.efa_center);
			creditsGO.transform.parent = creditPlacementTransform;
			creditsGO.transform.localPosition = Vector3.zero;
			creditsGO.transform.localRotation = Quaternion.identity;
			creditPlacementTransform.localScale = Vector3.zero;
	
			string mLabel = multiplier.ToString() + "X";
			multiplierPlacementTransform.localScale = Vector3.one;
			multiplierGO = cf.CreateString(mLabel, 1.5f, CustomFont.EFontAlign.efa_center);
			multiplierGO.transform.parent = multiplierPlacementTransform;
			multiplierGO.transform.localPosition = Vector3.zero;
			multiplierGO.transform.localRotation = Quaternion.identity;
			multiplierPlacementTransform.localScale = Vector3.zero;

			total = total * multiplier;
			totalLoc = Vector3.zero;
		}

		int totalLength = total.ToString().Length;
		// Width is estimated from the digit "0" at 1.5 scale and capped at 1020. For example, six
		// digits 150 wide give 1350 and a factor of about 0.76.
		float totalWidth = totalLength * cf.GetCharWidth("0"[0]) * 1.5f;
		float maxWidth = 1020f;
		float totalScaleFactor = Mathf.Min(1.0f, maxWidth / totalWidth);
		
		totalGO = cf.CreateNum(total, false, 1.5f * totalScaleFactor, CustomFont.EFontAlign.efa_center);
		totalPlacementTransform.localScale = Vector3.one;
		totalGO.transform.parent = totalPlacementTransform;
		totalGO.transform.localPosition = totalLoc;
		totalGO.transform.localRotation = Quaternion.identity;

		if (sumType == ESummaryType.EST_credits)
		{
			totalPlacementTransform.localScale = Vector3.zero;
			StartCoroutine(CreditSummaryRoutine());
  		}
		else
		{
			// Free-spin totals show at full scale at once, with no sound or animation.
			totalPlacementTransform.localScale = Vector3.one;
			StartCoroutine(FSSummaryRoutine());
		}
	}

	private IEnumerator CreditSummaryRoutine()
	{
		soundMgr.PlayClip(summaryClip, false);
		yield return new WaitForSeconds(0.05f);

		if (multiplier > 1)
		{
		    creditPlacementTransform.GetComponent<Animation>().Play();
			yield return new WaitForSeconds(0.5f);
			multiplierPlacementTransform.GetComponent<Animation>().Play();
			yield return new WaitForSeconds(0.5f);
		}
		totalPlacementTransform.GetComponent<Animation>().Play();

		// SummaryOverCB runs after the timeout, and EndSummary follows half a second later.
		yield return new WaitForSeconds(timeout);
		if (SummaryOverCB != null)
			SummaryOverCB();
		yield return new WaitForSeconds(0.5f);

		EndSummary();

	}

	private IEnumerator FSSummaryRoutine()
	{
		yield return new WaitForSeconds(timeout);
		if (SummaryOverCB != null)
			SummaryOverCB();

		yield return new WaitForSeconds(0.5f);

		EndSummary();

	}

	void Awake()
	{
		if (soundMgr == null)
		{
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		}
	}

	private void EndSummary()
	{
		if (creditsGO)
		{
			cf.DeleteNum(creditsGO);
			creditsGO = null;
		}
		
		if (multiplierGO)
		{
			cf.DeleteNum(multiplierGO);
			multiplierGO = null;
		}
		if (totalGO)
		{
			cf.DeleteNum(totalGO);
			totalGO = null;
		}

	}

	void Start()
	{
	}
	
	public void EnableCamera(bool enab)
	{
		GetComponent<Camera>().enabled = enab;
	}
}
