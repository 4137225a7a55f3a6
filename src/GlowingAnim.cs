/*
 * Pulses the alpha of a UI Gradient's vertex1 color, or of an Image, SpriteRenderer or Text color,
 * up and down in timed steps. OnEnable finds the target component, sets the starting alpha and
 * starts a fade-in coroutine. Fade-in and fade-out coroutines then start each other in turn,
 * sharing a step counter and an animation counter. When the count runs out, fade-out raises
 * OnFadeEnd and can deactivate the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GlowingAnim : MonoBehaviour
{
	public bool ExecuteOnEnable = true;
	public bool AutoFadeOut = true;
	public float minAlpha = 0f;
	public float maxAlpha = 1f;
	public float fadeInDuration = 0.5f;
	public float fadeOutDuration = 0.5f;
	public float delayBetweenFades = 0;
	public int nOfFadeInSteps = 5;
	public int nOfFadeOutSteps = 5;
	public int nOfFadeAnims = -1; //set to -1 for infinite loos

	public bool applyOnImageColor = false;
	public bool deactiveObjectWhenDone = false;

	public UnityEvent OnFadeEnd;

	Gradient _gradient; //target gradient component
	Image _image;
	SpriteRenderer _spriteRenderer;
	Text _text;

	int _curFadeStep = 0;
	int _curFadeAnim = 0;

	public void SetAlpha(float alphaValue, bool addToValue = false)
	{
		if (applyOnImageColor)
		{
			// The target is the first one found in the order Image, SpriteRenderer, Text;
			// addToValue adds alphaValue to the current alpha instead of replacing it.
			var curColor = _image != null ? _image.color : _spriteRenderer != null ? _spriteRenderer.color : _text.color;
			curColor = new Color(curColor.r, curColor.g, curColor.b, addToValue ? curColor.a + alphaValue : alphaValue);

			if (_image != null) _image.color = curColor;
			else if (_spriteRenderer != null) _spriteRenderer.color = curColor;
			else _text.color = curColor;
		}
		else
		{
			var curColor = _gradient.vertex1;
			_gradient.vertex1 = new Color(curColor.r, curColor.g, curColor.b, addToValue ? curColor.a + alphaValue : alphaValue);
		}
	}

	// Init
	void OnEnable()
	{
		if (applyOnImageColor)
		{
			if (_image == null) _image = GetComponent<Image>();
			// A SpriteRenderer is looked up only when there is no Image, and Text only when
			// neither exists.
			if (_image == null && _spriteRenderer == null) _spriteRenderer = GetComponent<SpriteRenderer>();
			if (_image == null && _spriteRenderer == null && _text == null) _text = GetComponent<Text>();
		}
		else
		{
			if (_gradient == null) _gradient = GetComponent<Gradient>();
		}

		//Return if the target component is not found
		if ((applyOnImageColor && _image == null && _spriteRenderer == null && _text == null) || (!applyOnImageColor && _gradient == null))
		{
			if (gameObject.activeInHierarchy) Debug.LogError("[FadeInOutAnim] Target component not found for object: " + name);
			return;
		}

		if (!ExecuteOnEnable) return;

		//Set alpha
		if (fadeInDuration > 0) SetAlpha(minAlpha, false);
		else SetAlpha(maxAlpha, false);

		// Both counters are reset so that re-enabling restarts the whole sequence, since OnDisable
		// stops the coroutines mid-way.
		_curFadeStep = 0;
		_curFadeAnim = 0;

		//start anim
		if (nOfFadeAnims != 0) StartCoroutine(DoFadeIn());
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	public void Fade(bool fadeIn)
	{
		// The step counter stays at its end when the last fade did not chain into another.
		_curFadeStep = 0;
		// Only the step counter is reset here; the animation counter keeps its value, so how many
		// more fades chain depends on earlier runs.
		StartCoroutine(fadeIn ? DoFadeIn() : DoFadeOut());
	}

	IEnumerator DoFadeIn()
	{
		float waitDelay = fadeInDuration / nOfFadeInSteps;
		// Example: a duration of 0.5 with 5 steps waits 0.1 s per step and adds 0.2 each time,
		// taking alpha from 0 to 1 after an initial 0.1 s wait.
		float alphaIncrement = (maxAlpha - minAlpha) / nOfFadeInSteps;

		yield return new WaitForSeconds(waitDelay);
		if (fadeInDuration > 0)
		{
			while (_curFadeStep < nOfFadeInSteps)
			{
				SetAlpha(alphaIncrement, true);

				if (!applyOnImageColor)
				{
					_gradient.enabled = false;
					_gradient.enabled = true;
				}

				yield return new WaitForSeconds(waitDelay);
				_curFadeStep++;
			}
		}

		// && binds before ||, so with AutoFadeOut and a negative count the chain continues without
		// touching the counter; otherwise the counter is incremented and compared.
		if (AutoFadeOut && nOfFadeAnims < 0 || ++_curFadeAnim < nOfFadeAnims)
		{
			_curFadeStep = 0;
			yield return new WaitForSeconds(delayBetweenFades);
			StartCoroutine(DoFadeOut());
		}
	}

	IEnumerator DoFadeOut()
	{
		float waitDelay = fadeOutDuration / nOfFadeOutSteps;
		float alphaDecrement = (maxAlpha - minAlpha) / nOfFadeOutSteps;

		yield return new WaitForSeconds(waitDelay);
		while (_curFadeStep < nOfFadeOutSteps)
		{
			SetAlpha(-alphaDecrement, true);

			if (!applyOnImageColor)
			{
				_gradient.enabled = false;
				_gradient.enabled = true;
			}

			yield return new WaitForSeconds(waitDelay);
			_curFadeStep++;
		}

		// Each fade-in and each fade-out counts as one animation: with nOfFadeAnims 2, fade-in
		// raises the counter to 1, fade-out raises it to 2, and the chain ends here.
		if (nOfFadeAnims < 0 || ++_curFadeAnim < nOfFadeAnims)
		{
			_curFadeStep = 0;
			StartCoroutine(DoFadeIn());
		}
		else
		{
			if (OnFadeEnd != null) OnFadeEnd.Invoke();
			if (deactiveObjectWhenDone) gameObject.SetActive(false);
		}
	}
}
