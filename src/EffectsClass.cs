/*
 * Keeps a list of active attribute effects and a CombinedEffect that is rebuilt from all of them
 * whenever the list changes. Effects with a nonzero unique_id do not stack; adding one again only
 * extends the stored expiry. CheckEffectExpiry drops effects whose tick has passed, and both
 * removal paths run the effect's remove callback before rebuilding.
 */
using System;
using System.Collections.Generic;
using lib.utils;

public class EffectsClass {

	private List<PreyRawAttributesClass> _effects;
	public PreyRawAttributesClass CombinedEffect;

	public const uint UNIQUE_SPEED_BOOST = 1;
	public const uint UNIQUE_AGILIY_BOOST = 2;

	public EffectsClass() {
		_effects = new List<PreyRawAttributesClass>();
		CombinedEffect = new PreyRawAttributesClass();
	}

	public void AddEffect(PreyRawAttributesClass inNewEffect) {
		var addNew = true;
		// A repeated nonzero id keeps the stored effect and raises its expiry to the later value;
		// for example, stored 100 and new 150 give 150, and no rebuild happens.
		if(inNewEffect.unique_id != 0) {
			foreach (var effect in _effects) {
				if(effect.unique_id == inNewEffect.unique_id) {
					addNew = false;
					if(inNewEffect.expiry > effect.expiry) {
						effect.expiry = inNewEffect.expiry;
					}
					break;
				}
			}
		}
		if(addNew) {
			_effects.Add(inNewEffect);
			Refresh();
		}
	}
	public int FindIndexOfEffect(PreyRawAttributesClass inEffect) {
		var index = 0;
		foreach (var effect in _effects) {
			if(effect.Equals(inEffect)) {
				return index;
			}
			++index;
		}
		return -1;
	}
	public void RemoveEffect(PreyRawAttributesClass inEffect) {
		var index = FindIndexOfEffect(inEffect);
		if(index >= 0) {
			_effects.RemoveAt(index);
			if(inEffect.removeCallback != null) {
				inEffect.removeCallback(inEffect.removeCallbackData);
			}
			Refresh();
		}
	}
	public void CheckEffectExpiry(int inCurrentUpdateTick) {
		var effectsWerePurged = false;
		// Walks backwards so RemoveAt does not shift entries not yet visited; an expiry of 0 or
		// less is never purged here.
		for(int i = _effects.Count - 1; i >= 0; i--) {
			var effect = _effects[i];
			if(effect.expiry > 0 && effect.expiry <= inCurrentUpdateTick) {
				_effects.RemoveAt(i);
				if(effect.removeCallback != null) {
					effect.removeCallback(effect.removeCallbackData);
				}
				effectsWerePurged = true;
			}
		}
		if(effectsWerePurged) {
			Refresh();
		}
	}

	public void Refresh() {
		CombinedEffect.Reset();
		for(int i = _effects.Count - 1; i >= 0; i--) {
			CombinedEffect.CombineWith(_effects[i]);
		}

	}
	public bool HasEffect(PreyRawAttributesClass inValue) {
		return FindIndexOfEffect(inValue) >= 0;
	}

	// ACCESSORS
	public bool Empty { get { return _effects.Count == 0; } }
}
