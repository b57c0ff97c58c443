/*
 * Translates UI text through a localization singleton and drives a set of small NGUI widgets.
 * MDUILocalization loads a language text asset into a key/value dictionary, stores the chosen name
 * in PlayerPrefs under "Language" and then broadcasts "OnMDLocalize". MDUILocalize components
 * answer that broadcast by rewriting label text or sprite names and by applying that language's
 * font, scale, offset and effect entry. The other classes are separate widgets: menu buttons,
 * counters, countdowns, scroll paging, progress bars, stretching and frame animation. Those built
 * on IgnoreTimeScale run on real time through UpdateRealTimeDelta and realTime, while most others
 * read MDGameManager.timeGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MDUILocalization : MonoBehaviour
{
    /// <summary>
    /// Picks which per-language tagAltasFontInfo entry a widget uses; the lookups compare it by
    /// plain equality, so None matches an entry typed None like any other value.
    /// </summary>
    [Serializable]
    public enum ATLAS_FONT_TYPE
    {
        None,
        Fantasy,
        MetalDefense,
        MetalDefense_ItalicBold,
        TextureFont,
        MetalDefenseClip
    }

	/// <summary>
	/// Per-language settings for one font type: scale multiplies a widget's Awake-time x/y scale,
	/// offset is added to its Awake-time position, the effect fields are copied only when the
	/// widget asks for them, and spriteAtlas is used by sprite widgets.
	/// </summary>
	[Serializable]
	public class tagAltasFontInfo
	{
		public ATLAS_FONT_TYPE type;
		public UIFont fontPrefab;
		public Vector3 scale;
		public Vector3 offset;
		
		public UILabel.Effect effectStyle;
		public Color effectColor = Color.black;
		public Vector2 effectDistance = Vector2.one;

		public UIAtlas spriteAtlas;
	}	
	
	/// <summary>
	/// One selectable language; the name of the language asset is what currentLanguage is compared
	/// against, and scale is copied into currentLanguageScale by UpdateLanguageScale.
	/// </summary>
	[Serializable]
	public class tagLanguageInfo
	{
		public float scale;		
		public TextAsset language;
		
		public tagAltasFontInfo[] atlasFontInfos;
	}
	
    /// <summary>
    /// Singleton reference, filled by Awake, OnEnable or the instance getter and cleared in
    /// OnDestroy only by the instance it points to.
    /// </summary>
    static MDUILocalization mInstance             = null;
	public MDUILocalization.tagLanguageInfo[]  languageInfos;
	
	public TextAsset[] languages;	
	/// <summary>
	/// Default used by Start when PlayerPrefs has no saved "Language"; the currentLanguage setter
	/// also overwrites it with every new name, even one that fails to load.
	/// </summary>
	public string startingLanguage = "Chinese";
    /// <summary>
    /// Localization dictionary.
    /// </summary>

    Dictionary<string, string> mDictionary = new Dictionary<string, string>();

    /// <summary>
    /// Access to the Localization instance.
    /// </summary>

    static public MDUILocalization instance
    {
        // Lazily finds a component already in the scene, and only if there is none creates a
        // persistent "_Localization" object; a component created here has no languageInfos, so it
        // can only load languages through Resources.
        get
        {
            if (mInstance == null)
            {
				mInstance = UnityEngine.Object.FindObjectOfType(typeof(MDUILocalization)) as MDUILocalization;

                if (mInstance == null)
                {
                    GameObject go = new GameObject("_Localization");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<MDUILocalization>();
                }
            }
            return mInstance;
        }
    }

	/// <summary>
	/// Name of the last asset passed to Load; it stays unchanged when a requested language cannot
	/// be found.
	/// </summary>
	string mLanguage;
	float mLanguageScale;
	
	MDUILocalization.tagLanguageInfo mLanguageInfo;
	
	/// <summary>
	/// Set only when a language matches a languageInfos entry; the Resources fallback leaves it
	/// alone, so font lookups then keep returning the previous language's entries.
	/// </summary>
	public tagLanguageInfo currentLanguageInfo
	{
		get
		{
			return mLanguageInfo;
		}
		set
		{
			mLanguageInfo = value;
		}
	}

	public float currentLanguageScale
	{
        get
        {
			return mLanguageScale;
        }
        set
        {
            mLanguageScale = value;
        }
    }
	
	/// <summary>
    /// Get or set the current language.
    /// </summary>

    public string currentLanguage
    {
        get
        {
			return mLanguage;
        }
        // Lookup order is the languageInfos entries first, then a TextAsset at the Resources path
        // given by the name; if both fail the dictionary is emptied and the saved preference
        // removed.
        set
        {
            // Assigning the name already loaded does nothing, so there is no reload and no
            // broadcast.
            if (mLanguage != value)
            {
                startingLanguage = value;

                // If we're trying to set a new language
                if (!string.IsNullOrEmpty(value))
                {
                    if (languageInfos != null)
                    {
                        for (int i = 0, imax = languageInfos.Length; i < imax; ++i)
                        {
							tagLanguageInfo	languageInfo = languageInfos[i];
							TextAsset language = languageInfo.language;
                            if (language != null && language.name == value)
                            {
								// Set before Load so widgets handling the broadcast inside Load
								// already get this language's font entries.
								currentLanguageInfo = languageInfo;
								Load(language);
                                return;
                            }
                        }
                    }

                    TextAsset asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;

                    if (asset != null)
                    {
                        Load(asset);
                        // Runs after Load, so the fallback path always ends with a scale of 1
                        // whatever Load computed.
                        currentLanguageScale = 1;
                        return;
                    }
                }

                // Explicitly specified language doesn't have a matching translation file
                mDictionary.Clear();
                // With the key deleted, the next Start falls back to startingLanguage; with the
                // dictionary empty, Get returns every key unchanged.
                PlayerPrefs.DeleteKey("Language");                
            }
        }
    }

    /// <summary>
    /// The first instance keeps itself across scene loads; a later duplicate destroys its whole
    /// GameObject, not just the component.
    /// </summary>
    void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
			
			DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
	
	
    void Start()
    {
		// Example: a saved "English" with no matching asset clears the dictionary and leaves
		// mLanguage empty, so the check below retries with "Chinese".
		currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
		
		if(string.IsNullOrEmpty(mLanguage ))
		{			
			currentLanguage = "Chinese";	
		}

		// Load already called this for any successful load; this repeats it against the final
		// mLanguage.
		UpdateLanguageScale();
    }
	
	void UpdateLanguageScale()
	{
		// Entries without a language asset are skipped. The last match wins,
		// and with no match the scale stays unchanged.
		if (languageInfos == null) return;
		for (int i = 0, imax = languageInfos.Length; i < imax; ++i)
		{
			if (languageInfos[i].language != null && languageInfos[i].language.name == mLanguage)
			{
				currentLanguageScale = languageInfos[i].scale;				
			}											
		}			
	}

    /// <summary>
    /// Lets an enabled component take over the singleton once the previous one has been destroyed.
    /// </summary>
    void OnEnable()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    void OnDestroy()
    {
        if (mInstance == this) mInstance = null;
    }

    /// <summary>
    /// Load the specified asset and activate the localization.
    /// </summary>

    void Load(TextAsset asset)
    {
        // Order matters: name, scale and saved preference are updated and the dictionary replaced
        // before the broadcast, so receivers see the new state.
        mLanguage = asset.name;
		UpdateLanguageScale();
        PlayerPrefs.SetString("Language", mLanguage);
        ByteReader reader = new ByteReader(asset);
            mDictionary = reader.ReadDictionary();
        // Reaches every MDUILocalize under each UIRoot through its OnMDLocalize method.
        UIRoot.Broadcast("OnMDLocalize", this);
    }

	/// <summary>
	/// Prefers a "key Mobile" entry over the plain key; example: Get("Start") returns the "Start
	/// Mobile" text if present, else the "Start" text, else "Start" itself.
	/// </summary>
	public string Get(string key)
	{
		string val;
		if (mDictionary.TryGetValue(key + " Mobile", out val))
		{
			return val;
		}
		else
		{
			if (mDictionary.TryGetValue(key, out val)) return val;
		}
		return key;
	}
	
	/// <summary>
	/// Scans the whole list so the last entry of a matching type wins; returns null when no
	/// language info is set or no entry matches.
	/// </summary>
	public tagAltasFontInfo GetFontAtlasInfo(ATLAS_FONT_TYPE type)
	{
		tagAltasFontInfo	resInfo = null;
		
		if(mLanguageInfo != null)
		{
			foreach(tagAltasFontInfo info in mLanguageInfo.atlasFontInfos)
			{
				if(info.type == type)
				{
					resInfo = info;
				}
			}
		}
		return resInfo;
	}
	
	/// <summary>
	/// Unlike GetFontAtlasInfo this stops at the first match and returns only the font, so with
	/// duplicate types the two can pick different entries.
	/// </summary>
	public UIFont GetFontAtlas(ATLAS_FONT_TYPE type)
    {
        UIFont font = null;
		if(mLanguageInfo != null)
		{
			foreach(tagAltasFontInfo info in mLanguageInfo.atlasFontInfos)
			{
				if(info.type == type)
				{
					font = info.fontPrefab;
					break;
				}
			}
		}
        
		return font;
    }
    /// <summary>
    /// Localize the specified value.
    /// </summary>

    public string LoadString(string key)
    {
		return Get(key);
    }

    /// <summary>
    /// Localize the specified key, returning the localized value.
    /// </summary>

    static public string Localize(string key)
    {
		// Goes through the instance getter, which may create a localization object if none exists
		// yet.
		return (instance != null) ? instance.Get(key) : key;
    }
}

/// <summary>
/// Applies the current language to the UILabel or UISprite on the same object: text or sprite name
/// from the dictionary, plus font, scale, offset and effect from the matching font entry.
/// </summary>
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/UI/Localize")]
public class MDUILocalize : MonoBehaviour
{
	/// <summary>
	/// When empty, a label's own text is captured as the key on the first run; otherwise the
	/// widget's GameObject name is looked up.
	/// </summary>
	public string key;
	public MDUILocalization.ATLAS_FONT_TYPE fontType;
	public bool  useEffect;
	/// <summary>
	/// Skips the text lookup and updates only font, scale, position and effect.
	/// </summary>
	public bool  onlyChangeFontType;	
	public bool	 noChangePosition;
	/// <summary>
	/// Language last applied here; it lets OnMDLocalize skip repeats, and while empty it marks the
	/// first run for capturing the key.
	/// </summary>
	string mLanguage;
	bool mStarted;

	/// <summary>
	/// Captured once in Awake so per-language scale and offset are applied to the original values
	/// instead of compounding; example: scale 1 with an entry scale of 0.8 stays 0.8 on every
	/// switch, not 0.64.
	/// </summary>
	Vector3 positionOrg;
	Vector3 scale;
		
    void OnMDLocalize (MDUILocalization loc) { if (mLanguage != loc.currentLanguage) Localize(); }
    /// <summary>
    /// Re-localizes on re-enable only after Start has run, gated on Localization.instance while the
    /// work itself uses MDUILocalization.instance.
    /// </summary>
    void OnEnable () { if (mStarted && Localization.instance != null) Localize(); }
	void Awake()
	{
		positionOrg = transform.localPosition;
		scale = transform.localScale;		
	}
    void Start () { mStarted = true; if (Localization.instance != null) Localize(); }

    public void Localize ()
    {
        MDUILocalization loc = MDUILocalization.instance;
        UIWidget w = GetComponent<UIWidget>();
        UILabel lbl = w as UILabel;
        UISprite sp = w as UISprite;
		string translation = string.Empty;
		if(!onlyChangeFontType)
		{
			// Taking the key only before anything was applied means later switches translate from
			// the label's scene text, not from an already translated string.
			if(string.IsNullOrEmpty(mLanguage ) && string.IsNullOrEmpty(key) && lbl != null)
			{
				key = lbl.text;
			}
			
	        // If no key has been specified, use the label's text as the key
				translation = string.IsNullOrEmpty(key) ? loc.Get(w.name) : loc.Get(key);
		}
        if (lbl != null)
        {
			if(!onlyChangeFontType)
			{
				// When the label belongs to a UIInput, the translation becomes its placeholder
				// default text instead of overwriting what the user typed.
				UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);

				if (input != null && input.label == lbl) input.defaultText = translation;
				else lbl.text = translation;
			}

            MDUILocalization.tagAltasFontInfo fontInfo = loc.GetFontAtlasInfo(fontType);//获取字体信息
            if(fontInfo != null)
            {
				// x and y come from the Awake-time scale times the entry's scale, while z keeps
				// its current value.
				transform.localScale = new Vector3(scale.x*fontInfo.scale.x, scale.y*fontInfo.scale.y, transform.localScale.z);
				if(!noChangePosition)
				{
					transform.localPosition = positionOrg + fontInfo.offset;
				}
				
                lbl.font = fontInfo.fontPrefab;//使用应有的字体
				
				// Effect style, color and distance are copied only when enabled; otherwise the
				// label keeps its own.
				if(useEffect)
				{
					lbl.effectStyle = fontInfo.effectStyle;
					lbl.effectColor = fontInfo.effectColor;
					lbl.effectDistance = fontInfo.effectDistance;
				}
			}
        }
        else if (sp != null)
        {
            MDUILocalization.tagAltasFontInfo fontInfo = loc.GetFontAtlasInfo(fontType);//获取字体信息
            if (fontInfo != null)
            {
                // For sprites the translation is a sprite name inside the entry's atlas; after
                // MakePixelPerfect the x/y scale is set again from the Awake-time scale.
                sp.atlas = fontInfo.spriteAtlas;//复制图集
                sp.spriteName = translation;
                sp.MakePixelPerfect();
				transform.localScale = new Vector3(scale.x*fontInfo.scale.x, scale.y*fontInfo.scale.y, transform.localScale.z);
            }
        }
		
		// Recorded last so a later broadcast for the same language is ignored.
		mLanguage = loc.currentLanguage;
    }
}

/// <summary>
/// Shows one lotto slot: no info means an empty slot with the second background; otherwise an icon
/// and count with the first background, darkened while selected.
/// </summary>
public class MDUILottoItem : MonoBehaviour
{
    public UISprite sprite;
    public UILabel label;

    private UISlicedSprite _spriteBackground;

    private MDUIControlLotto.LottoItemInfo _info;

    private bool _selected;

    /// <summary>
    /// Icon scales per item type, applied whenever the type is set.
    /// </summary>
    private static Vector3 _scaleDiamond = new Vector3(40, 35, 1);
    private static Vector3 _scaleCoin = new Vector3(40, 40, 1);
    private static string _spriteBackgroundName1 = "Lotto_Back1";
    private static string _spriteBackgroundName2 = "Lotto_Back2";

    void Awake()
    {
        // Expects a child named "UISlicedSprite" carrying the background.
        _spriteBackground = transform.Find("UISlicedSprite").GetComponent<UISlicedSprite>();
    }

    // Use this for initialization
    void Start()
    {
        UpdateUI();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// May be called before Start; Start runs UpdateUI again with whatever was stored. A null info
    /// shows an empty slot.
    /// </summary>
    public void SetLottoInfo(MDUIControlLotto.LottoItemInfo info, bool selected)
    {
        _selected = selected;
        _info = info;
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (_info == null)
        {
            sprite.gameObject.SetActive(false);
            label.gameObject.SetActive(false);
            _spriteBackground.spriteName = _spriteBackgroundName2;
        }
        else
        {
            // Types other than Coin and Diamond keep whatever sprite name and scale the icon
            // already had.
            if (_info.type == MDUIControlLotto.LOTTO_ITEM_TYPE.Coin)
            {
                sprite.spriteName = "Coin";
                sprite.transform.localScale = _scaleCoin;
            }
            else if (_info.type == MDUIControlLotto.LOTTO_ITEM_TYPE.Diamond)
            {
                sprite.spriteName = "Daimond";
                sprite.transform.localScale = _scaleDiamond;
            }
            // Example: a count of 5 shows "X 5".
            label.text = "X " + _info.count.ToString();
            sprite.gameObject.SetActive(true);
            label.gameObject.SetActive(true);
            _spriteBackground.spriteName = _spriteBackgroundName1;
        }
        if (_selected)
        {
            // Selected slots get a grey tint with the same alpha as unselected ones.
            _spriteBackground.color = new Color(0.6313726f, 0.6313726f, 0.6313726f, 0.78431374f);
        }
        else
        {
            _spriteBackground.color = new Color(1f, 1f, 1f, 0.78431374f);
        }
    }

    /// <summary>
    /// Restarts the background's TweenRotation from its beginning, so repeated calls replay it
    /// rather than resume it.
    /// </summary>
    public void PlayRotation()
    {
        var tween = _spriteBackground.GetComponent<TweenRotation>();
        tween.Reset();
        tween.Play(true);
    }
}

/// <summary>
/// Button that either forwards its COMMAND to another object or switches the game state itself.
/// </summary>
public class MDUIMenuControl : MonoBehaviour
{
    public enum COMMAND
    {
        None = -1,
        Menu,
        Level,
        Play,
        SoldierList,
        MachineList,
        SkillList,
        ActorSelect,
        Online,
        PlayType,
        Close,
        ShowActorInfo,
        LevelSmall,
        Next,
        Preview,
        SHOP
    }

    public GameObject receiveObject;
    public COMMAND id;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// With a receiver set, all handling is left to its "OnCammand" method, whose name must match
    /// exactly; otherwise only Menu, Level and the three list commands act here, and the rest do
    /// nothing.
    /// </summary>
    void OnClick()
    {
        if (receiveObject != null)
        {
            receiveObject.SendMessage("OnCammand", id);

        }
        else
        {
            if (id == COMMAND.Play || id == COMMAND.PlayType)
            {
            }
            else if (id == COMMAND.Menu)
            {
                MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.menu;
            }
            else if (id == COMMAND.Level)
            {
                MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.level;
            }
            else if (id == COMMAND.SoldierList)
            {
                // Buying soldiers is marked finished as soon as the soldier list is opened.
                MDHelper.GetTaskManager().SetTaskFinished(MDTaskManager.TASK_ID.Buy_Soldier, true);
                MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.Soldier_List;
            }
            else if (id == COMMAND.MachineList)
            {
                MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.Machine_List;
            }
            else if (id == COMMAND.SkillList)
            {
                MDHelper.GetGameManager().GameState = MDGameManager.GAME_STATE.Skill_List;
            }
        }
    }
}

/// <summary>
/// Counts a label from 0 up to Money over duration seconds of real time after a delay, refreshing
/// at most every 0.05 s.
/// </summary>
public class MDUIMoneyAniamtion : IgnoreTimeScale
{
	public UILabel labelMoney;

	public float duration;
	
	/// <summary>
	/// _startTime of 0 means idle; StartAnimation sets it and the end of the count clears it.
	/// </summary>
	protected float _money;

	protected float _startTime;

	protected float _currentMoney;

	protected float _lastTime;

	protected float _delay;

	protected string _sound;

	/// <summary>
	/// Set before StartAnimation; it resets the shown value to 0 and makes _currentMoney the
	/// count's fixed base.
	/// </summary>
	public float Money
	{
		get
		{
			return _money;
		}
		set
		{
			_currentMoney = 0;
			_money = value;
			labelMoney.text = _currentMoney.ToString();
		}
	}

	// Use this for initialization
	protected void Start () 
	{
	}
	
	// Update is called once per frame
	protected void Update () 
	{
		float deltaTime = UpdateRealTimeDelta();
		if(deltaTime == 0)
		{
			return;
		}
		// Nothing happens until the delay has passed; the label stays hidden until then.
		if(realTime < _startTime + _delay)
		{
			return;
		}
		if(_startTime != 0)
		{
			// The first frame after the delay shows the label and plays the sound once, since
			// StartAnimation hid it.
			if(!labelMoney.gameObject.activeSelf)
			{
				labelMoney.gameObject.SetActive(true);
				if(!string.IsNullOrEmpty(_sound))
				{
					MDHelper.GetSoundManager().PlaySound(_sound, false, false, false);
				}
			}
			float startTime = _startTime + _delay;
			// Past the end the exact final amount is shown and the count stops.
			if(realTime >= startTime + duration)
			{
				labelMoney.text = _money.ToString();
				_startTime = 0;
			}
			else
			{
				if(realTime > _lastTime + 0.05f)
				{
					// Linear and truncated: 1000 money over 2 s shows 250 at 0.5 s.
					int money = (int)((_money - _currentMoney) * (realTime - startTime) / duration);
					labelMoney.text = money.ToString();
					_lastTime = realTime;
				}
			}
		}
	}
	
	public void StartAnimation(float delay, string sound)
	{
		// Refreshes realTime so the start time is the current moment, not a stale one.
		UpdateRealTimeDelta();
		_startTime = realTime;
		_delay = delay;
		_sound = sound;
		labelMoney.gameObject.SetActive(false);
	}
}

/// <summary>
/// Plays a timed "Ready" then "Go" sequence and hides itself when done.
/// </summary>
public class MDUIReadyControl : MonoBehaviour
{
    public Animation Ready1;
    public Animation ReadyGo;

    public TweenColor tweenGo;
    // Use this for initialization
    void Start()
    {

    }
	
	// Update is called once per frame
	void Update () 
    {
	}
    public void Show(bool b)
    {
        gameObject.SetActive(b);
        if (b)
        {
            // Both stages are hidden and the Go sprite reset to white so each showing starts from
            // the same state.
            Ready1.gameObject.SetActive(false);
            ReadyGo.gameObject.SetActive(false);
            tweenGo.enabled = false;
            tweenGo.GetComponent<UISlicedSprite>().color = Color.white;
            StartCoroutine(DoAnimation());
        }
        else
        {
            StopCoroutine("DoAnimation");
        }
    }

    /// <summary>
    /// Timeline on scaled time: 0.5 s wait, Ready, 0.8 s later Go, 0.25 s later a 0.25 s color
    /// tween, then everything is hidden, about 1.8 s in total.
    /// </summary>
    IEnumerator DoAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        MDHelper.GetSoundManager().PlaySound("Ready", false, false, false);
        Ready1.gameObject.SetActive(true);
        ActiveAnimation.Play(Ready1, AnimationOrTween.Direction.Forward);
        yield return new WaitForSeconds(0.8f);
        MDHelper.GetSoundManager().PlaySound("go", false, false, false);
        Ready1.gameObject.SetActive(false);
        ReadyGo.gameObject.SetActive(true);
        ActiveAnimation.Play(ReadyGo, AnimationOrTween.Direction.Forward);
        yield return new WaitForSeconds(0.25f);
        tweenGo.enabled = true;
        TweenColor.Begin <TweenColor>(tweenGo.gameObject, 0.25f);
        yield return new WaitForSeconds(0.25f);
        tweenGo.enabled = false;
        ReadyGo.gameObject.SetActive(false);

        // Deactivating the object ends the sequence and hides the control until Show(true) again.
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Pages a row of items with a scrollbar: its value 0..1 maps to index 0..itemCount-showCount,
/// moves an indicator sprite, and can slide toward a target index.
/// </summary>
public class MDUIScrollPanelControl : IgnoreTimeScale
{

    public delegate void OnScrollChange(int index);

    public UICenterOnChild ScrollCenterOnChild;
    public UIScrollBar ScrollBar;
    public UISlicedSprite RadioSprite;

    public float itemWidth;
    public int itemCount;
    public int showCount;
    public float radioSpriteWidth;

    public UISprite[] itemSprites;
    public UITexture[] itemTextures;

    public UIPanel panelContent;

	private float  _scrollToValue;
	private bool   _scrolling;
	private int    _currentIndex;

    public event OnScrollChange ScrollChangeEvent;

    void Awake()
    {
        // Subscribed so both dragging and the animated slide update the index and indicator.
        ScrollBar.onChange += OnScroll;
        if(panelContent != null && panelContent.clipping != UIDrawCall.Clipping.None)
        {
            Vector4 clipRange = panelContent.clipRange;
            // Clip width scales with the current screen width; example: base 960, current 1136,
            // width 800 becomes 946 after truncation.
            clipRange.z = (int)(clipRange.z * ResolutionFix.currentWidth / ResolutionFix.m_fBaseWidth);
            panelContent.clipRange = clipRange;
            ScrollCenterOnChild.Recenter();
        }
    }

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The slide moves the value by real deltaTime, about one full range per second, clamps at
		// the target, then recenters on the nearest child.
		if(_scrolling)
		{
			float deltaTime = UpdateRealTimeDelta();
			if(deltaTime == 0)
			{
				return;
			}
			float scrollValue = ScrollBar.scrollValue;
			float scrollOffset = _scrollToValue - ScrollBar.scrollValue;
			if(_scrollToValue > ScrollBar.scrollValue)
			{
				scrollValue += deltaTime;
				if(scrollValue > _scrollToValue)
				{
					scrollValue = _scrollToValue;
					_scrolling = false;
				}
                ScrollBar.scrollValue = scrollValue;
				if(!_scrolling)
				{
					ScrollCenterOnChild.Recenter();
				}
			}
			else
			{
				scrollValue -= deltaTime;
				if(scrollValue < _scrollToValue)
				{
					scrollValue = _scrollToValue;
					_scrolling = false;
				}
                ScrollBar.scrollValue = scrollValue;
				if(!_scrolling)
				{
					ScrollCenterOnChild.Recenter();
				}
			}
		}
	}
	
	void OnScroll(UIScrollBar s)
	{
		// Example: 5 items, 2 shown, value 0.5 gives 1.5, which rounds to index 2; with
		// radioSpriteWidth 20 the indicator goes to 40 - 30 = 10, so positions center on 0.
		float scroll = s.scrollValue * (itemCount - showCount);
		int iScroll = Mathf.RoundToInt(scroll);
        SetIndex(iScroll);

		float x = iScroll * radioSpriteWidth - radioSpriteWidth * (itemCount - showCount) / 2;
		if(RadioSprite != null)
		{			
			Vector3 pos = RadioSprite.transform.localPosition;
			pos.x = x;
			RadioSprite.transform.localPosition = pos;
		}
	}
	
	void OnNext()
	{
		// Only moves when not already at the last index.
		if(_currentIndex < itemCount - showCount)
		{
			_scrollToValue = (float)(_currentIndex + 1) / (itemCount - showCount);
			_scrolling = true;
			// Resets the real-time delta so the first slide frame doesn't jump by time spent idle.
			UpdateRealTimeDelta();
		}
	}
	
	void OnPreview()
	{
		if(_currentIndex > 0)
		{
			_scrollToValue = (float)(_currentIndex - 1) / (itemCount - showCount);
			_scrolling = true;
			UpdateRealTimeDelta();
		}
	}

    public void Next()
    {
        OnNext();
    }

    public void Preview()
    {
        OnPreview();
    }

    /// <summary>
    /// The event fires only when the index changes; since the field starts at 0, setting 0 first
    /// fires nothing.
    /// </summary>
    void SetIndex(int index)
    {
        bool bChanged = _currentIndex != index;
        _currentIndex = index;
        if(bChanged && ScrollChangeEvent != null)
        {
            ScrollChangeEvent(index);
        }
    }

    /// <summary>
    /// With scroll true the index updates later through OnScroll as the bar moves; otherwise the
    /// bar jumps and the index is set at once.
    /// </summary>
    public void SetScrollIndex(int index, bool scroll = false)
    {
        if (scroll)
        {
            _scrolling = true;
            _scrollToValue = (float)index / (itemCount - showCount);
        }
        else
        {
            _scrolling = false;
            ScrollBar.scrollValue = (float)index / (itemCount - showCount);
            SetIndex(index);
        }
        UpdateRealTimeDelta();
    }
}

/// <summary>
/// Sets a slider and moves a sprite the same fraction along startPos to endPos, optionally easing
/// toward the target.
/// </summary>
public class MDUISpriteProgress : MonoBehaviour
{

    public UISlider slider;
    public UISprite sprite;
    public Vector3 startPos;
    public Vector3 endPos;

    public float animationSpeed;


    private float _currentValue;
    private float _startTime;
    private float _value;
    private bool _doAnimation;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (_doAnimation)
        {
            float diff = _value - _currentValue;
            // Within 0.02 of the target the value snaps to it and the animation ends.
            if (Mathf.Abs(diff) < 0.02)
            {
                _doAnimation = false;
                SetValue_Interval(_value);
            }
            else
            {
                // Steps at animationSpeed per second of game time and is clamped so it never
                // passes the target.
                float v = animationSpeed * MDGameManager.deltaTimeGame;
                if(diff > 0)
                {
                    _currentValue += v;
                    if(_currentValue > _value)
                    {
                        _currentValue = _value;
                    }
                }
                else
                {
                    _currentValue -= v;
                    if(_currentValue < _value)
                    {
                        _currentValue = _value;
                    }
                }
                SetValue_Interval(_currentValue);
            }
        }
    }

    public void SetValue(float f, bool bDoAnimation)
    {

        _doAnimation = bDoAnimation;
        if (bDoAnimation)
        {
            // Animation starts from the slider's current value, not from the last target.
            _currentValue = slider.sliderValue;        
            _startTime = MDGameManager.timeGame;
            _value = f;
        }
        else
        {
            SetValue_Interval(f);
        }
    }

    void SetValue_Interval(float f)
    {
        slider.sliderValue = f;
        // Example: startPos (0,0,0), endPos (200,0,0) and f 0.25 place the sprite at (50,0,0).
        Vector3 value = endPos - startPos;
        sprite.transform.localPosition = startPos + value * f;
    }
}

/// <summary>
/// After a real-time delay, shows and plays the star animation with its sound once.
/// </summary>
public class MDUIStarAwardAnimation : IgnoreTimeScale 
{
	public Animation		StarAnimation;
	
	float _startTime;

	float _delay;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		float deltaTime = UpdateRealTimeDelta();
		if(deltaTime == 0)
		{
			return;
		}
		// _startTime of 0 means idle; clearing it after firing ensures a single play.
		if(_startTime != 0)
		{
			if(realTime > _startTime + _delay)
			{
				DoAnimation();
				_startTime = 0;
			}
		}
	}
	
    void DoAnimation()
    {
        StarAnimation.gameObject.SetActive(true);
        ActiveAnimation.Play(StarAnimation, AnimationOrTween.Direction.Forward);
        MDHelper.GetSoundManager().PlaySound("Stars", false, false, false);
    }
	
	public void StartAnimation(float delay)
	{
		// Hidden first so the stars appear only when the delay has passed.
		StarAnimation.gameObject.SetActive(false);
		
		UpdateRealTimeDelta();
		_startTime = realTime;
		_delay = delay;
	}
}

public class MDUIStrategyBtn : MonoBehaviour
{
    public MDStrategy.Strategy_Type strategyType;
    public UISlider cdSlider;

    public GameObject countObject;
    public GameObject diamondObject;

    public UILabel labelCount;
    public UILabel labelDiamond;

    private float _cdDuration;
    /// <summary>
    /// -1 means no cooldown is running; IsCD, Update and Reset all use this value.
    /// </summary>
    private float _cdStartTime = -1;
    // Use this for initialization
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Reads the cooldown at Start; without strategy info the duration stays 0 and StartCD never
    /// starts.
    /// </summary>
    void Init()
    { 
        var info = MDHelper.GetStrategyManager().GetStrategyInfo(strategyType);
        if(info != null)
        {
            _cdDuration = info.cd;
        }
    }

    /// <summary>
    /// Expects children "Lock" and "Sprite"; locked shows a grey icon and no price, unlocked shows
    /// remaining uses if any, otherwise the diamond cost.
    /// </summary>
    public void UpdateUI()
    {
        var info = MDHelper.GetStrategyManager().GetStrategyInfo(strategyType);
        bool locked = info.locked;
        transform.FindChild("Lock").gameObject.SetActive(locked);
        UISprite spr = transform.FindChild("Sprite").GetComponent<UISprite>();
        if (locked)
        {
            spr.color = new Color(0.5882353f, 0.5882353f, 0.5882353f, 1f);
            countObject.SetActive(false);
            diamondObject.SetActive(false);
        }
        else
        {
            spr.color = Color.white;

            if (info.currentCount > 0)
            {
                countObject.SetActive(true);
                diamondObject.SetActive(false);
                labelCount.text = info.currentCount.ToString();
            }
            else
            {
                countObject.SetActive(false);
                diamondObject.SetActive(true);
                labelDiamond.text = info.costDiamond.ToString();
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (_cdStartTime != -1)
        {
            bool bFinished = false;
            float time = MDGameManager.timeGame - _cdStartTime;
            // Example: a 10 s cooldown 2.5 s in gives 0.25 and a slider of 0.75; exactly zero
            // elapsed becomes 0.001, so the slider reads 0.999.
            float scale = time / _cdDuration;
            if(scale == 0)
            {
                scale = 0.001f;
            }
            else if(scale >= 1)
            {
                // At or past the end the cooldown stops and the slider is hidden.
                scale = 1;
                _cdStartTime = -1;
                bFinished = true;
            }
            cdSlider.sliderValue = 1 - scale;
            if(bFinished)
            {
                cdSlider.gameObject.SetActive(false);
            }
        }
    }

    public void StartCD()
    {
        // A zero cooldown never shows the slider.
        if(_cdDuration > 0)
        {
            _cdStartTime = MDGameManager.timeGame;
            cdSlider.sliderValue = 1;
            cdSlider.gameObject.SetActive(true);
        }
    }

    public void Reset()
    { 
        _cdStartTime = -1;
        cdSlider.gameObject.SetActive(false);
    }

    public bool IsCD()
    {
        return _cdStartTime != -1;
    }
}

public class MDUIStretch : MonoBehaviour
{
    public bool strecthCollider;
    public bool strecthPanelClip;
    public bool strecthTransform = true;
    public bool strecthCenter;
    public bool strecthHeight;

    /// <summary>
    /// Runs once at Start and acts only when the screen is wider than the base aspect; example:
    /// base 1.5 and screen 1.775 widen by about 1.183, capped at width_max for scale.
    /// </summary>
    void Start ()
    {

        float width = ResolutionFix.screenWidth;
        float height = ResolutionFix.screenHeight;
        float fScreenWH = width / height;
        float fBoundWH = ResolutionFix.m_fBaseWidth/ResolutionFix.m_fBaseHeight;
        if (fBoundWH < fScreenWH)
        {
            if (strecthTransform)
            {
                Vector3 localScale = this.transform.localScale;
                localScale.x = Mathf.Min(ResolutionFix.width_max, localScale.x * fScreenWH / fBoundWH);
                if(strecthHeight)
                {
                    // The height cap is width_max scaled by the base aspect, so both capped axes
                    // keep that shape.
                    localScale.y = Mathf.Min(ResolutionFix.width_max*ResolutionFix.m_fBaseHeight/ResolutionFix.m_fBaseWidth, localScale.y * fScreenWH / fBoundWH);
                }
                this.transform.localScale = localScale;
            }
            if (strecthCollider)
            {
                BoxCollider boxCollider = this.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    Vector3 size = boxCollider.size;
                    size.x = size.x * fScreenWH / fBoundWH;
                    boxCollider.size = size;
                }
            }
            if (strecthPanelClip)
            {
                UIPanel panel = this.GetComponent<UIPanel>();
                if (panel != null)
                {
                    Vector4 clipRange = panel.clipRange;
                    float zbak = clipRange.z;

                    clipRange.z = clipRange.z * fScreenWH / fBoundWH;
                    panel.clipRange = clipRange;
                }
            }
			
			// Stretching only repositions a UIGrid on this object; it scales nothing itself.
			if(strecthCenter)
			{
				UIGrid grid = this.GetComponent<UIGrid>();
				if(grid != null)
				{
					grid.Reposition();
				}
			}
        }
    }
    void Update ()
    {
    }
}

/// <summary>
/// Speech-style bubble whose background is sized to the label text.
/// </summary>
public class MDUITextDlg : MonoBehaviour
{
    public UILabel labelText;
    public GameObject background1;
    public GameObject background2;

    public bool left;

    public TweenScale tween;

    private bool _started;
    private string _strText;
    // Use this for initialization
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The first Update applies any stored text without the tween; until then SetText only
        // stores it.
        if (!_started)
        {
            DoSetText();
            _started = true;
        }
    }

    public void SetText(string str)
    {
        _strText = str;
        if (!_started)
        {
            return;
        }
        DoSetText();
        tween.Reset();
        tween.Play(true);
    }

    private void DoSetText()
    {
        labelText.text = _strText;
        string str = labelText.processedText;
        // Example: relative size (10,2) at label scale 30 gives (300,60), plus 40 height is 100,
        // then the minimums give (390,100).
        Vector2 v = labelText.relativeSize * labelText.transform.localScale.x;
        v.y = v.y + 40f;
        v.x = Mathf.Max(v.x, 390f);
        v.y = Mathf.Max(v.y, 80f);
        Vector3 localPosition = labelText.transform.localPosition;
        background1.transform.localScale = new Vector3(v.x, v.y, 1);
    }
}

/// <summary>
/// Cycles a sprite's name through a list at a fixed game-time interval, looping or stopping on the
/// last frame.
/// </summary>
public class MDUITextureAnimation : MonoBehaviour
{
    public UISlicedSprite sprite;
    public string[] animationTextures;
    public float interval;
    public bool loop;

    private float _lastTime;
    private int _currentIndex;
    /// <summary>
    /// -1 means stopped; StartAnimation sets 0 purely as a running flag.
    /// </summary>
    private float _startTime = -1;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (_startTime != -1)
        {
            // At most one frame advances per Update, so a long hitch delays frames rather than
            // skipping them.
            if (_lastTime + interval < MDGameManager.timeGame)
            {
                _currentIndex++;
                if (_currentIndex >= animationTextures.Length)
                {
                    if (loop)
                    {
                        _currentIndex = 0;
                    }
                    else
                    {
                        // Without loop the last frame stays selected and the object is
                        // deactivated.
                        _currentIndex = animationTextures.Length - 1;
                        StopAnimation();
                    }

                }
                SetSprite(_currentIndex);
                _lastTime = MDGameManager.timeGame;
            }
        }
    }

    public void StartAnimation()
    {
        _startTime = 0;
        _currentIndex = 0;
        _lastTime = MDGameManager.timeGame;
        SetSprite(_currentIndex);
        gameObject.SetActive(true);
    }

    void SetSprite(int index)
    {
        if (index >= 0 && index < animationTextures.Length)
        {
            sprite.spriteName = animationTextures[index];
        }
    }

    public void StopAnimation()
    {
        _startTime = -1;
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Shows time elapsed since StartTime as "Time m:s", refreshed every 0.5 s.
/// </summary>
public class MDUITimeControl : MonoBehaviour
{
    public UILabel labelTime;

    private float _startTime;
    private bool _enabled;

    // Use this for initialization  
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void StopTime()
    {
        _enabled = false;
        StopAllCoroutines();
    }

    public void StartTime()
    {
        _enabled = true;
        _startTime = MDGameManager.timeGame;
        DoUpdate();
        // When the object is inactive the label is set once and not refreshed.
        if(gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateTime());
        }
    }

    IEnumerator UpdateTime()
    {
        // Ends after StopTime clears the flag, though StopAllCoroutines already halts it.
        while (_enabled)
        {
            yield return new WaitForSeconds(0.5f);
            DoUpdate();
        }
    }

    void DoUpdate()
    {
        // Elapsed game time is divided by gameTimeScale; example: 150 s at scale 2 gives "Time
        // 1:15", and seconds are not zero-padded, so 65 gives "Time 1:5".
        int totalTime = (int)((MDGameManager.timeGame - _startTime) / MDGameManager.gameManager.gameTimeScale);
        labelTime.text = "Time " + (totalTime/60).ToString() + ":" + (totalTime % 60).ToString();
    }
}
