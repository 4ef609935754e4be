/*
 * Makes a star shrink while pressed and spring back on release with a particle burst whose spread
 * grows with how far it shrank. Update hands touch checking to SimpleTapUtility, which Start gives
 * the main camera.
 */
using UnityEngine;
using System.Collections;

public class Star :
	MonoBehaviour
{
	[SerializeField]
	private ParticleEmitter	tapParticleEmitter = null ;

	[SerializeField]
	private Camera	mainCamera = null ;

	private Vector3	maxRndVelocity ;

	[SerializeField]
	private float	minScale = 0.7f ;
	[SerializeField]
	private float	scaleDownTime = 1f ;
	[SerializeField]
	private float	backTime = 2f ;
	[SerializeField]
	private iTween.EaseType	backEaseType = iTween.EaseType.easeOutElastic ;

	private SimpleTapUtility	tapUtility = new SimpleTapUtility() ;
	
	public bool EnabledTap
	{
		set
		{
			tapUtility.EnabledTap = value ;
		}
	}

	void Awake()
	{
		// Recorded before any tap, so the burst is always scaled from the original spread.
		maxRndVelocity = tapParticleEmitter.rndVelocity ;
	}
	
	void Start () 
	{
		tapUtility.AddCamera( mainCamera ) ;
	}
	
	void _OnTapBegin()
	{
		if ( this.tag == "Opening" )
		{
			// Stars tagged Opening stop every running iTween tween before scaling.
			iTween.Stop() ;
		}
	
		iTween.ScaleTo( gameObject, Vector3.one * minScale, scaleDownTime ) ;
	}
	
	void _OnTapEnd()
	{
		if ( this.tag == "Opening" )
		{
			iTween.Stop() ;
		}
	
		Hashtable	hash = new Hashtable() ;
		hash.Add( "scale", Vector3.one ) ;
		hash.Add( "time",  backTime ) ;
		hash.Add( "easetype",  backEaseType ) ;
		iTween.ScaleTo( gameObject, hash ) ;

		
		
		// InverseLerp maps scale 1 to 0 and minScale to 1: with minScale 0.7, releasing at 0.85
		// gives half the spread.
		tapParticleEmitter.rndVelocity = maxRndVelocity * Mathf.InverseLerp( 1f, minScale, gameObject.transform.localScale.x ) ;
		tapParticleEmitter.Emit() ;
	}
	 
	
	// Update is called once per frame
	void Update () 
	{
		tapUtility.CheckTouch() ;
	}

}
