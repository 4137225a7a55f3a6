/*
 * A map location sprite shows its name labels, geotag and click collider according to one of three
 * modes. SetAsAvailable moves it between AVAILABLE, UNAVAILABLE and EMPTY. On a location's first
 * reveal, it records the reveal with GameController and, if the map screen is showing, plays a
 * glow on the amber effect. Start restores the revealed flag from GameController without
 * overriding a mode that was set earlier. Clicks on an available location go to MapController,
 * after a content gate check for every location except three named ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Location : MonoBehaviour {
	[SerializeField]
	private TMPro.TextMeshPro       _locationNameText;
	[SerializeField]
	private TMPro.TextMeshPro       _streetNameText;
	[SerializeField]
	private SpriteRenderer          _emptyGeotag;
	[SerializeField]
	private SpriteRenderer          _amberEffect;

	private SpriteRenderer          _renderer;
	private LocationMode            _mode;
	private bool 					_wasEverRevealed;
	private bool 					_isStarted;
	
	private LinkedList<AvailablePath> _availablePaths = new LinkedList<AvailablePath>();
	
	public LocationMode Mode {
		get { return _mode; }
	}

	public LinkedList<AvailablePath> AvailablePaths{
		get { return _availablePaths; }
	}

	public bool IsStarted {
		get { return _isStarted; }
	}

	public void SetAsAvailable (bool isAvailable) {
		// If this is the first time we set this location as available, we trigger the
		// 'revealed location' animation.
		if (_wasEverRevealed == false && _mode == LocationMode.EMPTY && isAvailable) {
			_wasEverRevealed = true;
			GameController.Instance.SetLocationRevealed(this.name, true);

			// Only activate amber effect when the screen is shown.
			if (GUIController.Instance.CurrentScreenID == ScreenID.Map) {
				if (_amberEffect != null) {
					// A fresh GlowingAnim is added for each reveal; it fades twice over 1.5 s per
					// fade and then deactivates the amber object.
					GlowingAnim glowAnim = _amberEffect.gameObject.AddComponent<GlowingAnim>();
					glowAnim.applyOnImageColor = true;
					glowAnim.fadeInDuration = glowAnim.fadeOutDuration = 1.5f;
					glowAnim.nOfFadeInSteps = glowAnim.nOfFadeOutSteps = 15;
					glowAnim.nOfFadeAnims = 2;
					glowAnim.deactiveObjectWhenDone = true;

					_amberEffect.gameObject.SetActive(true);
				}
			}
			
		}
		
		// For example, false after an earlier reveal gives UNAVAILABLE, so the geotag shows at 0.4
		// alpha; false on a never-revealed location gives EMPTY, so everything is hidden.
		_mode = isAvailable ? LocationMode.AVAILABLE : (_wasEverRevealed ? LocationMode.UNAVAILABLE : LocationMode.EMPTY);
		
		// This can run before Start, so the renderer is fetched here if missing.
		if (_renderer == null) {
			_renderer = gameObject.GetComponent<SpriteRenderer>();
		}
		
		_renderer.color = new Color( 1f, 1f, 1f, _mode == LocationMode.AVAILABLE ? 1f : 0f  );
		
		_locationNameText.color = _renderer.color;
		_streetNameText.color = _renderer.color;
		
		_emptyGeotag.color = new Color(1f, 1f, 1f, _mode == LocationMode.UNAVAILABLE ? 0.4f : 0f);
		
		// OnMouseDown needs this collider, so only an AVAILABLE location receives clicks.
		gameObject.GetComponent<BoxCollider2D>().enabled = _mode == LocationMode.AVAILABLE;
	}
	
	public string GetDestinationTitle() {
		return _locationNameText.text.ToUpper();
	}
	
	public void Start() {

		// if we already did a start.. we don't re-do it
		if (IsStarted == true) {
			return;
		}

		_isStarted = true;
		
		_wasEverRevealed = GameController.Instance.IsLocationRevealed(this.name);
		
		// A SetAsAvailable that ran before Start keeps its mode.
		if (_wasEverRevealed == true && _mode == LocationMode.EMPTY) {
			_mode = LocationMode.UNAVAILABLE;
		}
		
		_renderer = gameObject.GetComponent<SpriteRenderer>();
		
		Vector3 pos = transform.position;
		// The sprite and the geotag are both placed at a depth of -6.5, keeping their x and y.
		transform.position = new Vector3(pos.x, pos.y, -6.5f);
		
		pos = _emptyGeotag.transform.position;
		_emptyGeotag.transform.position = new Vector3(pos.x, pos.y, -6.5f);
		
		_amberEffect.gameObject.SetActive(false);
	}
	
	void OnMouseDown() {
		if (_mode == LocationMode.AVAILABLE) {
			// TriggerContentGate is only called for gated locations, and a true result consumes
			// the touch.
			if (IsLocationBehindContentGate() == true && GameController.Instance.TriggerContentGate() == true) {
				return;
			}

			MapController.Instance.OnLocationTouched(this);
		} else if (GUIController.Instance.SCounterPanel.isActiveAndEnabled == false) {
			MapController.Instance.OnMapTouched();
		}
	}

	private bool IsLocationBehindContentGate () {
		return this.gameObject.name != "NewspaperBoy" && this.gameObject.name != "Police" && this.gameObject.name != "Morgue";
	}
}
