/*
 * Rescales a particle effect at runtime. SetScale moves particleScale toward a target by
 * ScaleFactor, and ScaleParticle then sets a uniform transform scale. It also multiplies trail
 * widths by the ratio of new to old scale, optionally recursing into children and their positions.
 */
#pragma warning disable 168
using UnityEngine;

public class MDParticleScalerRuntime : MonoBehaviour {
	
	public float particleScale = 1.0f;
	public bool includeChildren = false;
	public bool alsoScaleGameobject = true;
	public float ScaleFactor = 1;
	public bool scalePosition;
	
	private float prevScale;
	// Use this for initialization
	void Start () {
		prevScale = particleScale;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetScale(float f)
	{
		prevScale = particleScale;
		// With ScaleFactor 0.5, a current scale of 1 and f of 3, the scale becomes 1 + (3 - 1) *
		// 0.5 = 2, so the ratio passed on is 2.
		particleScale = particleScale + (f - particleScale) * ScaleFactor;
		ScaleParticle(transform);
	}



	//This is where all the magic happens
	private void ScaleParticle(Transform t)
	{
		// Nothing is changed when the scale is the same or not positive.
		if (prevScale != particleScale && particleScale > 0)
		{
			if(alsoScaleGameobject)	//Scale the actual gameobject
				t.localScale = new Vector3(particleScale, particleScale, particleScale);

			float scaleChange = particleScale / prevScale;

			ScaleLegacySystems(t,scaleChange);
			ScaleShurikenSystems(t, scaleChange);
			ScaleTrailRenderers(t, scaleChange);



			if(includeChildren) //Recursively scale all children as well
				for(int i = 0; i<t.childCount; i++)
				{
					if(scalePosition)
						t.GetChild(i).localPosition = t.GetChild(i).localPosition * scaleChange;
					// Children read the same prevScale and particleScale fields, so each gets the
					// same ratio.
					ScaleParticle(t.GetChild(i) );
				}
		}
	}


	//Modify Shuriken (Built after Unity 3.5)
	private void ScaleShurikenSystems(Transform t, float scaleFactor){

		ParticleSystem[] systems = t.GetComponentsInChildren<ParticleSystem>();

	}


	private void ScaleLegacySystems(Transform t, float scaleFactor){

	}

	private void ScaleTrailRenderers(Transform t, float scaleFactor){
		TrailRenderer[] renderers = includeChildren ? t.GetComponents<TrailRenderer>() : t.GetComponentsInChildren<TrailRenderer>();

		foreach(TrailRenderer tl in renderers)
		{
			tl.startWidth *= scaleFactor;
			tl.endWidth *= scaleFactor;
		}
	}

}
