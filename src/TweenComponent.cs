/*
 * Keeps the tweens registered for a game object and activates them all again each time that object
 * is enabled. A tween leaves the list when it raises OnComplete or OnDeactivate.
 */
using UnityEngine;
using System.Collections.Generic;

public class TweenComponent : MonoBehaviour
{
	private List< Tween > _tweens = new List<Tween>();
	
	public static void AddTween( EasyMonoBehaviour inTarget, Tween inTween )
	{
		TweenComponent comp = inTarget.GetComponent< TweenComponent >();
	
		if ( comp == null )
		{
			comp = inTarget.gameObject.AddComponent< TweenComponent >();
		}
		
		comp.AddTween( inTween );
	}
	
	private void AddTween( Tween inTween )
	{
		_tweens.Add( inTween );
		
		inTween.OnComplete   += RemoveTween;
		inTween.OnDeactivate += RemoveTween;
	}
	
	private void RemoveTween( object sender, System.EventArgs e )
	{
		Tween tween          = sender as Tween;
		
		tween.OnComplete     -= RemoveTween;
		tween.OnDeactivate   -= RemoveTween;
		
		_tweens.Remove( tween );
	}
	
	// Toggle state of all tweens attached
	private void OnEnable()
	{
		// Counting down keeps a tween that is removed during its own Activate call from shifting
		// the entries not yet visited.
		for ( int i = _tweens.Count - 1; i >= 0; i-- )
		{
			_tweens[ i ].Activate();
		}
	}
}
