/*
 * Runs the online-match window in two modes: a loading/matching view opened by Show, and a result
 * view opened by ShowVSResult. _vsResultMode picks which panel UpdateUI activates, and the Return
 * and Again buttons act only in result mode. The cancelEvent callback passed to Show is told
 * whether the player closed (false) or retried (true). Two honor particle systems are cleared
 * whenever either mode opens and are played by StartGame or for the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MDUIControlLoading : MDUIControl
{
	/// <summary>
	/// Set by each Show call and invoked with false on close or true on retry.
	/// </summary>
	public CancelDelegate cancelEvent;

	public UILabel labelTitle;
	public UILabel labelMessage;
	public UILabel labelMessageEnd;
	public UILabel labelRegion;
	public UILabel labelOnlineCount;
	public UILabel labelWinRate;

	public GameObject objNormal;
	public GameObject objEnd;

	public GameObject loadingObj;
	public GameObject vsResultObj;
	public MDUIVSActorInfo actorInfo1;
	public MDUIVSActorInfo actorInfo2;

	public ParticleSystem honorParticleLeft;
	public ParticleSystem honorParticleRight;

	/// <summary>
	/// True while the result view is shown; UpdateUI reads it to pick the panel and fill the
	/// opponent info.
	/// </summary>
	bool _vsResultMode = false;
	bool _victory = false;

	float timeShowParticle = -1f;

	void Start()
	{
		
	}
	
	void Update()
	{
		
	}

	public void SetTitle(bool invite)
	{
		if (invite)
		{
			labelTitle.text = MDHelper.LoadString("INVITE FRIEND");
		}
		else
		{
			labelTitle.text = MDHelper.LoadString("AUTO MACTH");
		}
	}

	public void Show(string strMessage, CancelDelegate eve)
	{
		_vsResultMode = false;

		labelMessage.text = strMessage;
		cancelEvent = eve;

		gameObject.SetActive(true);

		objNormal.SetActive(true);
		objEnd.SetActive(false);

		UpdateRegionInfo();

		UpdateUI();

		ClearParticle();
	}

	public void Hide()
	{
		gameObject.SetActive(false);

		StopAllCoroutines();
	}

	void OnClose()
	{
		Hide();

		if (cancelEvent != null)
		{
			cancelEvent(false);
		}

		MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
	}

	void OnRetry()
	{
		Hide();

		if (cancelEvent != null)
		{
			cancelEvent(true);
		}
	}

	public void SetLoadingMessage(string strMessage)
	{
		labelMessage.text = strMessage;
	}

	public void SetEndMessage(string strMessage)
	{
		labelMessageEnd.text = strMessage;
		objNormal.SetActive(false);
		objEnd.SetActive(true);
	}

	public void UpdateRegionInfo()
	{
		labelRegion.text = MDHelper.LoadString("Region") + ": " + MDHelper.LoadString(MDHelper.GetNetworkManager().GetRegionType().ToString());
	}

	public void ShowVSResult(bool victory)
	{
		_victory = victory;
		_vsResultMode = true;

		if (MDHelper.GetNetworkManager().GetMode() == MDNetworkManager.NETWORK_MODE.AutoMatch)
		{
			MDHelper.GetPlayer().SetVsResult(victory);
		}

		UpdateUI();

		gameObject.SetActive(true);

		ClearParticle();
		ShowVSResultParticle();
	}

	void UpdateUI()
	{
		loadingObj.SetActive(!_vsResultMode);
		vsResultObj.SetActive(_vsResultMode);

		if (MDHelper.GetNetworkManager().GetMode() == MDNetworkManager.NETWORK_MODE.AutoMatch)
		{
			MDPlayer player = MDHelper.GetPlayer();
			labelWinRate.text = string.Format(MDHelper.LoadString("Win_Rate_Format"), player.vsWinCount, player.vsPlayCount);
			labelWinRate.gameObject.SetActive(true);
		}
		else
		{
			labelWinRate.gameObject.SetActive(false);
		}

		actorInfo1.labelName.text = MDHelper.GetPlayer().GetPlayerName();
		actorInfo1.labelHonors.text = MDHelper.GetPlayer().Honors.ToString();

		if (_vsResultMode)
		{
			actorInfo1.victoryObject.SetActive(_victory);
			actorInfo2.victoryObject.SetActive(!_victory);
			actorInfo2.labelName.text = MDHelper.GetNetworkManager().GetPlayerName(false);
			actorInfo2.labelHonors.text = MDHelper.LoadString("unknown");
		}
		else
		{
			if (MDHelper.GetNetworkManager().NetworkState == MDNetworkManager.NETWORK_STATE.InRoom)
			{
				actorInfo2.labelName.text = MDHelper.GetNetworkManager().GetPlayerName(false);
			}
			else
			{
				actorInfo2.labelName.text = MDHelper.LoadString("Matching...");
			}
			actorInfo2.labelHonors.text = MDHelper.LoadString("unknown");
			
			actorInfo1.victoryObject.SetActive(false);
			actorInfo2.victoryObject.SetActive(false);

			UpdateOnlineCount();
		}
	}

	void OnReturn()
	{
		if (_vsResultMode)
		{
			Hide();

			MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
		}
	}

	void OnAgain()
	{
		if (_vsResultMode)
		{
			_vsResultMode = false;
			UpdateUI();

			if (MDHelper.GetNetworkManager().GetMode() == MDNetworkManager.NETWORK_MODE.AutoMatch)
			{
				MDHelper.GetNetworkManager().Rematch();
			}
			else
			{
				MDHelper.GetNetworkManager().SetNetworkState(MDNetworkManager.NETWORK_STATE.Retry);
			}
		}
	}

	public void UpdateOnlineCount()
	{
		int count = MDHelper.GetNetworkManager().GetOnlineCount();

		if (count > 0)
		{
			labelOnlineCount.text = MDHelper.LoadString("Online") + ": " + count.ToString();
		}
		else
		{
			labelOnlineCount.text = MDHelper.LoadString("Online") + ": " + MDHelper.LoadString("unknown");
		}
	}

	public void StartGame()
	{
		UpdateUI();

		Vector3 v = honorParticleLeft.transform.localPosition;
		v.x = 190;
		honorParticleLeft.transform.localPosition = v;
		honorParticleLeft.gameObject.SetActive(true);
		honorParticleLeft.Play();

		v = honorParticleLeft.transform.localPosition;
		v.x = -190;
		honorParticleRight.transform.localPosition = v;
		honorParticleRight.gameObject.SetActive(true);
		honorParticleRight.Play();

		MDHelper.GetSoundManager().PlaySound("Honor_Bet");
	}

	IEnumerator DoPlayHonor()
	{
		yield return new WaitForSeconds(0.5f);
	}

	void ClearParticle()
	{
		honorParticleLeft.Clear();
		honorParticleLeft.Stop();
		honorParticleRight.Clear();
		honorParticleRight.Stop();
		honorParticleLeft.gameObject.SetActive(false);
		honorParticleRight.gameObject.SetActive(false);
	}

	void ShowVSResultParticle()
	{
		if (_victory)
		{
			Vector3 v = honorParticleLeft.transform.localPosition;
			v.x = 0;
			honorParticleLeft.transform.localPosition = v;
			honorParticleLeft.gameObject.SetActive(true);
			honorParticleLeft.enableEmission = true;
			honorParticleLeft.Play();
			MDHelper.GetSoundManager().PlaySound("Honor_Bet");
		}
		else
		{
			Vector3 v = honorParticleRight.transform.localPosition;
			v.x = 0;
			honorParticleRight.transform.localPosition = v;
			honorParticleRight.gameObject.SetActive(true);
			honorParticleRight.enableEmission = true;
			honorParticleRight.Play();
			MDHelper.GetSoundManager().PlaySound("Honor_Bet");
		}
	}

	public delegate void CancelDelegate(bool retry);
}
