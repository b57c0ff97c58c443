using System;
using System.Linq;
using UnityEngine;
using Xunit;
using W = MDUIManager.WINDOW_TYPE;

/// <summary>The bonus level: the top bar's bonus button, the bonus hero catching falling coins,
/// the pay-out times MoneyEarn, and the result window back to the level screen.</summary>
public class BonusTests : IDisposable
{
    const string BonusButton = "UI Root/uiControlBase/Button - Bonus";
    const string ReturnButton = "Button - Return";

    public BonusTests() => GameStart.Errors.Clear();
    public void Dispose() => Assert.Empty(GameStart.Errors);

    static MDPlayer Player => MDHelper.GetPlayer();

    /// <summary>The bonus level (time seconds, a coin of 10 every interval seconds), the bonus hero, the coin
    /// prefab, the bonus play screen's Left/Right buttons, the result window's return button, MoneyEarn (x1.5 unless given) and
    /// the top bar's bonus button.</summary>
    static Action Content(float time = 4.5f, float interval = 1f, float moneyEarn = 1.5f,
        MDActorCoin.COIN_TYPE type = MDActorCoin.COIN_TYPE.coin) => () =>
    {
        GameObject go = Scenes.Add("GameScene/Levels/LevelBonus", typeof(MDLevelBonus));
        go.SetActive(false);
        MDLevelBonus level = go.GetComponent<MDLevelBonus>();
        level.totalTime = time;
        foreach (MDLevelManager m in new[] { "levelManager", "debugLevelManager" }.Select(n => Scenes.Get<MDLevelManager>(n)))
            m.levelBonus = level;
        MDCoinSpawner spawner = Scenes.Add("GameScene/Levels/LevelBonus/CoinSpawner", typeof(MDCoinSpawner)).GetComponent<MDCoinSpawner>();
        spawner.prefabName = "Coin";
        spawner.spawnInterval = interval;
        spawner.spawnInfos = new[] { new MDCoinSpawner.tagSpawnInfo { money = 10, weight = 1f } };
        GameObject coin = Scenes.AddPrefab("Coin", typeof(MDActorCoin), typeof(BoxCollider), typeof(Rigidbody));
        coin.GetComponent<MDActorCoin>().eCoinType = type;
        coin.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);

        MDActor hero = Scenes.AddActorPrefab(ACTOR_TYPE.Hero_Bonus_Male, ITEM_TYPE.None);
        hero.gameObject.AddComponent<MDHeroBonus>();
        hero.boneAnimation.AddClip("Win", 1f);

        GameObject scene = Scenes.Prefab("UIControlSceneBonus");
        MDUIControlSceneBonus sceneBonus = scene.GetComponent<MDUIControlSceneBonus>();
        Scenes.Placeholders(sceneBonus);
        sceneBonus.labelMoney.gameObject.AddComponent<Animation>();
        float x = -5f;
        foreach (string side in new[] { "Left", "Right" })
        {
            GameObject b = new GameObject("Button - " + side);
            b.transform.parent = scene.transform;
            b.transform.localPosition = new Vector3(x, -3f, 1f);
            b.layer = LayerMask.NameToLayer("UIBackground");
            b.AddComponent<BoxCollider>();
            x = -x;
        }

        GameObject result = Scenes.Prefab("Window_" + W.Bonue_Victory);
        GameObject ret = new GameObject(ReturnButton);
        ret.transform.parent = result.transform;
        UIButtonMessage msg = ret.AddComponent<UIButtonMessage>();
        msg.functionName = "OnReturnToLevel";
        msg.target = result;

