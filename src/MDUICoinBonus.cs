using UnityEngine;

public class MDUICoinBonus : MonoBehaviour {

	public UILabel labelMoney;
	public Animation animation;
		
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	public void Show(int money)
	{
		// Positive money shows as +N; negative money shows as +-N.
		labelMoney.text = "+" + money.ToString();
		animation.Play();
	}
}
