/*
 * Revive countdown dialog. Show starts a real-time countdown from showDuration, and Update
 * refreshes the number each frame. When time runs out, OnClose ends the level: a victory on random
 * levels, a defeat otherwise. Clicking reborn starts a shop purchase and freezes the countdown.
 * OnBuyProduct, subscribed in Start, moves the start time forward by the time spent buying, so the
 * countdown resumes where it stopped. A successful purchase revives the hero and closes the
 * dialog; the diamond product also deducts the Wind strategy's diamond cost first.
 */
using UnityEngine;

public class MDUIControlReborn : MDUIControl
{
  //-------------------------------------------------------------------------
  public UILabel timeLabel;
  public UILabel contentLabel;
  public UILabel tipLabel;
  
  public UILabel rebornCountLabel;
  
  public UILabel rebornTextLabel;
  public UILabel rebornTextLabel2;
  
  public float showDuration;
    public GameObject diamondObject;
  //-------------------------------------------------------------------------
  public int _currentTime = 3;
    /// <summary>
    /// Set when shown and pushed forward after purchases; -1 once the countdown has ended, which
    /// stops Update.
    /// </summary>
    float _startTime;
    bool _buying;
    float _buyStartTime;
    bool _free;
  
  //-------------------------------------------------------------------------
  // Use this for initialization
  void Start()
  {
    MDHelper.GetShopManager().onBuyEvent += new MDShopManager.BuyDelegate(this.OnBuyProduct);
    
    rebornTextLabel.gameObject.SetActive(false);
    rebornTextLabel2.gameObject.SetActive(true);
  }

  // Update is called once per frame
  void Update()
  {
    if(_startTime > 0 && _buying == false)
    {
      float deltaTime = Time.realtimeSinceStartup - _startTime;
      // The extra 0.5 s keeps the label at 0 briefly before closing; for example, with
      // showDuration 5 the dialog closes 5.5 s after Show.
      if(deltaTime < showDuration + 0.5f)
      {
        UpdateTime();
      }
      else
      {
        _startTime = -1.0f;
        OnClose();
      }
    }
  }
  
  public override void Show(bool b)
  {
    // These resets run on every call, including hiding, and _startTime is stamped before
    // base.Show.
    _currentTime = 3;
    _buying = false;
    _startTime = Time.realtimeSinceStartup;
    base.Show(b);
    if(b)
    {
      timeLabel.text = _currentTime.ToString();
      UpdateUI();
    }
  }
  
  void UpdateUI()
  {
    diamondObject.SetActive(false);
    MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
    if(level != null)
    {
      if(level.IsLevelRandom())
      {
        string str = MDHelper.LoadString("Reborn_Tip_Wind2");
        str = string.Format(str, level.GetCurrentRebornCount());
        contentLabel.text = str;
        rebornCountLabel.text = str;
        // rebornCountLabel gets the same revive-count text but stays hidden, here and in the other
        // branch.
        rebornCountLabel.gameObject.SetActive(false);
      }
      else
      {
        string str = string.Empty;
        
        // Once a boss is spawned and built, a fixed message replaces the count of enemies left.
        if(level.spawnBoss && level.bossAI.builded)
        {
          str = MDHelper.LoadString("Reborn_Tip_Format2");
        }
        else
        {
          // Enemy total minus those already spawned, plus the black-actor spawner's count; for
          // example, 20 − 15 + 2 = 7.
          int c = level.GetEnemyCount() - level.GetSpawnCount() + MDHelper.GetBlackActorSpawner().GetActorCount();
          str = MDHelper.LoadString("Reborn_Tip_Format");
          str = string.Format(str,c);
        }
        
        contentLabel.text = str;
        
        
        str = MDHelper.LoadString("Reborn_Tip_Wind2");
        str = string.Format(str,level.GetCurrentRebornCount());
        rebornCountLabel.text = str;
        rebornCountLabel.gameObject.SetActive(false);
        
        
      }
    }
  }
  
  public void SetContent(string str)
  {
    contentLabel.text = str;
  }

  void OnRebornClick()
  {
    // _buying is set before the store call so that Update pauses the countdown during the
    // purchase.
    _buying = true;
    _buyStartTime = Time.realtimeSinceStartup;
    MDHelper.GetShopManager().Buy("com.selnolia.metaldefense.SkillWind", 0);
    diamondObject.SetActive(false);
  }
  
  void UpdateTime()
  {
    float deltaTime = Time.realtimeSinceStartup - _startTime;
    // Adds 1 and truncates, so the label shows the seconds left rounded up: with showDuration 5,
    // elapsed 0.3 gives 5, 4.9 gives 1, and 5.2 gives 0.
    int t = (int)(showDuration - deltaTime + 1.0f);
    if(t < 0) t = 0;
    if(_currentTime != t)
    {
      timeLabel.text = t.ToString();
      _currentTime = t;
    }
  }
  
  void OnBuyProduct(string strIdentifier,bool b)
  {
    // Moves the start by the time spent buying: started at 10 s and bought from 12 s to 20 s, the
    // start becomes 18 s, so 2 s still count as elapsed.
    if(_buying && _startTime > 0)
      _startTime += Time.realtimeSinceStartup - _buyStartTime;
    
    // A failed purchase or an empty identifier only ends the buying state.
    if (!string.IsNullOrEmpty(strIdentifier) && b)
    {
      DoBuyFinish(strIdentifier);
    }
    
    _buying = false;
  }
  
  void DoBuyFinish(string strIdentifier)
  {
    // The revive product always revives the hero. The diamond product only counts while this
    // dialog is active and a purchase started here is pending.
    if(strIdentifier == "com.selnolia.metaldefense.SkillWind")
    {
      MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
      if(level != null)
      {
        level.RebornHero();
      }
      
      Show(false);
    }
    else if(strIdentifier == "com.selnolia.metaldefense.Diamond100" && _buying && gameObject.activeSelf)
    {
      MDStrategyManager.StrategyInfo info = MDHelper.GetStrategyManager().GetStrategyInfo(MDStrategy.Strategy_Type.Wind);
      MDPlayer player = MDHelper.GetPlayer();
      // If the player cannot afford the cost, nothing is deducted and the dialog stays open while
      // the countdown resumes.
      if(player.Diamonds >= info.costDiamond)
      {
        player.Diamonds -= info.costDiamond;
        
        MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
        if(level != null)
        {
          level.RebornHero();
        }
        
        Show(false);
      }
    }
    
    _buying = false;
  }

  void OnClose()
  {
    MDLevel level = MDHelper.GetGameManager().GetCurrentLevel();
    if(level != null)
    {
      // Running out of time counts as a victory on random levels and a defeat on all others.
      if(level.IsLevelRandom())
      {
        level.Victory();
      }
      else
      {
        level.Defeated();
      }
    }
    
    Show(false);
  }
}
