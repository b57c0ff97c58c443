/*
 * Tests the option window by building it into the scene content, opening it from the level
 * screen's top bar, and driving it through clicks, key presses and direct control values. Part
 * makes named child objects, and Part<T> adds a component to one, wiring sliders, checkboxes and
 * button messages to the topmost object above it. OptionWindow must run before any content that
 * reads the prefab's panels, so OpenOptions puts it ahead of each test's own content. Each test
 * then checks what the window's handlers changed: the sound manager, stored prefs, the active
 * managers, labels or page positions.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Sound = MDSoundManager.SoundInfo;

/// <summary>The option window: volumes and switches, the ad switch, debug mode, panels, language and help pages.</summary>
public class OptionTests
{
    /// <summary>
    /// Path of the window instance under UI Root. Unity names an instantiated copy of a prefab with
    /// "(Clone)", so every click on a window part goes through this prefix.
    /// </summary>
    const string Window = "UI Root/UIControlOption(Clone)/";

    /// <summary>
    /// Makes an empty child under the parent. Its name is the path segment that the tests' clicks
    /// and Find calls use.
    /// </summary>
    static GameObject Part(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// Climbs to the topmost transform, which for parts of the option prefab is the prefab's root
    /// holding MDUIControlOption. It makes that object the receiver of the named handler. Other
    /// component types, such as labels and scroll bars, are only added, so function can stay null
    /// for them.
    /// </summary>
    static T Part<T>(GameObject parent, string name, string function = null) where T : Component
    {
        T c = Part(parent, name).AddComponent<T>();
        Transform root = parent.transform;
        while (root.parent != null) root = root.parent;
        if (c is UISlider s) { s.eventReceiver = root.gameObject; s.functionName = function; }
        if (c is UICheckbox b) { b.eventReceiver = root.gameObject; b.functionName = function; }
        if (c is UIButtonMessage m) { m.target = root.gameObject; m.functionName = function; }
        return c;
    }

    /// <summary>The option window as a scene holds it (its prefab wired to its handlers), its button on the top
    /// bar, and the menu music.</summary>
    static void OptionWindow()
    {
        GameObject w = Scenes.Prefab("UIControlOption");
        MDUIControlOption o = w.GetComponent<MDUIControlOption>();
        GameObject panel = o.optionPanel = Part(w, "optionPanel");
        o.aboutPanel = Part(w, "aboutPanel");
        o.helpPanel = Part(w, "helpPanel");
        o.sliderMusic = Part<UISlider>(panel, "sliderMusic", "OnMusicSliderChange");
        o.sliderSound = Part<UISlider>(panel, "sliderSound", "OnSoundSliderChange");
        o.sliderDebugRobot = Part<UISlider>(panel, "sliderDebugRobot", "OnDebugRobotSliderChange");
        o.checkMusicOn = Part<UICheckbox>(panel, "checkMusicOn", "OnCheckMusicOn");
        o.checkShake = Part<UICheckbox>(panel, "checkShake", "OnCheckVibrate");
        o.checkDebug = Part<UICheckbox>(panel, "checkDebug", "OnCheckDebugMode");
        o.checkDebugRobot = Part<UICheckbox>(panel, "checkDebugRobot", "OnCheckDebugRobot");
        o.checkForbidAD = Part<UICheckbox>(panel, "checkForbidAD", "OnCheckForbidAD");
        // Drops the two-letter "On" from the handler name, so OnAbout is wired to a part named
        // "Button - About", the name the tests click.
        foreach (string f in new[] { "OnAbout", "OnHelp", "OnOption", "OnClose" })
            Part<UIButtonMessage>(w, "Button - " + f.Substring(2), f);

        MDUIControlBase bar = Scenes.Get<MDUIControlBase>();
        // The top bar's option button sends OnClickOption to the bar's own object; OpenOptions
        // clicks it to open the window.
        bar.objOption = Scenes.Button("UI Root/uiControlBase/objOption", "OnClickOption", bar.gameObject);
        // Sound is enabled at full volume with one music clip. The first test finds the single
        // playing source and matches its volume and clip name against the switches.
        MDSoundManager sound = Scenes.Get<MDSoundManager>();
        sound.enableSound = true;
        sound.volumeMusic = sound.volumeSound = 1f;
        sound.soundInfos = new[] { new Sound { clip = new AudioClip("game_menu"), vol = 1f, soundType = MDSoundManager.SoundType.Music } };
    }

    static MDUIControlOption OpenOptions(params System.Action[] content)
    {
        // The order of content is MinimalContent, OptionWindow, then the test's content. This lets
        // the Languages and help content read panels that OptionWindow has already set on the
        // prefab.
        GameStart.ToLevelScreen(null, content.Prepend(OptionWindow).ToArray());
        Assert.True(Scenes.Click("UI Root/uiControlBase/objOption"));
        return Scenes.GameManager.uiManager.uiControlOption;
    }

    [Fact]
    public void OptionsReachTheSoundManagerAndTheSwitchesThenCloseToTheLevelScreen()
    {
        MDUIControlOption o = OpenOptions();
        MDGameManager gm = Scenes.GameManager;
        MDSoundManager sound = MDHelper.GetSoundManager();
        AudioSource music = sound.GetComponents<AudioSource>().Single(a => a.isPlaying);
        Assert.Equal(MDGameManager.GAME_STATE.option, gm.GameState);
        Assert.True(o.gameObject.activeSelf && o.optionPanel.activeSelf);

        // The slider values are set directly rather than dragged. The music volume reaches the
        // playing source as well: 0.3 gives a source volume of 0.3.
        o.sliderMusic.sliderValue = 0.3f;
        o.sliderSound.sliderValue = 0.6f;
        Assert.Equal((0.3f, 0.6f, 0.3f), (sound.volumeMusic, sound.volumeSound, music.volume));
        // Sound starts enabled, so the first click turns it and the music off. The second click
        // turns it back on, and some source plays game_menu again.
        Assert.True(Scenes.Click(Window + "optionPanel/checkMusicOn"));
        Assert.False(sound.enableSound || music.isPlaying);
        Assert.True(Scenes.Click(Window + "optionPanel/checkMusicOn"));
        Assert.True(sound.enableSound && sound.GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip.name == "game_menu"));
        Assert.True(Scenes.Click(Window + "optionPanel/checkShake"));
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("vibrate"));

        Assert.True(Scenes.Click(Window + "Button - About"));
        // Each panel button shows only its own panel, and Option switches back.
        Assert.Equal((false, true, false), (o.optionPanel.activeSelf, o.aboutPanel.activeSelf, o.helpPanel.activeSelf));
        Assert.True(Scenes.Click(Window + "Button - Option"));
        Assert.True(o.optionPanel.activeSelf && !o.aboutPanel.activeSelf);

        Assert.True(Scenes.Click(Window + "Button - Close"));
        // Close returns to the state the window was opened from, here the level screen.
        Assert.Equal(MDGameManager.GAME_STATE.level, gm.GameState);
        Assert.False(o.gameObject.activeSelf);
        Assert.True(gm.uiManager.uiControlLevel.gameObject.activeSelf);
    }

    [Fact]
    public void TheAdSwitchWorksOnlyAfterAPurchase()
    {
        MDUIControlOption o = OpenOptions(() => {
            MDShopManager shop = Scenes.Get<MDShopManager>();
            shop.item_Diamond100 = "test.diamonds";
            shop.allProductInfos = new[] { new MDShopManager.tagProductInfo { identifier = shop.item_Diamond100, soulProductId = "test.soul.diamonds", productName = "" } };
        });
        MDShopManager shop = Scenes.GameManager.shopManager;
        // Before any paid purchase the switch is disabled, so the click at the next line leaves
        // both the checkbox and the stored pref off.
        Assert.False(o.checkForbidAD.enabled);
        Assert.True(Scenes.Click(Window + "optionPanel/checkForbidAD"));
        Assert.False(o.checkForbidAD.isChecked || PreviewLabs.PlayerPrefs.GetBool("forbidAD"));

        shop.Buy(shop.item_Diamond100, 1f);                      // the billing answers unpaid
        Assert.False(o.checkForbidAD.enabled);
        // Only the paid answer for the last bought id grants the diamonds and enables the switch.
        // After that a click stores forbidAD.
        AndroidBilling.GarrarioHelper.AnswerPaid(AndroidBilling.GarrarioHelper.lastBoughtId);
        Assert.Equal(100, MDHelper.GetPlayer().Diamonds);
        Assert.True(o.checkForbidAD.enabled);
        Assert.True(Scenes.Click(Window + "optionPanel/checkForbidAD"));
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("forbidAD"));
    }

    [Fact]
    public void DebugModeSwitchesToTheDebugManagersWhereEveryActorIsUnlockedAndTheRobotPlays()
    {
        OpenOptions(() => Scenes.AddActor(ACTOR_TYPE.Knift, ITEM_TYPE.Soldier));
        MDGameManager gm = Scenes.GameManager;
        MDUIControlOption o = gm.uiManager.uiControlOption;
        // Without debug mode the helper returns the normal actor info manager, in which Tank_Plus
        // is locked.
        Assert.Same(gm.actorInfoManager, MDHelper.GetActorInfoManager());
        Assert.True(gm.actorInfoManager.GetActorInfo(ACTOR_TYPE.Tank_Plus).locked);

        // Checking debug stores debugMode and swaps every helper lookup to the debug managers and
        // player, where no actor is locked.
        Assert.True(Scenes.Click(Window + "optionPanel/checkDebug"));
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("debugMode"));
        Assert.Same(gm.debugActorInfoManager, MDHelper.GetActorInfoManager());
        Assert.Same(gm.debugLevelManager, MDHelper.GetLevelManager());
        Assert.Same(gm.debugPlayer, MDHelper.GetPlayer());
        Assert.All(MDHelper.GetActorInfoManager().actorInfoList, a => Assert.False(a.locked));

        MDDebuger robot = gm.GetComponent<MDDebuger>();
        o.sliderDebugRobot.sliderValue = 0.4f;                // speed 0..5, applied when the robot starts
        Assert.True(Scenes.Click(Window + "optionPanel/checkDebugRobot"));
        Assert.True(robot.enabled && PreviewLabs.PlayerPrefs.GetBool("debugRobot"));
        // 0.4 of the 0 to 5 range gives 2, which becomes both the robot's runtime scale and the
        // engine time scale.
        Assert.Equal((2f, 2f), (robot.runTimeScale, Time.timeScale));

        // Debug is switched off before the robot. The normal managers come back, and the second
        // click disables the robot.
        Assert.True(Scenes.Click(Window + "optionPanel/checkDebug"));
        Assert.True(Scenes.Click(Window + "optionPanel/checkDebugRobot"));
        Assert.Same(gm.actorInfoManager, MDHelper.GetActorInfoManager());
        Assert.False(robot.enabled);
    }

    /// <summary>
    /// The asset's name is the language name that the popup list shows. Its text holds one "key =
    /// value" line per entry.
    /// </summary>
    static TextAsset Language(string name, string text) => new TextAsset(text) { name = name };

    /// <summary>
    /// A label that the localizer fills from the current language's entry for key.
    /// </summary>
    static void Label(GameObject go, string key)
    {
        go.AddComponent<UILabel>();
        go.AddComponent<MDUILocalize>().key = key;
    }

    /// <summary>Two languages, the language list in the option panel, and a localized label there and on the
    /// level screen.</summary>
    static void Languages()
    {
        // The test expects the list items in this order, with Chinese selected and shown at the
        // start.
        Scenes.Get<MDUILocalization>().languageInfos = new[] {
            Language("Chinese", "Quit_Title = 退出"), Language("English", "Quit_Title = Quit?") }
            .Select(l => new MDUILocalization.tagLanguageInfo { language = l, scale = 1f, atlasFontInfos = new MDUILocalization.tagAltasFontInfo[0] }).ToArray();
        // This reads optionPanel from the prefab, which works only because OptionWindow ran
        // earlier in the same content.
        GameObject panel = Scenes.Prefab("UIControlOption").GetComponent<MDUIControlOption>().optionPanel;
        Part(panel, "language").AddComponent<UIPopupList>().gameObject.AddComponent<MDUILanguageSelection>();
        Label(Part(panel, "title"), "Quit_Title");
        // A label outside the option window checks that relabeling also reaches other screens.
        Label(Scenes.Add("UI Root/uiControlLevel/title"), "Quit_Title");
    }

    [Fact]
    public void ChoosingALanguageLoadsItRemembersItAndRelabelsEveryLabel()
    {
        MDUIControlOption o = OpenOptions(Languages);
        UILabel title = o.optionPanel.transform.Find("title").GetComponent<UILabel>();
        UILabel levelTitle = Scenes.Find("UI Root/uiControlLevel/title").GetComponent<UILabel>();
        UIPopupList list = o.optionPanel.transform.Find("language").GetComponent<UIPopupList>();
        Assert.Equal(new[] { "Chinese", "English" }, list.items);
        Assert.Equal(("Chinese", "退出", "退出"), (list.selection, title.text, levelTitle.text));

        // Setting the selection loads the language, stores it under the Language pref and relabels
        // the open window at once.
        list.selection = "English";
        Assert.Equal("English", MDUILocalization.instance.currentLanguage);
        Assert.Equal("English", UnityEngine.PlayerPrefs.GetString("Language", null));
        Assert.Equal("Quit?", title.text);
        Assert.True(Scenes.Click(Window + "Button - Close"));
        Assert.Equal("Quit?", levelTitle.text);

        MDUILocalization.instance.currentLanguage = "Klingon";   // none of the list: no dictionary, keys show
        // Once the current language is not in the list, the Language pref is gone and the read
        // returns its null default.
        Assert.Null(UnityEngine.PlayerPrefs.GetString("Language", null));
        // Escape on the level screen opens the confirm box, whose title shows the bare key because
        // no dictionary is loaded.
        Engine.SetKey(KeyCode.Escape, true); Engine.Step();
        Engine.SetKey(KeyCode.Escape, false); Engine.Step();
        Assert.Equal("Quit_Title", Scenes.GameManager.uiManager.uiControlComfirmBox.labelTitle.text);
    }

    [Fact]
    public void HelpPagesScrollAndPage()
    {
        string[] tips = { "Help_1", "Help_2", "Help_3" };
        MDUIControlOption o = OpenOptions(() => {
            GameObject help = Scenes.Prefab("UIControlOption").GetComponent<MDUIControlOption>().helpPanel;
            MDUIHelpControl control = help.AddComponent<MDUIHelpControl>();
            control.tutorialTips = tips;
            // The tip texts are registered as a resource named for the language Chinese, with one
            // key and text per line.
            Engine.RegisterResource("Chinese", new TextAsset("Help_1 = Move\nHelp_2 = Shoot\nHelp_3 = Build"));
            control.labelTips = Part<UILabel>(help, "labelTips");
            MDUIScrollPanelControl pages = control.scrollPanelControl = Part<MDUIScrollPanelControl>(help, "pages");
            pages.ScrollBar = Part<UIScrollBar>(pages.gameObject, "scrollBar");
            pages.ScrollCenterOnChild = Part<UICenterOnChild>(pages.gameObject, "grid");
            (pages.itemCount, pages.showCount) = (3, 1);
            // These two buttons are retargeted from the window root to the pages object, which
            // handles OnNext and OnPreview.
            Part<UIButtonMessage>(help, "Button - Next", "OnNext").target = pages.gameObject;
            Part<UIButtonMessage>(help, "Button - Preview", "OnPreview").target = pages.gameObject;
        });
        Assert.True(Scenes.Click(Window + "Button - Help"));
        Assert.True(o.helpPanel.activeSelf && !o.optionPanel.activeSelf);
        UILabel label = o.helpPanel.transform.Find("labelTips").GetComponent<UILabel>();
        UIScrollBar bar = o.helpPanel.transform.Find("pages/scrollBar").GetComponent<UIScrollBar>();
        Assert.Equal("Move", label.text);                        // each page translated, the first one too

        Assert.True(Scenes.Click(Window + "helpPanel/Button - Next"));
        Assert.True(Scenes.RunUntil(() => bar.scrollValue == 0.5f, 120));
        Assert.Equal("Shoot", label.text);
        bar.scrollValue = 1f;                                    // dragged to the end
        Assert.Equal("Build", label.text);
        // Next on the last page keeps the scroll value at 1 and the third text. Preview then steps
        // back to 0.5.
        Assert.True(Scenes.Click(Window + "helpPanel/Button - Next"));
        Engine.Run(60);
        Assert.Equal((1f, "Build"), (bar.scrollValue, label.text));
        Assert.True(Scenes.Click(Window + "helpPanel/Button - Preview"));
        Assert.True(Scenes.RunUntil(() => bar.scrollValue == 0.5f, 120));
        Assert.Equal("Shoot", label.text);
    }
}