        Scenes.AddStrategyItem(MDStrategyItemManager.StrategyItemType.MoneyEarn, moneyEarn, 0f);
        MDUIControlBase bar = Scenes.Get<MDUIControlBase>();
        bar.objBonusLevel = Scenes.Button(BonusButton, "OnLevelBonus", bar.gameObject);
    };

    /// <summary>To the level screen with the bonus points reached by the game's own setter.</summary>
    static MDGameManager ToLevelScreen(int points, Action content)
    {
        MDGameManager gm = GameStart.ToMenu(null, content);
        MDHelper.GetPlayer().AddBonusLevelPoints(points);
        GameStart.PressOnMenu();
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        return gm;
    }

    static MDUILevelBonusResult Result() => Engine.AllGameObjects().Select(g => g.GetComponent<MDUILevelBonusResult>())
        .FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy);

    static MDActorCoin[] Coins() => Engine.AllGameObjects().Select(g => g.GetComponent<MDActorCoin>())
        .Where(c => c != null && c.gameObject.activeInHierarchy).ToArray();

    static MDActorCoin LowestCoin() => Coins().OrderBy(c => c.transform.position.y).FirstOrDefault();

    /// <summary>Frames until the result window shows; meanwhile the arrow keys steer the hero toward the lowest
    /// coin (steer 1) or away from it (-1). Returns the coins caught and missed (gone above or below the ground).</summary>
    static (int caught, int missed) PlayUntilResult(int steer = 1)
    {
        var seen = new System.Collections.Generic.Dictionary<MDActorCoin, float>();
        for (int i = 0; i < 3000 && Result() == null; i++)
        {
            MDHeroBonus hero = MDHelper.GetHeroBonus();
            MDActorCoin coin = LowestCoin();
            float dx = coin == null || hero == null ? 0f : steer * (coin.transform.position.x - hero.transform.position.x);
            Engine.SetKey(KeyCode.LeftArrow, dx < -0.1f);
            Engine.SetKey(KeyCode.RightArrow, dx > 0.1f);
            Engine.Step();
            foreach (MDActorCoin c in Coins()) seen[c] = c.transform.position.y;
        }
        Engine.SetKey(KeyCode.LeftArrow, false);
        Engine.SetKey(KeyCode.RightArrow, false);
        return (seen.Count(kv => !kv.Key && kv.Value > 0.5f), seen.Count(kv => !kv.Key && kv.Value <= 0.5f));
    }

    [Fact]
    public void BonusButtonStartsTheBonusLevelWhoseCaughtCoinsPayTimesMoneyEarnThenReturnsToLevelScreen()
    {
        MDGameManager gm = ToLevelScreen(MDPlayer.BONUS_LEVEL_POINTS_MAX, Content());
        int money = Player.Money;
        Player.Stars = 40;                                          // every 20 stars add half a coin's value
        Assert.True(Scenes.Click(BonusButton));
        Assert.Equal(MDGameManager.GAME_STATE.game_Bonus, gm.GameState);
        Assert.True(gm.uiManager.uiControlSceneBonus.gameObject.activeSelf);

        int caught = PlayUntilResult().caught;
        Assert.True(caught >= 1);
        Assert.Equal(money + (int)(20 * caught * 1.5f), Player.Money);
        MDUILevelBonusResult result = Result();
        Assert.Equal(20 * caught, (int)result.moneyAnimation.Money);
        Assert.Equal("X1.5", result.moneyPlus.text);

        Assert.True(Scenes.Click("UI Root/" + result.name + "/" + ReturnButton));
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Assert.True(gm.uiManager.uiControlLevel.gameObject.activeSelf);
        Assert.False(Scenes.Find(BonusButton).activeSelf);         // entering spent the points
    }

    [Fact]
    public void BonusButtonStaysHiddenBelowHundredPoints()
    {
        MDGameManager gm = ToLevelScreen(MDPlayer.BONUS_LEVEL_POINTS_MAX - 1, Content());
        Assert.False(Scenes.Click(BonusButton));
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
    }

    /// <summary>Touches on the play screen's "Button - Left" and "Button - Right" move the hero; both at once, or
    /// none, stop it.</summary>
    [Fact]
    public void TouchOnTheLeftAndRightButtonsMovesTheHero()
    {
        MDGameManager gm = ToLevelScreen(MDPlayer.BONUS_LEVEL_POINTS_MAX, Content());
        Assert.True(Scenes.Click(BonusButton));
        Transform hero = MDHelper.GetHeroBonus().transform;
        Touch left = Press("Left"), right = Press("Right");

        Engine.SetTouches(right);
        Engine.Run(20);
        float x = hero.position.x;
        Assert.True(x > 2f);
        Engine.SetTouches(left, right);
        Engine.Run(10);
        Assert.Equal(x, hero.position.x);
        Engine.SetTouches(left);
        Engine.Run(10);
        Assert.True(hero.position.x < x - 1f);
        x = hero.position.x;
        Engine.SetTouches();
        Engine.Run(10);
        Assert.Equal(x, hero.position.x);
    }

    static Touch Press(string side)
    {
        Transform button = MDHelper.GetUIManager().uiControlSceneBonus.transform.Find("Button - " + side);
        Vector3 v = MDHelper.GetUICamera().WorldToViewportPoint(button.position);
        return new Touch(TouchPhase.Stationary, new Vector2(v.x * Engine.screenWidth, v.y * Engine.screenHeight));
    }

    /// <summary>A coin that reaches the ground pays nothing, and a multiplier of 1 shows no "X" label.</summary>
    [Fact]
    public void MissedCoinsPayNothing()
    {
        ToLevelScreen(MDPlayer.BONUS_LEVEL_POINTS_MAX, Content(moneyEarn: 1f));
        int money = Player.Money;
        Assert.True(Scenes.Click(BonusButton));
        var (caught, missed) = PlayUntilResult(-1);
        Assert.Equal(0, caught);
        Assert.True(missed >= 1);
        Assert.Equal(money, Player.Money);
        Assert.Equal(0, (int)Result().moneyAnimation.Money);
        Assert.False(Result().moneyPlus.gameObject.activeSelf);
    }

    /// <summary>A bomb kills the hero and ends the level before its time, paying nothing.</summary>
    [Fact]
    public void BombEndsTheLevelEarly()
    {
        ToLevelScreen(MDPlayer.BONUS_LEVEL_POINTS_MAX, Content(time: 100f, type: MDActorCoin.COIN_TYPE.bomb));
        int money = Player.Money;
        Assert.True(Scenes.Click(BonusButton));
        float start = Time.time;
        MDActor hero = MDHelper.GetHeroBonus().GetComponent<MDActor>();
        PlayUntilResult();
        Assert.True(Time.time < start + 10f);
        Assert.Equal(ACTOR_STATE.DIE, hero.actorState.State);
        Assert.Equal(money, Player.Money);
    }
}
