using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class BoardClearedFX : MonoBehaviour
{
	private const string BONUS_KEY = "[TIME]";
	private RectTransform _textTransform;
	private Text _text;

	private RectTransform _monthTransform;
	private Text _monthText;
	private Vector2 _anchoredMonthPos;

	private IEnumerator Start()
	{
		#if !UNITY_EDITOR
		Brararia.Services.Engine.EventGameAllBacteriaCleared += GameServices_Engine_EventGameAllBacteriaCleared;
		#endif
		_textTransform = transform.FindChild ("ClearedText").GetComponent<RectTransform>();
		_text = _textTransform.GetComponent<Text>();
		_monthTransform = transform.FindChild ("MonthText").GetComponent<RectTransform>();
		_monthText = _monthTransform.GetComponent<Text>();
		_anchoredMonthPos = _monthTransform.anchoredPosition;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		_text.gameObject.SetActive (false);
		_monthText.gameObject.SetActive (false);
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space))
		{
			#if !UNITY_EDITOR
			GameServices_Engine_EventGameAllBacteriaCleared();
			#endif
		}
	}

	private void GameServices_Engine_EventGameAllBacteriaCleared ()
	{
		_text.gameObject.SetActive (true);
		_text.color = Brararia.Services.Colours.Clear;
		_textTransform.anchoredPosition = Vector2.zero;
		_textTransform.localScale = Vector3.one * 0.5f;

		_monthText.gameObject.SetActive (true);
		_monthText.text = Brararia.Services.CMS.GetLocalisedString(CMSConstants.ContentKey.copy_month_added).Replace(BONUS_KEY, Brararia.Services.Engine.GetBonusClearTime().ToString());
		_monthText.color = Brararia.Services.Colours.Clear;
		_monthTransform.anchoredPosition = _anchoredMonthPos;

		_text.DOKill ();
		_textTransform.DOKill ();
		_monthText.DOKill ();
		_monthTransform.DOKill ();
		_textTransform.DOScale (Vector3.one, 0.2f).SetEase(Ease.OutQuad);
		_text.DOFade (1f, 0.2f).SetEase(Ease.OutQuad).OnComplete (NextFXStep);
		_monthText.DOFade (1f, 0.2f).SetEase(Ease.OutQuad);

		_monthTransform.DOAnchorPosY (1000f, 1f, false).SetEase(Ease.InQuad).SetDelay (0.5f);
		_monthText.DOFade (0f, 0.8f).SetEase(Ease.InQuad).OnComplete (NextFXStep).SetDelay (0.5f);
	}

	private void NextFXStep()
	{
		_text.DOFade (0f, 1f).SetEase(Ease.OutQuad).SetDelay (0.5f).OnComplete (HideFX);
	}

	private void HideFX()
	{
		_text.gameObject.SetActive (false);
	}

	private void OnDestroy()
	{
		#if !UNITY_EDITOR
		Brararia.Services.Engine.EventGameAllBacteriaCleared -= GameServices_Engine_EventGameAllBacteriaCleared;
		#endif
	}
}
