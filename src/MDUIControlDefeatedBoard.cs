/*
 * Defeat screen. ShowResult shows the best score and wave percent, plus a tip when the same level
 * fails twice in a row. Retry costs one life, except on level index 0. After a paid retry, the
 * life animation plays and the level restarts 1.5 s of real time later. Returning leaves for the
 * level screen, or for the menu plus leaving the room on the network level, and may offer the gift
 * window.
 */
using UnityEngine;
using System.Collections;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MDUIControlDefeatedBoard : MDUIControl
{
    public UILabel labelBestScore;
    public UILabel labelWave;
    public UILabel labelTip;
    public MDUILifeControl lifeControl;
    public MDUILifeAnimation lifeAnimation;
    public GameObject resumeObject;

    /// <summary>
    /// Name of the level at the last defeat. Failing "A" and then "A" again shows the tip on the
    /// second board.
    /// </summary>
    string lastLevelName = string.Empty;

    // Use this for initialization
    void Start()
    {
        MDPlayer p = MDHelper.GetPlayer();
        p.LifeChangedEvent += OnLifeChanged;
        lifeControl.SetLife(p.Lifes, true);
    }

    /// <summary>
    /// Real-time stamp of a pending restart, or -1 when none is pending. Real time is unaffected by
    /// Time.timeScale.
    /// </summary>
    float restartTime = -1;

    // Update is called once per frame
    void Update()
    {
        if (restartTime != -1)
        {
            if (Time.realtimeSinceStartup >= restartTime + 1.5f)
            {
                // Cleared before RestartLevel so the restart fires only once.
                restartTime = -1;
                RestartLevel();
            }
        }
    }

    public void ShowResult(int bestScore, int wavePercent)
    {
        NGUITools.SetActive(gameObject, true);
        bool showTip = false;
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        if (level != null)
        {
            if (level.levelName == lastLevelName)
            {
                showTip =  true;
            }
            lastLevelName = level.levelName;
        }
        labelTip.gameObject.SetActive(showTip);

        string str = MDHelper.LoadString("Best_Format");
        labelBestScore.text = string.Format(str, bestScore);
        str = MDHelper.LoadString("Wave_Format");
        labelWave.text = string.Format(str, wavePercent);

        TweenAlpha tween = GetComponent<TweenAlpha>();
        // Fade-in is optional; without a TweenAlpha the board just appears.
        if(tween)
        {
            tween.Reset();
            tween.Play(true);
        }
    }

    public void OnAgain()
    {
        // Level index 0 restarts at once without spending a life.
        if (MDHelper.GetGameManager().GetCurrentLevel().levelIndex == 0)
        {
            RestartLevel();
        }
        else
        {
            if (MDHelper.GetPlayer().UseLife())
            {
                restartTime = Time.realtimeSinceStartup;
                DoUseLifeAnimation();
            }
            else
            {
                // With no life left, a message box opens; its callback returns to the level
                // screen.
                MDHelper.GetUIManager().ShowMessageBoxLocalize2("Life_Tip_Title", "Life_Tip_Content", OnAgainResult);
            }
        }
    }

    void RestartLevel()
    {
        MDHelper.GetSoundManager().StopSound("Defeated", false);

        gameObject.SetActive(false);
        MDLevel l = MDHelper.GetGameManager().GetCurrentLevel();
        // The network level goes back to the menu and leaves the room; any other level goes to
        // actor selection.
        if (MDHelper.GetGameManager().GetCurrentLevel().levelName == "NetworkLevel")
        {
            MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
            MDHelper.GetNetworkManager().LeaveRoom();
        }
        else
        {
            MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.actor_Select;
        }
    }

    public void OnReturnToLevel()
    {
        MDHelper.GetSoundManager().StopSound("Defeated", false);

        gameObject.SetActive(false);
        MDLevel l = MDHelper.GetGameManager().GetCurrentLevel();
        if (MDHelper.GetGameManager().GetCurrentLevel().levelName == "NetworkLevel")
        {
            MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
            MDHelper.GetNetworkManager().LeaveRoom();
        }
        else
        {
            MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
        }

        // A level entered three or more times offers the gift window, unless the gift was already
        // bought.
        if (l.GetEnterCount() >= 3 && !PlayerPrefs.GetBool("guide_buy_gift"))
        {
            MDHelper.GetUIManager().ShowGiftWindow(true, false, false);
        }
    }

    void OnLifeChanged(int l)
    {
        lifeControl.SetLife(l, true);
    }

    /// <summary>
    /// Same life animation and 1.5 s wait as the Update path, but timed with scaled time.
    /// </summary>
    IEnumerator DoPlay()
    {
        DoUseLifeAnimation();
        yield return new WaitForSeconds(1.5f);
        RestartLevel();
    } 

    public void DoUseLifeAnimation()
    {
        Vector3 from = transform.InverseTransformPoint(lifeControl.lifeSprite.transform.position);

        lifeAnimation.StartAnimation(from);
    }

    /// <summary>
    /// The answer is ignored: both choices return to the level screen and may offer the gift
    /// window.
    /// </summary>
    void OnAgainResult(bool b)
    {
        OnReturnToLevel();

        if (!PlayerPrefs.GetBool("guide_buy_gift"))
        {
            MDHelper.GetUIManager().ShowGiftWindow(true, false, false);
        }
    }
}
