/*
 * Boss warning banner. Once shown, it plays Boss_Notify every half second and hides itself three
 * seconds of game time later; hiding stops the sound loop.
 */
using UnityEngine;
using System.Collections;

public class MDUIControlBossDanger : MDUIControl
{
	/// <summary>
	/// Game time of the last Show(true); -1 until the banner is first shown.
	/// </summary>
	float _showTime = -1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (_showTime != -1)
        {
            if (MDGameManager.timeGame > _showTime + 3.0f)
            {
                Show(false);
            }
        }
    }

    public override void Show(bool b)
    {
        base.Show(b);
        if (b)
        {
            _showTime = MDGameManager.timeGame;
            this.StartCoroutine(PlaySound());
        }
        else
        {
            this.StopAllCoroutines();
        }
    }

    IEnumerator PlaySound()
    {
        while (true)
        {
            MDHelper.GetSoundManager().PlaySound("Boss_Notify", false, false, false);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
