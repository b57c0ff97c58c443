using UnityEngine;

public class MDWeaponUIItemSlot : MDUIItemSlot
{
    public MDWeaponUIItemSlot()
        : base()
    {
    }
	// Use this for initialization
	void Start () 
    {
	}

    // Update is called once per frame
    void Update()
    {
        // Keeps the base slot's per-frame update running.
        base.Update();
    }
    void OnClick()
    {
    }
}
