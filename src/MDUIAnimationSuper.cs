using UnityEngine;

public class MDUIAnimationSuper : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Activates before playing, since animations don't run on an inactive object.
	/// </summary>
	public void Show(bool b)
	{
		if (b) {
			this.gameObject.SetActive(true);
			this.animation.Play();
			
			TweenScale scale = this.GetComponent<TweenScale>();
			scale.Play(true);
			scale.Reset();
			
		} else {
			this.gameObject.SetActive(false);
		}
	}
}
